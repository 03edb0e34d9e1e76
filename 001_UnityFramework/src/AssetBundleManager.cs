/*
 * Loads Unity AssetBundles from either a local StreamingAssets platform folder or a hot-update
 * folder, and keeps each loaded bundle in a name-keyed cache with a reference count. For each
 * source, a manifest bundle is read lazily and supplies the dependency list of any bundle. Loading
 * a bundle first loads its dependencies recursively and records their names. Unloading lowers the
 * count and, once it reaches zero, unloads the bundle and then its recorded dependencies.
 * OnSingletonInit must run before the other methods, because it creates the dictionaries and reads
 * the local manifest.
 */
namespace UnityFramework
{
    using UnityEngine;
    using UnityEngine.Networking;
    using System.Collections.Generic;

    /// <summary>
    /// 资源管理器，根据路径加载 assetbundle
    /// </summary>
    [MonoSingletonPath("[Resources]/AssetBundleManager")]
    public class AssetBundleManager : ManagerBase, ISingleton
    {
        /// <summary>
        /// Returns the instance kept by MonoSingletonProperty; the constructor is private, so this
        /// property is the way to reach the manager.
        /// </summary>
        public static AssetBundleManager Instance
        {
            get { return MonoSingletonProperty<AssetBundleManager>.Instance; }
        }

        //保存 assetbundle
        private Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles;

        //保存 Dependencies
        private Dictionary<string, string[]> m_Dependencies;

        //AssetBundle的清单
        private AssetBundleManifest AssetBundleManifest { get; set; }

        //热更新文件夹下的 AssetBundle 清单
        private AssetBundleManifest AssetBundleManifestHotUpdate { get; set; }

        //热更新资源路径
        private string _hotUpdatePath;

        /// <summary>
        /// A value set before OnSingletonInit runs is kept, because initialization fills this in
        /// only while it is still null.
        /// </summary>
        public string HotUpdatePath
        {
            get
            {
                return _hotUpdatePath;
            }
            set
            {
                _hotUpdatePath = value;
            }
        }
        //本地资源路径
        public string LocalResourcesPath { get; private set; }

        private AssetBundleManager()
        {

        }

        public void Log() {
        }

        #region 接口实现

        /// <summary>
        /// Order matters: ClearCache first unloads bundles left from an earlier init, then fresh
        /// dictionaries replace the old ones, the paths are set, and finally the local manifest is
        /// read so non-hot-update loads find it ready.
        /// </summary>
        public void OnSingletonInit()
        {
            ClearCache();
            m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
            m_Dependencies = new Dictionary<string, string[]>();
            LocalResourcesPath = Define_Path.StreamingAssetsPath + "/" + Define_Path.Platform;

            // With the default, both roots point at the same folder, so hot-update and local loads
            // read the same files until HotUpdatePath is set.
            if (HotUpdatePath == null)
            {
                HotUpdatePath = Define_Path.StreamingAssetsPath + "/" + Define_Path.Platform;
            }

            // Only the local manifest is read eagerly; the hot-update manifest is loaded on first
            // demand by CheckAssetBundleDependencies or LoadAssetBundle.
            LoadAssetBundleManifest(false);

        }

        #endregion

        /// <summary>
        /// 所有缓存清空
        /// </summary>
        private void ClearCache()
        {
            // Each cached bundle is unloaded with Unload(false) through OnUnload, which leaves
            // already loaded assets alive; the dictionary itself is not emptied here, and
            // OnSingletonInit replaces it right after.
            if (m_LoadedAssetBundles != null)
            {
                //unload AssetBundle
                foreach (LoadedAssetBundle l in m_LoadedAssetBundles.Values)
                {
                    l.OnUnload();
                }
            }

            if (m_Dependencies != null)
            {
                //clear ony
                m_Dependencies.Clear();
            }

            // Nulling both manifests makes the next lookup read them from disk again.
            AssetBundleManifest = null;
            AssetBundleManifestHotUpdate = null;
        }

