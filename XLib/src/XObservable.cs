using System;


namespace XLib
{
    /// <summary>
    /// This is basically a single-value property you can observe for changes
    /// </summary>
    public class XObservable<T> 
    {
        T _value;

        public XObservable(T initialValue)
        {
            _value = initialValue;
        }

        public T Value 
        {
            get { return _value; }
            set { Set(value); }
        }

        /// <summary>
        /// Sets the new value.  If it is different from the old value, listeners are notified.
        /// </summary>
        /// <returns><c>true</c>, if value changed, <c>false</c> otherwise.</returns>
        /// <param name="newValue">New value.</param>
        public bool Set(T newValue)
        {
            // For a non-nullable value type T neither null test can hold, so only Equals decides.
            if (_value == null && newValue == null)
                return false;
            if (_value != null && newValue != null && _value.Equals(newValue))
                return false;

            // Listeners are notified after the store, so they read the new Value.
            _value = newValue;
            NotifyValueChanged();

            return true;
        }

        public event EventHandler<EventArgs> Changed;

        public bool NotifyOnUIThread { get; private set; }

        void NotifyValueChanged()
        {
            try
            {
                // A posted notification runs later, and by then Value may already be newer.
                if (NotifyOnUIThread && !XObject.OnUIThread)
                {
                    XObject.PostToUIThread(NotifyValueChanged);
                    return;
                }

                // Handler exceptions are logged and swallowed, so Set still returns true.
                if (Changed != null)
                    Changed(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                XLog.Error(e);
            }
        }
    }
}
