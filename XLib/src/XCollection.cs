using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace XLib
{
    /// <summary>
    /// An observable list. Clear reports the removed items in OldItems, so listeners can detach
    /// them.
    /// </summary>
    public class XCollection<T> : ObservableCollection<T>
    {
        public List<T> SafeCopy ()
        {
            return new List<T> (Items);
        }

        protected override void ClearItems ()
        {
            CheckReentrancy ();
            var removed = new List<T> (Items);
            Items.Clear ();
            OnPropertyChanged (new PropertyChangedEventArgs ("Count"));
            OnPropertyChanged (new PropertyChangedEventArgs ("Item[]"));
            OnCollectionChanged (new NotifyCollectionChangedEventArgs (NotifyCollectionChangedAction.Remove, removed));
        }
    }
}
