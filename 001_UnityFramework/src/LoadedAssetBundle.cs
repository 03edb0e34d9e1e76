/*
 * Pairs a loaded AssetBundle with the reference count that AssetBundleManager raises on each load
 * and lowers on each unload; the count starts at 1.
 */
namespace UnityFramework
{
    using UnityEngine;

    /// <summary>
    /// 载入的资源包
    /// </summary>
    public class LoadedAssetBundle
    {
        //资源包
        public AssetBundle m_AssetBundle;

        //资源是否被引用
        public int m_ReferencedCount;

        internal void OnUnload()
        {
            m_AssetBundle.Unload(false);
        }

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            m_ReferencedCount = 1;
        }
    }

}
