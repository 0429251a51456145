/*
 * Keeps the manager's variables as strings in one dictionary that is built on first access. The
 * typed overloads convert Int32 and Double to and from invariant text and pass through
 * SetStringValue and GetStringValue. Every access to the dictionary here runs inside lock(this).
 * For type 0 the dictionary is filled from the configuration file, and CppSaveData writes it back
 * in full as escaped "key TAB value" lines that ReadConfigFile can split again. Any other type
 * starts empty and is never saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace pelriVio.Core.Configuration
{
    /// <summary>
    /// The store behind the typed members: Int32 and Double are kept as invariant numbers, everything
    /// else as text. Type 0 is the configuration file (read on first use, written by CppSaveData),
    /// type 1 lives in memory only.
    /// </summary>
    public abstract partial class VariableManagerCore
    {
        /// <summary>
        /// Stays null until Values is first read, and is then kept for the life of the instance.
        /// </summary>
        private Dictionary<String, String> values_;

        /// <summary>
        /// The configuration file: one "key TAB value" line per variable, in the user's application data folder.
        /// </summary>
        protected static String ConfigFilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "pelriVio", "pelriVio.cfg");

        private Dictionary<String, String> Values
        {
            get
            {
                // The choice between file and memory is made once, from _variableType at first
                // access; a later change of the type does not reload.
                if (values_ == null)
                    values_ = _variableType == 0 ? ReadConfigFile() : new Dictionary<String, String>();
                return values_;
            }
        }

        private Boolean SetValue(String key, Int32 value) => SetStringValue(key, value.ToString(CultureInfo.InvariantCulture));

        /// <summary>
        /// The "R" format writes a text that parses back to the same double.
        /// </summary>
        private Boolean SetValue(String key, Double value) => SetStringValue(key, value.ToString("R", CultureInfo.InvariantCulture));

        private Boolean SetStringValue(String key, String value)
        {
            lock (this)
                Values[key] = value;
            // Always true; a key already present is overwritten.
            return true;
        }

        private Boolean GetValue(String key, ref Int32 value)
        {
            String text = null;
            // A missing key returns false and leaves the caller's value unchanged.
            if (!GetStringValue(key, ref text))
                return false;
            // Text that is not an Int32, such as "3.5" stored through the Double overload, makes
            // Parse throw rather than return false.
            value = Int32.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            return true;
        }

        private Boolean GetValue(String key, ref Double value)
        {
            String text = null;
            if (!GetStringValue(key, ref text))
                return false;
            value = Double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
            return true;
        }

        private Boolean GetStringValue(String key, ref String value)
        {
            lock (this)
            {
                if (!Values.TryGetValue(key, out var stored))
                    return false;
                value = stored;
                return true;
            }
        }

        /// <summary>
        /// Writes the configuration file; 1 on success, 0 when nothing may be written or writing failed.
        /// </summary>
        protected Byte CppSaveData()
        {
            if (_variableType != 0)
                return 0;

            var text = new StringBuilder();
            // The text is built under the lock and written after it is released, so file access
            // does not block other readers and writers.
            lock (this)
            {
                foreach (var pair in Values)
                    text.Append(Escape(pair.Key)).Append('\t').Append(Escape(pair.Value)).Append('\n');
            }

            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
                File.WriteAllText(ConfigFilePath, text.ToString(), Encoding.UTF8);
                return 1;
            }
            catch (IOException)
            {
                // Exceptions other than these two propagate to the caller.
                return 0;
            }
            catch (UnauthorizedAccessException)
            {
                return 0;
            }
        }

        private static Dictionary<String, String> ReadConfigFile()
        {
            var values = new Dictionary<String, String>();
            if (!File.Exists(ConfigFilePath))
                return values;

            foreach (var line in File.ReadAllLines(ConfigFilePath, Encoding.UTF8))
            {
                // Splits at the first tab only, because tabs inside keys are written as "\t".
                // Lines without a tab are skipped, and a later line with the same key wins.
                var tab = line.IndexOf('\t');
                if (tab >= 0)
                    values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
            }

            return values;
        }

        /// <summary>
        /// Backslashes are doubled first, so the backslashes added for tab, CR and LF are not
        /// doubled again; "a&lt;TAB&gt;b" becomes "a\tb".
        /// </summary>
        private static String Escape(String text)
            => text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\r", "\\r").Replace("\n", "\\n");

        private static String Unescape(String text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                // A lone backslash at the end of the text is kept as it is.
                if (text[i] != '\\' || i + 1 == text.Length)
                {
                    result.Append(text[i]);
                    continue;
                }

                var next = text[++i];
                // Any other escaped character stands for itself, so "\\" gives one backslash.
                result.Append(next == 't' ? '\t' : next == 'r' ? '\r' : next == 'n' ? '\n' : next);
            }

            return result.ToString();
        }
    }
}
