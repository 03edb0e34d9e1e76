/*
 * Opens the demo UI once the UI manager has finished initializing. Separately, LoadTVFitModule
 * requests the "TVFit" prefab as a hot-update asset and polls at each frame end until
 * LoadTVFitModuleDone, the load callback, sets a flag. The callback instantiates the prefab and
 * unloads the asset item.
 */
using System.Collections;
using UnityEngine;
using UnityFramework;

public class TVFitDemo : MonoBehaviour
{
    bool _inited = false;
    bool _isTVFitModuleLoadDone;
    void Awake()
    {
        StartCoroutine(Init());
    }

    IEnumerator Init()
    {
        yield return UIManager.Instance.Init();
        UIManager.Instance.OpenUI(EUITYPE.TVFitDemo);
    }

    IEnumerator LoadTVFitModule()
    {
        // Reset first so a flag left from an earlier load doesn't end the wait at once.
        _isTVFitModuleLoadDone = false;

        AssetItem item = new AssetItem("prefabs/tvfit", new string[] { "TVFit" }).SetHotUpdate()
            .SetFinishCallBack(LoadTVFitModuleDone);
        ResourcesManager.Instance.Load(item);
        // One instance is reused for every pass of the polling loop.
        WaitForEndOfFrame wait = new WaitForEndOfFrame();
        while (!_isTVFitModuleLoadDone)
        {
            yield return wait;
        }
    }

    void LoadTVFitModuleDone(AssetItem loadItem)
    {
        if (loadItem.AssetStage == EASSETSTAGE.LOAD_DONE)
        {
            GameObject tvfitGo = Instantiate(loadItem.AssetObjectDic["TVFit"] as GameObject);
            GameObjectTool.ReplaceNameWithoutClone(tvfitGo);
            
            // Set only on success and after instantiation, so the waiting coroutine resumes with
            // the object already in the scene.
            _isTVFitModuleLoadDone = true;
            ResourcesManager.Instance.UnLoad(loadItem);
        }
        else
        {
            Debug.LogError("Load TVFit Fail");
        }
    }
}
