/*
 * Fetches two kinds of promotional pop-up ads from the server, caches their pictures on disk, and
 * later returns the cached picture that fits the current user. LoadAdInfo sends two requests.
 * Their callbacks fill the four static ADVUpdateInfo slots and start each picture download. The
 * Get*Img methods only read what has already reached disk, so they return null until LoadAdInfo
 * has run and the download has finished. The Show* methods open the matching dialogs.
 * ShowOldUserUpAlert builds an alert whose sound starts when it loads and stops when it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public static class ADVSystem
{
    /// <summary>
    /// Ad for users whose product permission is ClassA. buyB and notBuy serve ClassB and None. A
    /// slot is replaced only when a later response contains its key; otherwise the earlier value
    /// stays.
    /// </summary>
    private static ADVUpdateInfo buyA;
    private static ADVUpdateInfo buyB;
    private static ADVUpdateInfo notBuy;
    /// <summary>
    /// Ad for the trial-lesson pop-up, filled by the second request in LoadAdInfo.
    /// </summary>
    private static ADVUpdateInfo experience;

    public static void LoadAdInfo()
    {

        ProxyNetData.Instance.LoadActivityAdInfo((http) =>
        {
            // The reply is decoded and then parsed as JSON into a Hashtable. A reply that is not a
            // JSON object gives null and is dropped.
            string backResult = CmdRequestData.Decode(http.Result);
            Debug.Log("获取服务端选择页引导弹窗广告=>" + backResult);
            var hashtable = MiniJSON.jsonDecode(backResult) as Hashtable;
            if (hashtable == null)
                return;

            // Only a status of exactly "1" counts as success. A missing status reads as null and
            // is logged as an error.
            if (hashtable["status"]?.ToString() != "1")
            {
                Debug.Log("获取选择页引导弹窗广告出错->" + hashtable["msg"]?.ToString());
                return;
            }

            var value = hashtable["data"] as Hashtable;
            if (value == null)
            {
                Debug.Log("后台未配置活动(暂无活动)");
                return;
            }

            // Each key is optional. A missing or non-object entry gives null, and that slot keeps
            // its previous value.
            Hashtable tmpbuyA = (value["buy_A"] as Hashtable);
            Hashtable tmpbuyB = (value["buy_B"] as Hashtable);
            Hashtable tmpnotBuy = (value["not_buy"] as Hashtable);

            if (tmpbuyA != null)
            {
                buyA = new ADVUpdateInfo()
                {
                    title = tmpbuyA["title"]?.ToString(),
                    picUrl = tmpbuyA["pic"]?.ToString(),
                    desc = tmpbuyA["desc"]?.ToString()
                };

                // Starts caching the picture now, so a later GetGameStepToUpImg call can find it
                // on disk.
                buyA.TryDowloadImg();
            }

            if (tmpbuyB != null)
            {
                buyB = new ADVUpdateInfo()
                {
                    title = tmpbuyB["title"]?.ToString(),
                    picUrl = tmpbuyB["pic"]?.ToString(),
                    desc = tmpbuyB["desc"]?.ToString()
                };
                buyB.TryDowloadImg();
            }

            if (tmpnotBuy != null)
            {
                notBuy = new ADVUpdateInfo()
                {
                    title = tmpnotBuy["title"]?.ToString(),
                    picUrl = tmpnotBuy["pic"]?.ToString(),
                    desc = tmpnotBuy["desc"]?.ToString()
                };
                notBuy.TryDowloadImg();
            }
        });



        ProxyNetData.Instance.LoadExerciseAdInfo((http) =>
        {
            string backResult = CmdRequestData.Decode(http.Result);
            Debug.Log("获取服务端体验课引导弹窗广告=>" + backResult);
            var hashtable = MiniJSON.jsonDecode(backResult) as Hashtable;
            if (hashtable == null)
                return;

            if (hashtable["status"]?.ToString() != "1")
            {
                Debug.Log("获取体验课引导弹窗广告出错->" + hashtable["msg"]?.ToString());
                return;
            }

            var value = hashtable["data"] as Hashtable;
            if (value == null)
            {
                Debug.Log("后台未配置体验课引导弹窗数据。");
                return;
            }

            // Unlike the activity ad, this data object is used directly as one ad with no nested
            // keys.
            experience = new ADVUpdateInfo()
            {
                title = value["title"]?.ToString(),
                picUrl = value["pic"]?.ToString(),
                desc = value["desc"]?.ToString()
            };
            experience.TryDowloadImg();

        });

    }

    /// <summary>
    /// 获取游戏阶段升级弹窗广告图片
    /// </summary>
    /// <returns></returns>
    public static Texture2D GetGameStepToUpImg()
    {
        // When the account's PrivacyPush flag is off, no ad image is shown at all.
        if (!ProxyPlayer.Instance.UserAccountInfo.GameInfo.PrivacyPush)
            return null;

        var permission = ProxyPlayer.Instance.ProductPermission;
        ADVUpdateInfo info = null;
        // Permission values other than these three leave info null, so no image is returned.
        switch (permission)
        {
            case UserProductPermissionType.ClassA:
                info = buyA;
                break;
            case UserProductPermissionType.ClassB:
                info = buyB;
                break;
            case UserProductPermissionType.None:
                info = notBuy;
                break;
        }

        if (info == null)
            return null;

        var texture = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, info.GetPictureName());
        // A loaded texture narrower than 32 pixels is treated as a broken download. For example,
        // an 8-pixel-wide file is deleted and fetched again, and the caller gets null on this
        // call. A later call may then find the new file.
        if (texture != null && texture.width < 32)
        {
            FileTool.DeleteFile(Define_Path.NetPicSavePath, info.GetPictureName());
            info.TryDowloadImg();
            return null;
        }
        return texture;
    }

    /// <summary>
    /// 获取体验课购买弹窗广告图片
    /// </summary>
    /// <returns></returns>
    public static Texture2D GetExperienceToUpImg() {

        // Null until the trial-lesson request has succeeded with data.
        if (experience == null)
            return null;

        var texture = FileTool.LoadTextureFile(Define_Path.NetPicSavePath, experience.GetPictureName());
        if (texture != null && texture.width < 32)
        {
            FileTool.DeleteFile(Define_Path.NetPicSavePath, experience.GetPictureName());
            experience.TryDowloadImg();
            return null;
        }

        return texture;
    }

    /// <summary>
    /// 打开体验课引导
    /// </summary>
    public static void ShowExperienceAdv()
    {
        UIIntent intent = new UIIntent(EUITYPE.UpgradeDialog);
        // The same dialog as ShowToUpgradeDialog, marked with the "exercise" extra so it can show
        // the trial-lesson variant.
        intent.PutExtra("exercise", true);
        UIManager.Instance.OpenUI(intent);
    }

    //打开阶段升级提示弹窗
    public static void ShowToUpgradeDialog()
    {
        UIManager.Instance.OpenUI(EUITYPE.UpgradeDialog);
    }


    /// <summary>
    /// 显示老用户提示
    /// </summary>
    public static void ShowOldUserUpAlert()
    {
        const string title = "恭喜您 课程权限已免费升级";
        const string desc = "课程重磅更新，感恩回馈老用户。已购买用户无需二次购买，所有课程均可免费学习。快去体验吧！";
        List<AlertBtnInfo> btnlist = new List<AlertBtnInfo>();
        AlertBtnInfo btn1 = new AlertBtnInfo("立即体验", () =>
        {
            // Every open UI is closed and the scale reset before the lesson chooser opens, so the
            // chooser becomes the only screen.
            UIManager.Instance.CloseAllUI();
            UIRoot.Current.ResetIScale();
            UIManager.Instance.OpenUI(EUITYPE.TopicLessonChoose);
            AudioManager.Instance.StopSound();
        }, true);

        btnlist.Add(btn1);

        // The sound is played in the load-done callback and stopped in the close callback, so it
        // runs only while the alert is up.
        Alert.Show(title, desc, btnlist, ()=>
        {
            AudioManager.Instance.StopSound();
        }, LoadDoneCallback: ()=>
        {
            AudioManager.Instance.PlaySound("audio/upgrades", "OldUser_UpTips", false);
        });
    }
}

/// <summary>
/// Holds one ad's text and picture URL, and caches the picture in Define_Path.NetPicSavePath under
/// the URL's file name.
/// </summary>
public class ADVUpdateInfo
{
    public string title = string.Empty;
    public string picUrl = string.Empty;
    public string desc = string.Empty;

    public string GetPictureName()
    {
        // The cache key is just the last path segment of the URL. A URL ending in /img/b.png maps
        // to b.png, so two ads whose URLs end the same way share one cache file.
        return System.IO.Path.GetFileName(picUrl);
    }

    //检测本地是否已经存在当前图片
    public bool HasFileFromBase()
    {
        if (string.IsNullOrEmpty(picUrl))
            return false;

        return FileTool.ExistsFile(System.IO.Path.Combine(Define_Path.NetPicSavePath, GetPictureName()));
    }

    //检测并缓存图片
    public void TryDowloadImg(Action finish = null)
    {
        // No URL means nothing to fetch. finish is still invoked, so callers always hear back.
        if (string.IsNullOrEmpty(picUrl))
        {
            finish?.Invoke();
            return;
        }

        //检测本地是否已经保存过指定图片
        if (HasFileFromBase())
        {
            finish?.Invoke();
            return;
        }

        //下载图片
        var http = new HttpHandle(picUrl, (HttpHandle http) => {

            //下载后发现没有成功保存那么删除无效的网络图片
            if (http.State== EHTTPHANDLESTATE.fail && HasFileFromBase())
            {
                FileTool.DeleteFile(Define_Path.NetPicSavePath, GetPictureName());
            }
            // Called on success and on failure alike.
            finish?.Invoke();

        },EHTTPACTIONHANDLETYPE.LoadFile);

        // The name and folder must match GetPictureName and NetPicSavePath, because
        // HasFileFromBase and the Get*Img methods look for the file there.
        http.FileName = GetPictureName();
        http.Path = Define_Path.NetPicSavePath;
        NetworkManager.Instance.HttpAction(http);
    }
}
