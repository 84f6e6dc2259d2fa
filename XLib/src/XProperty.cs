/*
 * Wraps one named property of an XObject with a fixed type and default, so callers read and write
 * it through Get and Set instead of repeating the name and a cast each time. Both Get overloads
 * fall back to a default when the stored value is null.
 */
namespace XLib
{
    public class XProperty<TType>
    {
        private string _name;
        private TType _defaultValue;

        public XProperty (string propertyName)
        {
            _name = propertyName;
        }

        public XProperty (string propertyName, TType defaultValue)
        {
            _name = propertyName;
            _defaultValue = defaultValue;
        }

        public string Name => _name;

        public TType Get (XObject xobject)
        {
            var val = xobject.GetProperty (_name, _defaultValue);
            if (val == null) {
                return _defaultValue;
            }
            return (TType)val;
        }

        public TType Get (XObject xobject, TType defaultValue)
        {
            var val = xobject.GetProperty (_name, defaultValue);
            if (val == null) {
                return defaultValue;
            }
            return (TType)val;
        }

        public bool Set (XObject xobject, TType value)
        {
            return xobject.SetProperty (_name, value);
        }
    }
}
