/*
 * Gives view-model objects a per-instance dictionary of named values, and raises PropertyChanged
 * when SetProperty changes a stored value. Typed getters return a caller default, and subclass
 * properties read and write through Get and Set, which use the calling member's name as the key.
 * The same dictionary is saved to and read back from an ISettings store under dotted key paths,
 * with a list of names and a list of types recording what was saved. Two-way links between objects
 * live in an XObjectBindings that is created on first use. Static helpers run or post work to a
 * shared UI SynchronizationContext or to the thread pool.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;


namespace XLib
{
    /// <summary>
    /// This class is intended to be used as a base for view models.
    /// Benefits include:
    ///   * "trivial" properties for property types that are supported
    ///     for property save/restore.
    ///   * OnPropertyChanged notifications for properties.
    ///   * Trivial property state save/restore.
    ///   * Trivial bindings included.
    /// </summary>
    public class XObject : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged, either inline or from a post to the UI context.
        /// XObjectBindings subscribes here to carry values between objects.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Shared by every instance and only changed through Interlocked.Increment, so constructors
        /// running on different threads still get distinct ids.
        /// </summary>
        static int _lastObjectId = 0;

        static int NewObjectId()
        {
            // Interlocked.Increment returns the incremented value, so the first object gets id 1.
            return System.Threading.Interlocked.Increment(ref _lastObjectId);
        }

        public XObject()
        {
            // Bindings match objects by this id, so it must be set before the object can be bound.
            ObjectId = NewObjectId();
        }

        public int ObjectId { get; private set; }
        /// <summary>
        /// Stored under the key "Name". Until it is set it reads as "#" plus the id, e.g. "#7" for
        /// object 7, and that default is never stored.
        /// </summary>
        public virtual string Name { get { return GetString("#" + ObjectId.ToString(), "Name"); } set { Set(value, "Name"); } }

        public override string ToString()
        {
            // For an unnamed object with id 7 this gives e.g. "[MainViewModel (#7)]".
            return "[" + GetType().Name + " (" + Name + ")]";
        }

        #region Properties that are saved automatically

        /// <summary>
        /// Created lazily by the first SetProperty or SetPropertyNoNotify. Until then every getter
        /// returns its default and HasProperty is false.
        /// </summary>
        XObjectProperties _properties;

        /// <summary>
        /// The getter returns null for absent names. The setter goes through SetProperty, so it
        /// notifies listeners and bindings.
        /// </summary>
        public object this[string propertyName]
        {
            get { return GetProperty(propertyName); }
            set { SetProperty(propertyName, value); }
        }

        /// <summary>
        /// A null name is logged by the assertion and answered with false.
        /// </summary>
        public bool HasProperty(string propertyName)
        {
            if (!XLog.AssertArgumentNotNull(propertyName, "propertyName")) return false;
            if (_properties == null)
                return false;

            return _properties.HasProperty(propertyName);
        }

        /// <summary>
        /// Removal raises no PropertyChanged, so bound objects keep the value they last received.
        /// </summary>
        public void RemoveProperty(string propertyName)
        {
            if (!XLog.AssertArgumentNotNull(propertyName, "propertyName")) return;
            if (_properties == null)
                return;

            _properties.RemoveProperty(propertyName);
        }

        /// <summary>
        /// Returns true, and raises PropertyChanged, only when the dictionary reports a change, so
        /// writing the same value twice notifies once. The dictionary rejects null or empty names,
        /// and this method then returns false.
        /// </summary>
        public bool SetProperty(string propertyName, object propertyValue)
        {
            if (_properties == null) _properties = new XObjectProperties(this);

            bool changed = _properties.SetProperty(propertyName, propertyValue);
            if (changed)
            {
                OnPropertyChanged(propertyName);
            }

            return changed;
        }

        /// <summary>
        /// MAY ONLY BE CALLED DURING CONSTRUCTION
        /// to set initial state without notifying anyone.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        public void SetPropertyNoNotify(string propertyName, object propertyValue)
        {
            // Writes the same dictionary as SetProperty but skips OnPropertyChanged, so neither
            // listeners nor bindings see the value.
            if (_properties == null) _properties = new XObjectProperties(this);
            _properties.SetProperty(propertyName, propertyValue);
        }

        /// <summary>
        /// Returns null both for a missing name and for a stored null.
        /// </summary>
        public object GetProperty(string propertyName)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<object>(propertyName, null);
            }
            return null;
        }

        /// <summary>
        /// An absent name yields defaultValue, but a stored null yields default(T). A value of
        /// another type is logged and yields defaultValue. E.g. GetProperty&lt;string&gt;("Title",
        /// "x") returns null once Title was set to null.
        /// </summary>
        public T GetProperty<T>(string propertyName, T defaultValue = default(T))
        {
            if (_properties != null)
            {
                return _properties.GetProperty<T>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// These typed readers follow the GetProperty&lt;T&gt; rules and need an exact type match,
        /// because boxed values are not converted. An int stored under a name and read with
        /// LongProperty logs a type error and returns the default.
        /// </summary>
        public bool BoolProperty(string propertyName, bool defaultValue = false)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<bool>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        public int IntProperty(string propertyName, int defaultValue = 0)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<int>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        public long LongProperty(string propertyName, long defaultValue = 0)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<long>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        public float FloatProperty(string propertyName, float defaultValue = 0)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<float>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// The default here is "" rather than null. A stored null still comes back as null.
        /// </summary>
        public string StringProperty(string propertyName, string defaultValue = "")
        {
            if (_properties != null)
            {
                return _properties.GetProperty<string>(propertyName, defaultValue);
            }
            return defaultValue;
        }

        /// <summary>
        /// [CallerMemberName] fills in the calling member's name, so `set { Set(value); }` inside a
        /// property Title stores under "Title". Pass the name explicitly when calling from anywhere
        /// else.
        /// </summary>
        protected void Set(object value, [CallerMemberName]string __propertyName = null)
        {
            SetProperty(__propertyName, value);
        }

        /// <summary>
        /// Pairs with Set: called from the getter of the same property, it reads the key that the
        /// setter wrote.
        /// </summary>
        protected T Get<T>(T defaultValue = default(T), [CallerMemberName]string __propertyName = null)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<T>(__propertyName, defaultValue);
            }
            return defaultValue;
        }

        protected bool GetBool(bool defaultValue = false, [CallerMemberName]string __propertyName = null)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<bool>(__propertyName, defaultValue);
            }
            return defaultValue;
        }

        protected float GetFloat(float defaultValue = 0f, [CallerMemberName]string __propertyName = null)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<float>(__propertyName, defaultValue);
            }
            return defaultValue;
        }

        protected string GetString(string defaultValue = "", [CallerMemberName]string __propertyName = null)
        {
            if (_properties != null)
            {
                return _properties.GetProperty<string>(__propertyName, defaultValue);
            }
            return defaultValue;
        }
        #endregion

        /// <summary>
        /// Subclasses return true to have notifications for changes made off the UI thread raised
        /// on the UI context.
        /// </summary>
        protected virtual bool NotifyPropertyChangesOnUIThread
        {
            get { return false; }
        }

        /// <summary>
        /// The posted call runs on the UI context, where OnUIThread is true, so the second pass
        /// falls through to raising the event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The value is already stored when the notification is posted, so a posted handler may
            // read a newer value than the one that caused it. Without a UI context it runs inline.
            if (NotifyPropertyChangesOnUIThread && !OnUIThread && _uiSynchronizationContext != null)
            {
                PostToUIThread(() =>
                {
                    OnPropertyChanged(propertyName);
                });
                return;
            }

            // A handler exception is logged and not rethrown, so SetProperty still returns true.
            // Handlers after the throwing one in the invocation list are not called.
            try
            {
                var changed = new PropertyChangedEventArgs(propertyName);
                if (PropertyChanged != null)
                    PropertyChanged(this, changed);
            }
            catch (Exception e)
            {
                XLog.Error(e, "Error notifying property '{0}' changed", propertyName);
            }
        }

        #region Bindings

        /// <summary>
        /// Makes this object the target. It takes sourceObject's current value at once, and later
        /// changes flow both ways.
        /// </summary>
        public void BindToSource(string thisPropertyName, XObject sourceObject, string sourcePropertyName)
        {
            Bind(sourceObject, sourcePropertyName, this, thisPropertyName);
        }

        /// <summary>
        /// Created on the first Bind. It holds every link made through this object, whichever two
        /// objects the link connects.
        /// </summary>
        XObjectBindings _bindings;

        /// <summary>
        /// Neither sourceObject nor targetObject has to be this object; this object only owns the
        /// link.
        /// </summary>
        public void Bind(XObject sourceObject, string sourcePropertyName, XObject targetObject, string targetPropertyName)
        {
            if (_bindings == null)
                _bindings = new XObjectBindings();

            _bindings.Bind(sourceObject, sourcePropertyName, targetObject, targetPropertyName);
        }

        #endregion

        #region Restore UI state on cold start.

        /// <summary>
        /// Saves this instance for restore it later on app startup.
        /// </summary>
        /// <param name="state">State dictionary</param>
        /// <param name="objectPath">Path to this object within the state dictionary</param>
        public virtual void SaveInstanceState(ISettings state, string objectPath)
        {
            // Refused while a restore on this object is running. The restore's SetProperty calls
            // raise notifications, and their handlers could otherwise save a half-restored state.
            if (_restoringProperties)
            {
                XLog.Error("SaveInstanceState called during RestoreInstanceState");
                return;
            }

            // Nothing is written when no property was ever set, and keys saved earlier under this
            // path stay in the store.
            if (_properties == null)
                return;

            // With objectPath "Main", values go under keys like "Main.Count", and the two lists go
            // under "Main._PropertyNames" and "Main._PropertyTypes".
            objectPath = objectPath + objectPathSeparator;
            string props = "";
            string types = "";
            // The names are walked in sorted order and each saved value appends its name and its
            // type tag together, so entry i of one list pairs with entry i of the other.
            foreach (var propertyName in _properties.PropertyNamesSorted)
            {
                // Properties whose names begin with "#" are never saved.
                if (propertyName.StartsWith("#"))
                    continue;

                var value = _properties[propertyName];
                // Null values are left out of the lists, so a restore leaves those properties as
                // they are.
                if (value == null)
                    continue;

                // The type tag written here chooses which ISettings getter the restore uses for
                // this key.
                if (value is bool)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "bool" + PropertyNameSeparator;
                    state.SetBoolean(objectPath + propertyName, (bool)value);
                }
                else if (value is int)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "int" + PropertyNameSeparator;
                    state.SetInt(objectPath + propertyName, (int)value);
                }
                else if (value is long)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "long" + PropertyNameSeparator;
                    state.SetLong(objectPath + propertyName, (long)value);
                }
                else if (value is float)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "float" + PropertyNameSeparator;
                    state.SetFloat(objectPath + propertyName, (float)value);
                }
                else if (value is string)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "string" + PropertyNameSeparator;
                    state.SetString(objectPath + propertyName, (string)value);
                }
                else if (value is DateTime)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "DateTime" + PropertyNameSeparator;
                    // Stored as text with its time and any milliseconds so FromIsoDateTime can
                    // read it back.
                    state.SetString(objectPath + propertyName, XUtils.ToIsoDateTime((DateTime)value, includeTime: true, includeMillis: true));
                }
                else if (value is System.Drawing.Color)
                {
                    props += propertyName + PropertyNameSeparator;
                    types += "Color" + PropertyNameSeparator;
                    // Saved as a 32-bit ARGB integer, so only the colour components come back
                    // through Color.FromArgb.
                    state.SetInt(objectPath + propertyName, ((System.Drawing.Color)value).ToArgb());
                }
                else if (value is Enum)
                {
                    // The assembly-qualified name lets Type.GetType find the enum type on restore.
                    // The value itself is saved as its ToString text.
                    string enumType = value.GetType().AssemblyQualifiedName;
                    string enumValue = value.ToString();
                    props += propertyName + PropertyNameSeparator;
                    types += "Enum[" + enumType + "]" + PropertyNameSeparator;

                    state.SetString(objectPath + propertyName, enumValue);
                }
                else if (!(value is XObject))
                {
                    // XObject values are skipped without a warning; nested objects are saved
                    // through SaveInstanceXObject. Any other unsupported type is warned about once
                    // per type name, across all instances.
                    if (!_unsupportedTypes.Contains(value.GetType().Name))
                    {
                        _unsupportedTypes.Add(value.GetType().Name);
                        XLog.Warning("Unsupported type in SaveInstanceState: {0}  ( {1}['{2}'] )",
                            value.GetType().Name,
                            GetType().Name, propertyName);
                    }
                }
            }

            // The lists are written only when at least one value was saved. TrimEnd drops the
            // trailing separator, e.g. "Count|Title|" becomes "Count|Title".
            if (props.Length > 0)
            {
                state.SetString(objectPath + "_PropertyNames", props.TrimEnd(PropertyNameSeparator));
                state.SetString(objectPath + "_PropertyTypes", types.TrimEnd(PropertyNameSeparator));
            }
        }

        /// <summary>
        /// Restores the instance saved with SaveInstanceState.
        /// </summary>
        /// <param name="state">State dictionary</param>
        /// <param name="objectPath">Path to this object within the state dictionary</param>
        public virtual void RestoreInstanceState(ISettings state, string objectPath)
        {
            if (_restoringProperties)
            {
                XLog.Error("Recursive call to RestoreInstanceState detected.");
                return;
            }

            // The flag covers the whole restore. The finally block clears it on early returns and
            // exceptions as well.
            _restoringProperties = true;
            try
            {
                objectPath = objectPath + objectPathSeparator;
                string propsString = state.GetString(objectPath + "_PropertyNames", "");
                string typesString = state.GetString(objectPath + "_PropertyTypes", "");

                // Nothing was saved under this path, so the restore ends here and the finally
                // block resets the flag.
                if (propsString.Length == 0)
                    return;

                // The two split arrays are read in parallel by index. If their counts differ, the
                // whole restore stops before any property is set.
                string[] props = propsString.Split(PropertyNameSeparator);
                string[] types = typesString.Split(PropertyNameSeparator);
                if (!XLog.Assert(props != null && props.Length > 0))
                    return;
                if (!XLog.Assert(types != null && types.Length == props.Length))
                    return;

                for (int i = 0; i < props.Length; i++)
                {
                    string propertyName = props[i];
                    string propertyType = types[i];

                    object value = null;
                    try
                    {
                        // A name whose value key is missing from the store is skipped.
                        if (!state.Contains(objectPath + propertyName))
                            continue;

                        // A tag that matches none of these branches leaves value null, so that
                        // property is skipped.
                        if (propertyType == "bool")
                            value = state.GetBoolean(objectPath + propertyName, false);
                        else if (propertyType == "int")
                            value = state.GetInt(objectPath + propertyName, 0);
                        else if (propertyType == "long")
                            value = state.GetLong(objectPath + propertyName, 0);
                        else if (propertyType == "float")
                            value = state.GetFloat(objectPath + propertyName, 0);
                        else if (propertyType == "string")
                            value = state.GetString(objectPath + propertyName, "");
                        else if (propertyType == "DateTime")
                            value = XUtils.FromIsoDateTime(state.GetString(objectPath + propertyName, ""));
                        else if (propertyType == "Color")
                        {
                            value = System.Drawing.Color.FromArgb(state.GetInt(objectPath + propertyName, 0));
                        }
                        else if (propertyType.StartsWith("Enum["))
                        {
                            // Strips "Enum[" and the closing "]": the 7-character tag "Enum[X]"
                            // gives Substring(5, 1), which is "X".
                            propertyType = propertyType.Substring(5, propertyType.Length - 6);
                            string eValue = state.GetString(objectPath + propertyName, "");
                            // An enum type that cannot be loaded, or text that names no member,
                            // throws into the catch below.
                            value = Enum.Parse(Type.GetType(propertyType), eValue);
                        }
                    }
                    catch (Exception e1)
                    {
                        // The error is logged and the loop goes on with the next property.
                        XLog.Error(e1, "Unable to restore '{0}' of type '{1}', value '{2}'",
                            propertyName, propertyType, state.GetString(objectPath + propertyName, ""));
                    }
                    if (value != null)
                    {
                        // Restored values go through SetProperty, so listeners and bindings fire,
                        // while values equal to the current ones raise nothing.
                        SetProperty(propertyName, value);
                    }
                }
            }
            finally
            {
                _restoringProperties = false;
            }
        }

        /// <summary>
        /// Per-instance guard used by both SaveInstanceState and RestoreInstanceState.
        /// </summary>
        bool _restoringProperties;


        /// <summary>
        /// A nested member is saved under its own path: member "Child" of "Main" writes keys like
        /// "Main.Child.Count". A null member writes nothing.
        /// </summary>
        protected void SaveInstanceXObject(ISettings state, string objectPath, string memberName, XObject member)
        {
            if (member != null)
                member.SaveInstanceState(state, KeyPath(objectPath, memberName));
        }

        /// <summary>
        /// The memberName must be the same one used for saving, or the nested restore finds no
        /// "_PropertyNames" key and sets nothing.
        /// </summary>
        protected void RestoreInstanceXObject(ISettings state, string objectPath, string memberName, XObject member)
        {
            if (member != null)
                member.RestoreInstanceState(state, KeyPath(objectPath, memberName));
        }

        /// <summary>
        /// These helpers store one plain value under one key and add nothing to the name and type
        /// lists. A value must be read back with the getter of the same type and the same
        /// memberName.
        /// </summary>
        protected void SaveInstanceStateBoolean(ISettings state, string objectPath, string memberName, bool value)
        {
            state.SetBoolean(KeyPath(objectPath, memberName), value);
        }

        protected bool GetInstanceStateBoolean(ISettings state, string objectPath, string memberName, bool defaultValue)
        {
            return state.GetBoolean(KeyPath(objectPath, memberName), defaultValue);
        }

        protected void SaveInstanceStateInt(ISettings state, string objectPath, string memberName, int value)
        {
            state.SetInt(KeyPath(objectPath, memberName), value);
        }

        protected int GetInstanceStateInt(ISettings state, string objectPath, string memberName, int defaultValue)
        {
            return state.GetInt(KeyPath(objectPath, memberName), defaultValue);
        }

        protected void SaveInstanceStateLong(ISettings state, string objectPath, string memberName, long value)
        {
            state.SetLong(KeyPath(objectPath, memberName), value);
        }

        protected long GetInstanceStateLong(ISettings state, string objectPath, string memberName, long defaultValue)
        {
            return state.GetLong(KeyPath(objectPath, memberName), defaultValue);
        }

        protected void SaveInstanceStateString(ISettings state, string objectPath, string memberName, string value)
        {
            state.SetString(KeyPath(objectPath, memberName), value);
        }

        protected string GetInstanceStateString(ISettings state, string objectPath, string memberName, string defaultValue)
        {
            return state.GetString(KeyPath(objectPath, memberName), defaultValue);
        }

        /// <summary>
        /// '.' joins path segments and '|' joins list entries, so a property name must not contain
        /// '|' if it is to split back into the same list.
        /// </summary>
        static char objectPathSeparator = '.';
        public static char PropertyNameSeparator = '|';

        public static string KeyPath(string objectPath, string childName)
        {
            // E.g. KeyPath("Main", "Count") gives "Main.Count".
            return objectPath + objectPathSeparator + childName;
        }

        /// <summary>
        /// Shared by all instances, so each unsupported type name produces a single warning per
        /// process.
        /// </summary>
        static List<string> _unsupportedTypes = new List<string>();

        #endregion

        #region Shared UI Synchronization Context.  Supports posting to and running actions on UI thread.

        /// <summary>
        /// Set through SetUISynchronizationContext and shared by every XObject and by XObservable.
        /// While it is null, each helper below runs its action inline.
        /// </summary>
        static SynchronizationContext _uiSynchronizationContext;

        internal static void SetUISynchronizationContext(SynchronizationContext uiSynchronizationContext)
        {
            _uiSynchronizationContext = uiSynchronizationContext;
        }

        public static bool OnUIThread
        {
            // Any thread that has a current SynchronizationContext counts as the UI thread here.
            get { return SynchronizationContext.Current != null; }
        }

        /// <summary>
        /// When a context is set this always posts, even from the UI thread, so the action runs
        /// later. With no context the assertion logs and the action runs inline on the caller.
        /// </summary>
        public static void PostToUIThread(Action action)
        {
            if (!XLog.AssertNotNull(action, "action"))
                return;

            if (!XLog.AssertNotNull(_uiSynchronizationContext, "_uiSynchronizationContext (required for posting actions to UI thread"))
            {
                action();
                return;
            }

            _uiSynchronizationContext.Post(s => action(), null);
        }

        /// <summary>
        /// A thread-pool thread is blocked for the whole delay (e.g. 500 ms) before the action is
        /// posted.
        /// </summary>
        public static void PostToUIThreadDelayed(Action action, int delayMilliseconds)
        {
            PostToBackgroundThread(() =>
            {
                Task.Delay(delayMilliseconds).Wait();
                PostToUIThread(action);
            });
        }

        /// <summary>
        /// Returns true only when the action was posted. False tells the caller to run the action
        /// itself: it is already on a context thread, no context is set, or the action was null.
        /// </summary>
        public static bool PostIfNotOnUIThread(Action action)
        {
            if (!XLog.AssertNotNull(action, "action"))
                return false;

            if (OnUIThread || _uiSynchronizationContext == null)
                return false;

            _uiSynchronizationContext.Post(s => action(), null);
            return true;
        }

        /// <summary>
        /// Calls with a single argument bind to this overload, because C# prefers a candidate that
        /// needs no omitted optional parameters. It runs the action inline when already on a
        /// context thread instead of posting it.
        /// </summary>
        public static void RunOnUIThread(Action action)
        {
            if (!XLog.AssertNotNull(action, "action"))
                return;

            if (OnUIThread || _uiSynchronizationContext == null)
            {
                action();
                return;
            }

            _uiSynchronizationContext.Post(s => action(), null);
        }

        /// <summary>
        /// Runs the delegate on the UI thread.
        /// </summary>
        /// <param name="action">The action to perform on the UI thread.</param>
        /// <param name="waitForActionToFinish">Wait (do not return) until the action has run to completion on the UI thread.</param>
        public static void RunOnUIThread(Action action, bool waitForActionToFinish = false)
        {
            if (waitForActionToFinish)
            {
                RunOnUIThreadAndWait(action);
                return;
            }

            PostToUIThread(action);
        }

        /// <summary>
        /// Send blocks the caller until the action has finished on the UI context. The action runs
        /// inline instead when the caller is already on a context thread or no context is set.
        /// </summary>
        public static void RunOnUIThreadAndWait(Action action)
        {
            if (!XLog.AssertNotNull(action, "action"))
                return;

            if (OnUIThread || _uiSynchronizationContext == null)
            {
                action();
                return;
            }

            _uiSynchronizationContext.Send(s => action(), null);
        }

        #endregion

        public static void PostToBackgroundThread(Action action)
        {
            // The Task is discarded, so nothing here observes an exception thrown by the action.
            Task.Run(action);
        }

        #region Convenience / debug lo

        public static bool IsUnconstrained(int size)
        {
            // 0x3fffffff itself (1 073 741 823) returns false; 1 073 741 824 is the smallest size
            // counted as unconstrained.
            return size > 0x3fffffff; // 1 073 741 823 is Android unconstrained value
        }

        /// <summary>
        /// int.MaxValue / 4 * 3 = 1 610 612 733 in each dimension, far enough above the
        /// IsUnconstrained limit that it stays unconstrained after margins and padding are taken off.
        /// </summary>
        public static readonly System.Drawing.Size UnconstrainedSize = new System.Drawing.Size(int.MaxValue / 4 * 3, int.MaxValue / 4 * 3);

        #endregion
    }
}
