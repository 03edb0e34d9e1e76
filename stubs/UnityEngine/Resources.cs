// Stand-in for the Unity engine: Resources and TextAsset, with the assets that Resources and
// AssetBundle hand out. An asset is read from a real file where the checkout holds one (text and
// bytes, PNG/JPEG, WAV); otherwise it is a blank placeholder of the asked type, named for the
// asset: a placeholder GameObject (kept as an inactive prefab, so only its copies run), a blank
// Texture2D or Sprite, a silent AudioClip, an empty TextAsset, a one-second VideoClip. An untyped
// load takes its type from the asset's folder and name (Assets.Guess).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Video;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { _bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return text; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

        /// <summary>
        /// The folders searched for a Resources path: a Resources/ folder at the repository's root
        /// (beside StreamingAssets/), then StreamingAssets/ itself.
        /// </summary>
        private static IEnumerable<string> Roots()
        {
            string streaming = Application.streamingAssetsPath;
            string repo = Path.GetDirectoryName(streaming.TrimEnd('/'));
            if (repo != null) yield return Path.Combine(repo, "Resources");
            yield return streaming;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (_loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = null;
            foreach (string root in Roots())
            {
                string file = Assets.FindFile(Path.Combine(root, path));
                if (file != null)
                {
                    asset = Assets.FromFile(file, systemTypeInstance);
                    if (asset != null) break;
                }
            }
            if (asset == null) asset = Assets.Placeholder("", path, systemTypeInstance);
            _loaded[key] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    internal static class Assets
    {
        private static GameObject _prefabRoot;

        /// <summary>The file for a path given without extension (or with one), skipping .meta files.</summary>
        internal static string FindFile(string pathNoExt)
        {
            if (File.Exists(pathNoExt)) return pathNoExt;
            string dir = Path.GetDirectoryName(pathNoExt), name = Path.GetFileName(pathNoExt);
            if (!Directory.Exists(dir)) return null;
            foreach (string f in Directory.GetFiles(dir, name + ".*"))
                if (Path.GetFileNameWithoutExtension(f) == name && !f.EndsWith(".meta")) return f;
            return null;
        }

        /// <summary>
        /// The type an untyped load answers with, for an asset the checkout doesn't hold. The
        /// stand-in's catalogue of the game's asset folders: first the file extension, then the
        /// name's "_texture"/"_audio" suffix (word cards), then the folder (or bundle) the asset
        /// lies in: audio → AudioClip, asidevideo/video → VideoClip, materials → Material,
        /// texture/wordcard → Texture2D, stepicon → Sprite; anything else is a prefab (GameObject).
        /// </summary>
        internal static Type Guess(string folder, string assetName)
        {
            switch (Path.GetExtension(assetName).ToLowerInvariant())
            {
                case ".png": case ".jpg": case ".jpeg": return typeof(Texture2D);
                case ".wav": case ".mp3": case ".ogg": return typeof(AudioClip);
                case ".txt": case ".xml": case ".json": case ".bytes": case ".csv": case ".lua": return typeof(TextAsset);
                case ".mp4": return typeof(VideoClip);
                case ".mat": return typeof(Material);
            }
            string name = Path.GetFileNameWithoutExtension(assetName).ToLowerInvariant();
            if (name.EndsWith("_texture")) return typeof(Texture2D);
            if (name.EndsWith("_audio")) return typeof(AudioClip);
            foreach (string part in (folder ?? "").ToLowerInvariant().Split('/', '\\'))
            {
                switch (part)
                {
                    case "audio": case "wordcard_rp": return typeof(AudioClip);
                    case "asidevideo": case "video": return typeof(VideoClip);
                    case "materials": return typeof(Material);
                    case "texture": case "wordcard": return typeof(Texture2D);
                    case "stepicon": return typeof(Sprite);
                }
            }
            return typeof(GameObject);
        }

        /// <summary>An asset read from a real file, or null when the file can't give the type.</summary>
        internal static Object FromFile(string file, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            byte[] bytes = File.ReadAllBytes(file);
            if (type == typeof(Object)) type = Guess("", file);
            if (type == typeof(TextAsset)) return new TextAsset(bytes) { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture) || type == typeof(Sprite))
            {
                Texture2D tex = new Texture2D(2, 2) { name = name };
                if (!tex.LoadImage(bytes)) return null;
                if (type != typeof(Sprite)) return tex;
                Sprite s = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                s.name = name;
                return s;
            }
            if (type == typeof(AudioClip)) return Wav.Read(name, bytes) ?? AudioClip.Silent(name);
            return null;
        }

        /// <summary>A blank placeholder of the asked type, named for the asset.</summary>
        internal static Object Placeholder(string folder, string path, Type type)
        {
            string name = Path.GetFileNameWithoutExtension(path);
            if (type == typeof(Object)) type = Guess(folder + "/" + Path.GetDirectoryName(path), path);
            if (type == typeof(GameObject)) return Prefab(name);
            if (typeof(Component).IsAssignableFrom(type)) return type.IsAbstract ? null : Prefab(name).GetComponent(type);
            if (type == typeof(TextAsset)) return new TextAsset("") { name = name };
            if (type == typeof(Texture2D) || type == typeof(Texture)) return Texture2D.Blank(name);
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(AudioClip)) return AudioClip.Silent(name);
            if (type == typeof(VideoClip)) return VideoClip.Blank(name);
            if (type == typeof(Material)) return new Material(Shader.Find("Standard")) { name = name };
            if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name };
            if (type == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = name };
            if (type == typeof(AnimationClip)) return new AnimationClip { name = name };
            if (type == typeof(Font)) return new Font(name);
            if (type == typeof(Shader)) return Shader.Find(name);
            return null;
        }

        /// <summary>
        /// A placeholder prefab: kept under an inactive holder, so its components don't wake; its
        /// copies made by Instantiate are active and run.
        /// </summary>
        private static GameObject Prefab(string name)
        {
            if (_prefabRoot == null)
            {
                _prefabRoot = new GameObject("[Assets]");
                _prefabRoot.SetActive(false);
            }
            GameObject go = PlayerLoop.NewPlaceholder(name);
            go.transform.SetParent(_prefabRoot.transform, false);
            PlayerLoop.BuildPrefab(go);
            return go;
        }
    }
}