        /// <summary>
        /// 加载 AssetBundleManifest 资源
        /// </summary>
        /// <returns></returns>
        private AssetBundleManifest LoadAssetBundleManifest(bool hotUpdate)
        {
            // The manifest lives in a bundle named after the platform inside the chosen root, so
            // for root R and platform P the file read is R/P.
            if (hotUpdate) //热更新文件夹下的
            {
                AssetBundle ab = AssetBundle.LoadFromFile(HotUpdatePath + "/" + Define_Path.Platform);
                AssetBundleManifestHotUpdate = (AssetBundleManifest)ab.LoadAsset("AssetBundleManifest");
                // Unload(false) frees the container bundle but keeps the manifest object just
                // loaded, which is cached in the property and returned.
                ab.Unload(false);

                return AssetBundleManifestHotUpdate;
            }
            else //本地资源
            {
                AssetBundle ab = AssetBundle.LoadFromFile(LocalResourcesPath + "/" + Define_Path.Platform);
                AssetBundleManifest = (AssetBundleManifest)ab.LoadAsset("AssetBundleManifest");
                ab.Unload(false);

                return AssetBundleManifest;
            }
        }

        /// <summary>
        /// 通过 AssetBundleManifest 获取指定 AB 文件的依赖列表
        /// </summary>
        /// <param name="assetBundleName">AssetBundle名称</param>
        /// <param name="hotUpdate">是否热更新</param>
        /// <returns>依赖列表</returns>
        public string[] CheckAssetBundleDependencies(string assetBundleName, bool hotUpdate)
        {
            // Uses the cached manifest for the requested source and loads it on first use;
            // GetAllDependencies returns the full transitive list, not only direct dependencies.
            AssetBundleManifest b = null;
            if(hotUpdate)
            {
                b = AssetBundleManifestHotUpdate;   
            }
            else 
            {
                b = AssetBundleManifest;
            }

            if(b == null)
            {
                b = LoadAssetBundleManifest(hotUpdate);
            }

            string[] dependencies = b.GetAllDependencies(assetBundleName);
            return dependencies;
        }

        /// <summary>
        /// 加载资源包 进行管理
        /// </summary>
        /// <param name="assetItem">加载资源的对象</param>
        public AssetBundle LoadAssetBundle(AssetItem assetItem, bool hotUpdate)
        {
            // Only the root folder differs between the two sources; the caller gets the raw
            // AssetBundle, and each call adds a reference that a matching UnloadAssetBundle
            // releases.
            LoadedAssetBundle bundle = null;
            if(hotUpdate)
            {
                bundle = LoadAssetBundle(HotUpdatePath, assetItem.AssetBundleName, hotUpdate);
            }
            else
            {
                bundle = LoadAssetBundle(LocalResourcesPath, assetItem.AssetBundleName, hotUpdate);
            }

            if (bundle != null)
            {
                return bundle.m_AssetBundle;
            }
            return null;
        }

        /// <summary>
        /// 检查 AssetBundle 是否加载
        /// </summary>
        /// <returns><c>true</c>, if asset bundle downloaded was ised, <c>false</c> otherwise.</returns>
        /// <param name="assetBundleName">资源名</param>
        public bool IsAssetBundleDownloaded(string assetBundleName)
        {
            // True as soon as the bundle itself is cached, whether or not its dependencies are
            // loaded.
            return m_LoadedAssetBundles.ContainsKey(assetBundleName);
        }
        /// <summary>
        /// 根据资源名获取 AssetBundle
        /// </summary>
        /// <returns>获取标准包</returns>
        /// <param name="assetBundleName">AssetBundle 名称</param>
        public LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName)
        {
            // Returns null for unknown names and also when any recorded dependency is missing from
            // the cache, so a partly loaded chain counts as not loaded.
            LoadedAssetBundle bundle = null;
            m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);
            if (bundle == null)
                return null;

            // No dependencies are recorded, only the bundle itself is required.
            string[] dependencies = null;
            if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
                return bundle;

            // Make sure all dependencies are loaded
            foreach (var dependency in dependencies)
            {
                LoadedAssetBundle dependentBundle;
                m_LoadedAssetBundles.TryGetValue(dependency, out dependentBundle);
                if (dependentBundle == null)
                    return null;
            }

