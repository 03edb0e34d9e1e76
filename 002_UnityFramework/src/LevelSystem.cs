/*
 * Loads each distinct level's small medal texture once and shares the result. It derives one asset
 * name per distinct Level value in the level configuration and loads them from the hot-update
 * bundle path. Each texture becomes a Sprite, the asset item is unloaded, and the callback is
 * bridged into a Task. MiniLevelIcons wraps this in Lazy, so every caller awaits the same single
 * load.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using UnityFramework;

public static class LevelSystem
{
    static async Task<List<Sprite>> GetMiniLevelIcons()
    {
        var promise = new TaskCompletionSource<List<Sprite>>();
        // Duplicate levels collapse first. For example, Level values 1, 1 and 2 give the two names
        // ui_task_grade_medal1_a and ui_task_grade_medal2_a.
        var assetNameList = ConfigurationManager.Instance.levelDatas.Values.Select(obj => obj.Level).Distinct().Select(levelIndex => string.Format("ui_task_grade_medal{0}_a", levelIndex)).ToArray();
        var assetItem = new AssetItem("texture/titleicon", assetNameList).SetHotUpdate(true).SetFinishCallBack((asItem) =>
        {
            Debug.Log("加载小徽章=>" + asItem.AssetStage);
            Debug.Log("加载数量=>" + asItem.AssetNameList.Count);
            var intIcons = asItem.AssetObjectDic.Select(obj =>
            {
                // A missing texture is replaced by the first loaded entry, so the list has one
                // sprite per requested entry. The sprites follow the dictionary's order, not the
                // level order.
                if (obj.Value == null)
                {
                    var temp = asItem.AssetObjectDic.Values.First() as Texture2D;
                    return Sprite.Create(temp, new Rect(Vector2.zero, new Vector2(temp.width, temp.height)), Vector2.zero);
                }
                else
                {
                    var temp = obj.Value as Texture2D;
                    return Sprite.Create(temp, new Rect(Vector2.zero, new Vector2(temp.width, temp.height)), Vector2.zero);
                }
            }).ToList();
            
            // Sprites are built before the unload, and the task completes only after it.
            ResourcesManager.Instance.UnLoad(asItem);
            promise.TrySetResult(intIcons);
        });
        ResourcesManager.Instance.Load(assetItem);

        return await promise.Task;
    }

    /// <summary>
    /// Lazy makes the first access start the load and every later access get the same Task, whether
    /// or not it has finished.
    /// </summary>
    public static Lazy<Task<List<Sprite>>> MiniLevelIcons = new Lazy<Task<List<Sprite>>>(async () => { return await GetMiniLevelIcons(); });
}
