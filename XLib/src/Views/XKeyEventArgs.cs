/*
 * Carries a key for key events, along with a SuppressKey flag that starts false and handlers may
 * set.
 */
using System;

namespace XLib.Views
{
    public class XKeyEventArgs : EventArgs
    {
        public XKeyEventArgs(XKeys key)
        {
            Key = key;
            SuppressKey = false;
        }

        public XKeys Key { get; private set; }

        public bool SuppressKey { get; set; }
    }
}
