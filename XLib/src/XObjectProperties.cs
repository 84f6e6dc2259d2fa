/*
 * Holds an XObject's named values in a dictionary guarded by one lock, so reads and writes from
 * different threads do not interleave inside it. SetProperty reports whether the stored value
 * changed, and XObject uses that answer to decide whether to notify. GetProperty<T> returns the
 * caller's default for absent names and checks the stored type without converting it.
 * PropertyNamesSorted hands out a sorted copy of the keys, which the save code walks.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace XLib
{
    public class XObjectProperties
    {
        public XObjectProperties(XObject xObject)
        {
            if (!XLog.AssertNotNull(xObject, "xObject"))
                xObject = new XObject();
            _object = xObject;
        }

        XObject _object;
        Dictionary<string, object> _properties = new Dictionary<string, object>();
        /// <summary>
        /// One lock per instance, held only around dictionary access.
        /// </summary>
        object _lockObject = new object();

        public bool HasProperty(string propertyName)
        {
            lock (_lockObject)
            {
                return _properties.ContainsKey(propertyName);
            }
        }

        /// <summary>
        /// An absent name is a no-op. Exceptions, such as the one from a null name, are logged and
        /// not thrown.
        /// </summary>
        public void RemoveProperty(string propertyName)
        {
            try
            {
                lock (_lockObject)
                {
                    if (_properties.ContainsKey(propertyName))
                        _properties.Remove(propertyName);
                }
            }
            catch (Exception ex)
            {
                XLog.Error(ex);
            }
        }

        /// <summary>
        /// Returns the property names in alphabetical order.
        /// </summary>
        /// <value>The property names sorted.</value>
        public List<string> PropertyNamesSorted
        {
            get
            {
                lock (_lockObject)
                {
                    // Returns a copy, so callers can iterate it while other threads change the
                    // dictionary.
                    var list = new List<string>(_properties.Keys);
                    list.Sort();
                    return list;
                }
            }
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <returns><c>true</c>, if property was changed, <c>false</c> otherwise.</returns>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        public bool SetProperty(string propertyName, object propertyValue)
        {
            // Null or empty names are logged by the assertion and rejected with false.
            if (!XLog.Assert(!String.IsNullOrEmpty(propertyName)))
                return false;

            lock (_lockObject)
            {
                // A name not yet present is always stored and reported as changed, even when the
                // value is null.
                if (_properties.ContainsKey(propertyName))
                {
                    var oldValue = _properties[propertyName];

                    // Do not notify change if values are the same
                    if (oldValue == null)
                    {
                        if (propertyValue == null)
                            return false;
                    }
                    else
                    {
                        // Uses the old value's Equals. Setting 3 over 3 returns false, but setting
                        // long 1 over int 1 is not equal, so the value is replaced and true is
                        // returned.
                        if (oldValue.Equals(propertyValue))
                            return false;
                    }
                }

                _properties[propertyName] = propertyValue;
                return true;
            }
        }

        /// <summary>
        /// Gets the property.  If there is not one, the default value is given.
        /// </summary>
        /// <returns>The property.</returns>
        /// <param name="propertyName">Property name.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public T GetProperty<T>(string propertyName, T defaultValue = default(T))
        {
            if (!XLog.Assert(!String.IsNullOrEmpty(propertyName), "propertyName"))
                return defaultValue;

            try
            {
                object value;
                lock (_lockObject)
                {
                    if (!_properties.TryGetValue(propertyName, out value))
                    {
                        return defaultValue;
                    }
                }

                // A stored null returns default(T), not defaultValue.
                if (value == null)
                {
                    return default(T);
                }

                // Only a value of type T or a subtype is returned; nothing is converted. An int
                // read as long is logged and gives defaultValue.
                if (value is T)
                {
                    return (T)value;
                }

                XLog.Error("Property '{0}' is of type '{1}' but expected type '{2}'.",
                    propertyName,
                    value.GetType().Name,
                    typeof(T).Name);
            }
            catch (Exception e)
            {
                XLog.Error(e);
            }

            return defaultValue;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an absent name, unlike GetProperty. The save code only
        /// reads names taken from PropertyNamesSorted.
        /// </summary>
        public object this[string propertyName]
        {
            get
            {
                lock (_lockObject)
                {
                    return _properties[propertyName];
                }
            }
        }
    }

}
