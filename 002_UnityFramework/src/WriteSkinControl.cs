/*
 * Loads the skin prefab for the writing game from an asset bundle and exposes its WriteSkinAsset.
 * It then fills in any brush materials the skin leaves empty from a shared materials bundle.
 * LoadSkin is a coroutine that starts each load through ResourcesManager and polls a flag each
 * fixed update until the finish callback sets it, so callers that yield on it get a ready
 * skinAsset.
 */
using System.Collections;

using UnityEngine;

using UnityFramework;
/// <summary>
/// 视觉皮肤
/// </summary>
public class WriteSkinControl
{
    /// <summary>
    /// ab包,需要动态加载皮肤Prefab资源
    /// </summary>
    private const string skinAssetBundleName = "writewithme/skin";
    /// <summary>
    /// ab包,笔画字体轨迹画笔
    /// </summary>
    private const string matAssetBundleName = "materials/writewithme";

    /// <summary>
    /// 笔画轨迹动态路径Panel皮肤数据
    /// </summary>
    public WriteSkinAsset skinAsset { get; private set; }

    public IEnumerator LoadSkin(string assetName)
    {
        //加载皮肤
        bool isLoadFinish = false;
        // The local variable shadows the skinAsset property, which is why the property is reached
        // through this.
        AssetItem skinAsset = new AssetItem(skinAssetBundleName, assetName).SetHotUpdate(true).SetFinishCallBack((asset) =>
        {
            GameObject skinPrefab = (GameObject)asset.AssetObjectDic[assetName];
            this.skinAsset = skinPrefab.GetComponent<WriteSkinAsset>();  
            ResourcesManager.Instance.UnLoad(asset);
            isLoadFinish = true;
        });
        ResourcesManager.Instance.Load(skinAsset);
        while (!isLoadFinish)
        {
            yield return new WaitForFixedUpdate();
        }

        //加载材质
        if (this.skinAsset.maskAlphaMat == null || this.skinAsset.paintBrushMat == null)
        {
            // The material bundle is loaded only when at least one material is missing, and any
            // material already set on the skin is kept.
            isLoadFinish = false;
            string maskMat = "MaskAlpha";
            string paintMat = "PaintBrush";
            AssetItem matItem = new AssetItem(matAssetBundleName, new string[] { maskMat, paintMat }).SetHotUpdate(true).SetFinishCallBack((matAsset) =>
            {
                if (this.skinAsset.maskAlphaMat == null)
                {
                    this.skinAsset.maskAlphaMat = (Material)matAsset.AssetObjectDic[maskMat];
                }
                if (this.skinAsset.paintBrushMat == null)
                {
                    this.skinAsset.paintBrushMat = (Material)matAsset.AssetObjectDic[paintMat];
                }
                ResourcesManager.Instance.UnLoad(matAsset);
                isLoadFinish = true;
            });
            ResourcesManager.Instance.Load(matItem);
            while (!isLoadFinish)
            {
                yield return new WaitForFixedUpdate();
            }
        }
    }

    public void OnDestroy()
    {
    }
}
