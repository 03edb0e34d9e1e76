using UnityEngine;

namespace UnityFramework
{
    /// <summary>
    /// Loads AssetItems from asset bundles through AssetBundleManager. Loading is done at once:
    /// the item's finish callbacks run before Load returns. Every Load of a bundle needs one
    /// UnLoad.
    /// </summary>
    public class ResourcesManager : ISingleton
    {
        /// <summary>
        /// Where hot-update resources are taken from (ResourcesHotUpdateManager.SetHotUpdateLoadPath):
        /// APP_PATH is the platform folder the app ships in its streaming assets.
        /// </summary>
        public enum ERESOURCES_LOAD_HOT_PATH
        {
            APP_PATH,
        }

        private static ResourcesManager _instance;
        public static ResourcesManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ResourcesManager();
                    _instance.OnSingletonInit();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Off until the local hot-update resources are set up; items marked hot-update load from
        /// the local folder until then.
        /// </summary>
        public bool UseHotUpdateResources { get; set; }

        private ResourcesManager() { }

        public void OnSingletonInit()
        {
            UseHotUpdateResources = false;
        }

        public void Load(AssetItem item)
        {
            item.AssetStage = EASSETSTAGE.LOAD;
            AssetBundle bundle = AssetBundleManager.Instance.LoadAssetBundle(item, item.HotUpdate && UseHotUpdateResources);
            if (bundle == null)
            {
                Debug.LogError("加载 AssetBundle 失败 " + item.AssetBundleName);
                item.AssetStage = EASSETSTAGE.LOAD_FAIL;
            }
            else
            {
                for (int i = 0; i < item.AssetNameList.Count; i++)
                {
                    string assetName = item.AssetNameList[i];
                    item.AssetObjectDic[assetName] = bundle.LoadAsset(assetName);
                }
                item.AssetStage = EASSETSTAGE.LOAD_DONE;
            }
            item.Finish();
        }

        public void UnLoad(AssetItem item)
        {
            AssetBundleManager.Instance.UnloadAssetBundle(item.AssetBundleName);
        }
    }
}
