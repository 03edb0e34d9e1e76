// Stand-in for the Unity engine: AssetBundle and AssetBundleManifest. The checkout holds no bundle
// data in a form the stand-in reads, so a bundle (whether or not its file exists) answers each
// asset with a blank placeholder of the asked type named for the asset (see Resources.cs), the
// same object for the same name and type; its manifest lists no dependencies.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) { return new string[0]; }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
        private string _folder;

        /// <summary>The bundle's last two path parts ("audio/bgm") tell an untyped load what its assets are.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string[] parts = path.Replace('\\', '/').TrimEnd('/').Split('/');
            string folder = parts.Length >= 2 ? parts[parts.Length - 2] + "/" + parts[parts.Length - 1] : path;
            return new AssetBundle { name = parts[parts.Length - 1], _folder = folder };
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, name == "AssetBundleManifest" ? typeof(AssetBundleManifest) : typeof(Object));
        }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            string key = name + "|" + type.FullName;
            if (!_assets.TryGetValue(key, out Object asset) || asset == null)
                _assets[key] = asset = Assets.Placeholder(_folder, name, type);
            return asset;
        }

        /// <summary>With unloadAllLoadedObjects the assets loaded from the bundle are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
                foreach (Object o in _assets.Values) Object.DestroyImmediate(o);
            _assets.Clear();
        }
    }
}
