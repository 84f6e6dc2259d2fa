namespace XLib.Native
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using XLib.Drawing;

    public abstract class NativePlatform
    {
        /// <summary>
        /// See <see cref="XPlatform.NativeFileSystem"/>.
        /// </summary>
        public abstract NativeFileSystem NativeFileSystem { get; }

        /// <summary>
        /// See <see cref="XPlatform.PlatformOS"/>.
        /// </summary>
        public abstract string PlatformOS { get; }

        /// <summary>
        /// See <see cref="XPlatform.DeviceId"/>.
        /// </summary>
        public abstract string DeviceId { get; }
        /// <summary>
        /// autoCommitChanges decides whether setting writes are persisted right away. The two names
        /// identify the settings store.
        /// </summary>
        public abstract ISettings AppSettings(bool autoCommitChanges, string appShortName, string appCompanyName);

        public abstract XFontMetrics GetFontMetrics(XFont xfont);

        public abstract Size MeasureText(XFont xfont, string text, int availableWidth, bool wordWrap);

        public abstract XGraphicsPath NewGraphicsPath();

        public abstract bool IsNetworkAvailable();

        /// <summary>
        /// Generate LogMessage event.
        /// <para>Use this instead of LogMessage events so the call stack is shown correctly.</para>
        /// <para>Do not use XLog.* methods, because they will call this method.</para>
        /// <para>On WinForms falls back to Console.WriteLine</para>
        /// <para>On Android uses Android.Util.Log.Debug</para>
        /// </summary>
        public abstract void LogMessage(XLogLevel logLevel, string message);
        /// <summary>
        /// The default logs an error and returns null, so callers must handle null on platforms
        /// without a bitmap implementation.
        /// </summary>
        public virtual XBitmap NewBitmap()
        {
            XLog.Error("XBitmap is not implemented on this platform.");
            return null;
        }
        /// <summary>
        /// On at least some versions of Android, the APK must contain the VIBRATE permission.
        /// </summary>
        public virtual bool SupportsVibrate
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Make the device vibrate.
        /// <para>Does nothing if <see cref="SupportsVibrate"/> is false.</para>
        /// </summary>
        public virtual void Vibrate(long[] pattern)
        {
        }
        public virtual bool SupportsKeepScreenOn
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Setter only. The default just reports NotSupported, so check SupportsKeepScreenOn first.
        /// </summary>
        public virtual bool KeepScreenOn
        {
            set
            {
                XLog.NotSupported(this, "KeepScreenOn");
            }
        }

        public virtual bool SupportsViewAppMarketPage
        {
            get
            {
                return false;
            }
        }

        public virtual void ViewAppMarketPage()
        {
        }
        public virtual bool SupportsOpenWithDefaultApp(string uri)
        {
            return false;
        }

        public virtual void OpenWithDefaultApp(string uri)
        {
        }

        public virtual void PlayAudio(string assetName)
        {
        }

        public virtual void StopAudio()
        {
        }

        /// <summary>
        /// Null, not an empty list, means the platform cannot list system sounds.
        /// </summary>
        public virtual List<string> GetSystemSoundNames()
        {
            return null;
        }

        /// <summary>
        /// maxPlayTimeMillis -1 means no time limit is requested.
        /// </summary>
        public virtual bool PlaySystemSound(string name, int maxPlayTimeMillis = -1)
        {
            XLog.NotSupported(this, "PlaySystemSound");
            return false;
        }

        public virtual void StopSystemSound()
        {
        }

        public virtual void HideSoftKeyboard()
        {
        }

        /// <summary>
        /// The default answers true, so platforms without permission handling behave as if
        /// everything were granted.
        /// </summary>
        public virtual bool HasPermission(XPermission permission)
        {
            XLog.NotSupported(this, "HasPermission");
            return true;
        }

        public virtual void RequestPermissions(XPermission[] permissions, Action<XPermission[], bool> onRequestFinished = null)
        {
            // The callback still runs, with success true and the same array, so callers waiting on
            // it are never left hanging.
            XLog.NotSupported(this, "RequestPermission");
            if (onRequestFinished != null)
            {
                onRequestFinished(permissions, true);
            }
        }
    }
}
