// Stand-in for Unity's Resources, TextAsset and PlayerPrefs. Resources serves the prefabs and
// controllers the host registered in code and the files under Resources/ beside the build output:
// .txt as TextAsset, art as a blank Texture2D or Sprite, sound as a blank AudioClip. PlayerPrefs
// keeps its values in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Text files other than .txt are never loaded as a TextAsset here. Unity also serves .json,
    /// .bytes, .csv, .xml and some other text extensions as TextAssets.
    /// </summary>
    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly string[] artExtensions = { ".png", ".jpg", ".psd", ".tga" };
        static readonly string[] soundExtensions = { ".wav", ".ogg", ".mp3", ".aif" };

        /// <summary>The folder that holds the Resources files (beside the build output).</summary>
        public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The host registers a prefab or controller under a path; it becomes an asset.</summary>
        public static void Register(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null) Engine.MarkAsset(go);
            asset.name = Path.GetFileName(path);
            registered[path] = asset;
        }

        public static void Clear()
        {
            registered.Clear();
            loaded.Clear();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type type)
        {
            Object o;
            if (registered.TryGetValue(path, out o)) return type.IsInstanceOfType(o) ? o : null;
            string key = path + "|" + type.Name;
            if (loaded.TryGetValue(key, out o)) return o;
            o = LoadFile(Path.Combine(folder, path), type);
            if (o != null) loaded[key] = o;
            return o;
        }

        public static Object[] LoadAll(string path, Type type)
        {
            List<Object> all = new List<Object>();
            foreach (KeyValuePair<string, Object> pair in registered)
            {
                if ((pair.Key.StartsWith(path + "/") || path == "") && type.IsInstanceOfType(pair.Value)) all.Add(pair.Value);
            }
            string dir = Path.Combine(folder, path);
            if (Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir))
                {
                    Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(file)), type);
                    if (o != null && !all.Contains(o)) all.Add(o);
                }
            }
            return all.ToArray();
        }

        static Object LoadFile(string pathNoExt, Type type)
        {
            string name = Path.GetFileName(pathNoExt);
            string dir = Path.GetDirectoryName(pathNoExt);
            if (!Directory.Exists(dir)) return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                Object o = null;
                if (ext == ".txt" && type.IsAssignableFrom(typeof(TextAsset))) o = new TextAsset(File.ReadAllText(file));
                else if (Array.IndexOf(artExtensions, ext) >= 0)
                {
                    // Each image file loads as a blank 4 by 4 texture, whatever the file holds. A
                    // Sprite covers the whole texture with a centre pivot. Unity reads the image's
                    // real pixels and size, and the sprite settings it was imported with.
                    Texture2D tex = new Texture2D(4, 4);
                    tex.name = name;
                    if (type == typeof(Sprite)) o = Sprite.Create(tex, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
                    else if (type.IsAssignableFrom(typeof(Texture2D))) o = tex;
                }
                else if (Array.IndexOf(soundExtensions, ext) >= 0 && type.IsAssignableFrom(typeof(AudioClip))) o = new AudioClip(name, 1f);
                if (o != null)
                {
                    o.name = name;
                    return o;
                }
            }
            return null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

        static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != FilePath)
            {
                loadedFrom = FilePath;
                values = new Dictionary<string, string>();
                if (File.Exists(loadedFrom))
                {
                    foreach (string line in File.ReadAllLines(loadedFrom))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
                    }
                }
            }
            return values;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string v;
            return Values().TryGetValue(key, out v) ? v : defaultValue;
        }
        public static void SetString(string key, string value) { Values()[key] = value; }
        public static int GetInt(string key, int defaultValue = 0)
        {
            int v;
            return int.TryParse(GetString(key, null), out v) ? v : defaultValue;
        }
        public static void SetInt(string key, int value) { SetString(key, value.ToString()); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values()) lines.Add(Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }
    }
}
