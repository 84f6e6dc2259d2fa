/*
 * Base for platform file systems. Subclasses supply the private and public storage roots.
 * TryCreatePath combines a parent path and folder name, creates the folder when it is missing, and
 * logs the outcome either through XLog or directly to the platform log.
 */
namespace XLib.Native
{
    using System;

    public abstract class NativeFileSystem
    {
        /// <summary>
        /// Path for private storage (internal storage on Android). See <see cref="XPlatform.PrivateAppStoragePath"/>.
        /// </summary>
        public abstract string PrivateAppStoragePath { get; }

        /// <summary>
        /// See <see cref="XPlatform.PublicAppStoragePath"/>.
        /// </summary>
        public abstract string PublicAppStoragePath { get; }
        public string TryCreatePath(string parentPath, string folderName, bool allowLogToFile = true)
        {
			// This combined path is returned whether or not creation succeeded, so callers cannot
			// assume the folder exists.
			string path = System.IO.Path.Combine(parentPath, folderName);
			try
			{
				if (!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
					if (System.IO.Directory.Exists(path))
					{
						// A successful creation is logged only on the platform route. With file
						// logging allowed, success is silent.
						if (!allowLogToFile)
						{
							XPlatform.LogMessage(XLogLevel.Debug, "Created path: " + path);
						}
					}
					else if (allowLogToFile)
					{
						XLog.Error("Failed to create path: " + path);
					}
					else
					{
						XPlatform.LogMessage(XLogLevel.Error, "Failed to create path: " + path);
					}
				}
			}
			catch (Exception ex)
			{
				// Passing false sends errors straight to XPlatform.LogMessage rather than through
				// XLog.
				if (allowLogToFile)
				{
					XLog.Error("Failed to create public app storage directory: " + path);
					XLog.Error(ex);
				}
				else
				{
					XPlatform.LogMessage(XLogLevel.Error, "Failed to create public app storage directory: " + path);
					XPlatform.LogMessage(XLogLevel.Error, XUtils.InnermostMessage(ex));
				}
			}
			return path;
        }
    }
}