            return bundle;
        }

        
        /// <summary>
        /// Loads the asset bundle.
        /// </summary>
        /// <returns>The asset bundle.</returns>
        /// <param name="path">路径.</param>
        /// <param name="assetBundleName">Asset bundle name.</param>
        protected LoadedAssetBundle LoadAssetBundle(string path, string assetBundleName, bool hotUpdate)
        {

            // The manifest is loaded lazily here; if it is still null, only an error is logged,
            // LoadDependencies then logs and returns, and the bundle itself is still loaded.
            AssetBundleManifest b = null;
            if (hotUpdate)
            {
                b = AssetBundleManifestHotUpdate;
            }
            else
            {
                b = AssetBundleManifest;
            }

            if (b == null)
            {
                b = LoadAssetBundleManifest(hotUpdate);
            }

            if (b == null)
            {
                Debug.LogError("加载 AssetBundleManifest 失败 将无法匹配资源关联关系");
            }

            // Dependencies are loaded before the cache check, so every call, even for an already
            // cached bundle, adds a reference to each dependency: loading A (which depends on B)
            // twice leaves A at 2 and B at 2.
            LoadDependencies(path, assetBundleName, hotUpdate);
            LoadedAssetBundle bundle = null;
            m_LoadedAssetBundles.TryGetValue(assetBundleName, out bundle);

            if (bundle != null)
            {
                // A cache hit only raises the count, so each bundle file is read from disk once
                // per name while it stays cached.
                bundle.m_ReferencedCount++;
                return bundle;
            }
            // The file path is root/bundleName; the result is wrapped with a count of 1 and cached
            // under the bundle name.
            AssetBundle assetBundle = AssetBundle.LoadFromFile(path + "/" + assetBundleName);

            bundle = new LoadedAssetBundle(assetBundle);
            m_LoadedAssetBundles.Add(assetBundleName, bundle);
            return bundle;
        }

        /// <summary>
        /// 加载 AssetBundle 的依赖资源 内部使用
        /// </summary>
        /// <param name="path">Path.</param>
        /// <param name="assetBundleName">Asset bundle name.</param>
        protected void LoadDependencies(string path, string assetBundleName, bool hotUpdate)
        {

            // Unlike LoadAssetBundle, this does not load a missing manifest; it only logs and
            // returns.
            AssetBundleManifest b = null;
            if (hotUpdate)
            {
                b = AssetBundleManifestHotUpdate;
            }
            else
            {
                b = AssetBundleManifest;
            }

            if (b == null)
            {
                Debug.LogError("Please initialize AssetBundleManifest by calling AssetBundleManager.LoadAssetBundleManifest()");
                return;
            }

            // Get dependecies from the AssetBundleManifest object..
            string[] dependencies = b.GetAllDependencies(assetBundleName);
            // Bundles without dependencies get no entry in m_Dependencies, which
            // GetLoadedAssetBundle and UnloadDependencies read as nothing to check.
            if (dependencies.Length == 0)
                return;

            // The list is stored once per bundle name, although each load walks it again.
            if (!m_Dependencies.ContainsKey(assetBundleName))
            {
                m_Dependencies.Add(assetBundleName, dependencies);
            }

            // Each dependency goes back through LoadAssetBundle with the same root, so it loads
            // its own dependencies and keeps its own reference count.
            for (int i = 0; i < dependencies.Length; i++)
                LoadAssetBundle(path, dependencies[i], hotUpdate);
        }

        /// <summary>
        /// 卸载 AssetBundle
        /// </summary>
        /// <returns>The asset bundle.</returns>
        /// <param name="assetBundleName">Asset bundle name.</param>
        public void UnloadAssetBundle(string assetBundleName)
        {
            // Releases one reference; the bundle is unloaded only when its count reaches zero.
            UnloadAssetBundleInternal(assetBundleName);
        }

        /// <summary>
        /// 内部使用 卸载依赖
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        protected void UnloadDependencies(string assetBundleName)
        {
            // Releases one reference per recorded dependency, then forgets the list so a later
            // load records it again.
            string[] dependencies = null;
            if (!m_Dependencies.TryGetValue(assetBundleName, out dependencies))
                return;

            foreach (var dependency in dependencies)
            {
                UnloadAssetBundleInternal(dependency);
            }

            m_Dependencies.Remove(assetBundleName);
        }

        /// <summary>
        /// 内部使用 卸载 Unity AssetBundle 资源
        /// </summary>
        /// <param name="assetBundleName">Asset bundle name.</param>
        protected void UnloadAssetBundleInternal(string assetBundleName)
        {
            // The lookup goes through GetLoadedAssetBundle, so a bundle whose recorded dependency
            // is already gone is treated as absent and its count is left unchanged.
            LoadedAssetBundle bundle = GetLoadedAssetBundle(assetBundleName);
            if (bundle == null)
                return;
            // The decrement comes first: a bundle loaded once (count 1) drops to 0 and unloads on
            // the first call, while one loaded twice needs two calls.
            if (--bundle.m_ReferencedCount <= 0)
            {
                bundle.OnUnload();

                // The bundle leaves the cache before its dependencies are released through the
                // list kept in m_Dependencies.
                m_LoadedAssetBundles.Remove(assetBundleName);
                
                UnloadDependencies(assetBundleName);
            }
        }
    }
}
