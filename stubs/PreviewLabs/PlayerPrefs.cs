// Stand-in for PreviewLabs.PlayerPrefs (a file-backed PlayerPrefs replacement) with the
// Serialize calls SerializeSystem makes: a text file of "key=value" lines at
// Path.Combine(UnityEngine.Application.persistentDataPath, fileName), loaded lazily.

using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
    public static class PlayerPrefs
    {
        public static string fileName = "PreviewLabsPlayerPrefs.txt";

        private static Dictionary<string, string> values;
        private static string loadedFrom;

        /// <summary>write: stores the value. Otherwise loads the stored value into it, if the key exists.</summary>
        public static void SerializeBool(string key, ref bool value, bool write)
        {
            if (write)
            {
                Values[key] = value ? "True" : "False";
                return;
            }

            string text;
            bool stored;
            if (Values.TryGetValue(key, out text) && bool.TryParse(text, out stored))
                value = stored;
        }

        /// <summary>write: stores the value. Otherwise loads the stored value into it, if the key exists.</summary>
        public static void SerializeInt(string key, ref int value, bool write)
        {
            if (write)
            {
                Values[key] = value.ToString(CultureInfo.InvariantCulture);
                return;
            }

            string text;
            int stored;
            if (Values.TryGetValue(key, out text)
                && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out stored))
                value = stored;
        }

        /// <summary>Writes every value to the file.</summary>
        public static void Flush()
        {
            string path = FilePath();
            var text = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in Values)
                text.Append(pair.Key).Append('=').Append(pair.Value).Append('\n');

            string folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            File.WriteAllText(path, text.ToString());
        }

        /// <summary>
        /// Stand-in hook: forgets the loaded values (unflushed ones too), so the next call reads the
        /// file again. A change of persistentDataPath or fileName does this by itself.
        /// </summary>
        public static void StandInClearCache()
        {
            values = null;
            loadedFrom = null;
        }

        private static string FilePath()
        {
            return Path.GetFullPath(Path.Combine(UnityEngine.Application.persistentDataPath ?? string.Empty, fileName));
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                string path = FilePath();
                if (values == null || path != loadedFrom)
                {
                    values = Load(path);
                    loadedFrom = path;
                }
                return values;
            }
        }

        private static Dictionary<string, string> Load(string path)
        {
            var result = new Dictionary<string, string>();
            if (!File.Exists(path))
                return result;

            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    result[line.Substring(0, split)] = line.Substring(split + 1);
            }
            return result;
        }
    }
}
