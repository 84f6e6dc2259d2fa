using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace XLib.IO
{
    /// <summary>
    /// Utility functions for files.
    /// </summary>
    public static class XFile
    {
        private static readonly object _lock = new object();
        private static volatile Encoding _utf8EncodingWithoutMarkers;

        /// <summary>
        /// Open text file with the share flags to allow us to read it even if some other process is writing it.
        /// </summary>
        public static StreamReader OpenTextShareReadWrite(string path, bool detectEncodingFromByteOrderMarks = true)
        {
            // FileShare.ReadWrite lets the file be read while another writer holds it open. The
            // caller owns and disposes the reader.
            return new StreamReader(File.Open(path,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite), detectEncodingFromByteOrderMarks);
        }

        /// <summary>
        /// Return text file as a list of strings, one per text line.
        /// Returns null on failure.
        /// </summary>
        public static List<string> ReadAllTextLines(string path)
        {
            // An empty file gives an empty list. Null is returned only on an exception, such as a
            // missing file, so callers can tell the two apart.
            List<string> lines = new List<string>();
            try
            {
                using (StreamReader sr = OpenTextShareReadWrite(path))
                {
                    if (sr != null)
                    {
                        string line = "";
                        while ((line = sr.ReadLine()) != null)
                        {
                            lines.Add(line);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                XLog.Error(e, "Failed to read text file: {0}", path);
                lines = null;
            }
            return lines;
        }

        /// <summary>
        /// Utf8 no BOM encoding. No exception on invalid chars.
        /// </summary>
        internal static Encoding UTF8Unmarked
        {
            get
            {
                // Double-checked lazy creation. The volatile field stops another thread from
                // seeing a half-built instance.
                if (_utf8EncodingWithoutMarkers == null)
                {
                    lock (_lock)
                {
                    if (_utf8EncodingWithoutMarkers == null)
                    {
                        // emitIdentifier:false, emitExceptionOnInvalidSequence:false
                        _utf8EncodingWithoutMarkers = new UTF8Encoding(false, false);
                    }
                }
                }
                return _utf8EncodingWithoutMarkers;
            }
        }

        /// <summary>
        /// Write string to text file.
        /// <para>Ensures UTF8 encoding without markers, and that the file directory exists.</para>
        /// </summary>
        public static void WriteAllText(string path, string contents, bool append = false)
        {
            // A bare file name gives an empty directory: the current one, which is not created.
            var directory = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            // Create truncates an existing file. Append adds to the end and creates the file if it
            // is missing.
            FileMode mode = append ? FileMode.Append : FileMode.Create;
            // FileShare.Read lets readers such as OpenTextShareReadWrite open the file while this
            // write is in progress.
            using (var fileStream = File.Open(path, mode, FileAccess.Write, FileShare.Read))
            using (var sw = new StreamWriter(fileStream, XFile.UTF8Unmarked))
            {
                sw.Write(contents);
            }
        }
    }
}
