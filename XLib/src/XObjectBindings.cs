/*
 * Keeps two-way links between named properties of XObjects. Bind records a link and subscribes to
 * PropertyChanged once per distinct source ObjectId and once per distinct target ObjectId, then
 * copies the source value into the target. When a source property changes, each matching link
 * copies the value to its target; when a target property changes, the value is copied back to the
 * source. A link is marked in progress while it copies, so the PropertyChanged raised by that copy
 * does not send the value back through the same link.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

namespace XLib
{
    public class XObjectBindings
    {
        /// <summary>
        /// One link. Both objects are held by strong references, and no code in this class removes
        /// the subscriptions it makes.
        /// </summary>
        class Binding
        {
            public XObject SourceObject;
            public string SourcePropertyName;
            public XObject TargetObject;
            public string TargetPropertyName;

            public Binding(XObject sourceObject, string sourcePropertyName, XObject targetObject, string targetPropertyName)
            {
                SourceObject = sourceObject;
                SourcePropertyName = sourcePropertyName;
                TargetObject = targetObject;
                TargetPropertyName = targetPropertyName;
            }
        }

        /// <summary>
        /// The handlers walk every link, in the order they were added, on each notification.
        /// </summary>
        List<Binding> _bindings = new List<Binding>();
        /// <summary>
        /// Links that are copying right now. When source Count becomes 5, the copy sets the target,
        /// whose PropertyChanged reaches targetObject_PropertyChanged, which skips this link, so
        /// the source is not set again.
        /// </summary>
        List<Binding> _bindingsInProgress = new List<Binding>();
        /// <summary>
        /// Object ids that are already subscribed, so each object gets one handler per role however
        /// many links use it.
        /// </summary>
        List<int> _sourceObjectIds = new List<int>();
        List<int> _targetObjectIds = new List<int>();

        public XObjectBindings()
        {
        }

        public void Bind(XObject sourceObject, string sourcePropertyName, XObject targetObject, string targetPropertyName)
        {
            if (!XLog.AssertNotNull(sourceObject, "sourceObject"))
                return;
            if (!XLog.AssertNotNull(sourcePropertyName, "sourcePropertyName"))
                return;
            if (!XLog.AssertNotNull(targetObject, "targetObject"))
                return;
            if (!XLog.AssertNotNull(targetPropertyName, "targetPropertyName"))
                return;

            var binding = new Binding(sourceObject, sourcePropertyName, targetObject, targetPropertyName);
            _bindings.Add(binding);
            if (!_sourceObjectIds.Contains(sourceObject.ObjectId))
            {
                _sourceObjectIds.Add(sourceObject.ObjectId);
                sourceObject.PropertyChanged += sourceObject_PropertyChanged;
            }
            if (!_targetObjectIds.Contains(targetObject.ObjectId))
            {
                _targetObjectIds.Add(targetObject.ObjectId);
                targetObject.PropertyChanged += targetObject_PropertyChanged;
            }

            try
            {
                _bindingsInProgress.Add(binding);
                // The initial copy gives the target the source's value. An unset source property
                // reads as null, and that null is stored on the target.
                targetObject.SetProperty(targetPropertyName, sourceObject.GetProperty(sourcePropertyName));
            }
            catch (Exception e)
            {
                XLog.Error(e);
            }
            finally
            {
                _bindingsInProgress.Remove(binding);
            }
        }

        void sourceObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var sourceObject = sender as XObject;
            if (!XLog.AssertNotNull(sourceObject, "sourceObject"))
                return;

            foreach (var b in _bindings)
            {
                if (_bindingsInProgress.Contains(b))
                    continue;
                // Links are matched by ObjectId, not by reference.
                if (b.SourceObject.ObjectId != sourceObject.ObjectId)
                    continue;

                if (b.SourcePropertyName != e.PropertyName)
                    continue;

                try
                {
                    _bindingsInProgress.Add(b);
                    // Other links that touch the target are not in progress and still fire, so a
                    // chain A to B to C carries the value all the way through.
                    b.TargetObject.SetProperty(b.TargetPropertyName, b.SourceObject.GetProperty(e.PropertyName));
                }
                catch (Exception e1)
                {
                    XLog.Error(e1);
                }
                finally
                {
                    _bindingsInProgress.Remove(b);
                }
            }
        }

        void targetObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var targetObject = sender as XObject;
            if (!XLog.AssertNotNull(targetObject, "targetObject"))
                return;

            foreach (var b in _bindings)
            {
                if (_bindingsInProgress.Contains(b))
                    continue;
                if (b.TargetObject.ObjectId != targetObject.ObjectId)
                    continue;

                if (b.TargetPropertyName != e.PropertyName)
                    continue;

                try
                {
                    _bindingsInProgress.Add(b);
                    // The reverse direction: the target's new value is written into the source
                    // property of the link.
                    b.SourceObject.SetProperty(b.SourcePropertyName, b.TargetObject.GetProperty(b.TargetPropertyName));
                }
                catch (Exception e1)
                {
                    XLog.Error(e1);
                }
                finally
                {
                    _bindingsInProgress.Remove(b);
                }
            }
        }
    }
}
