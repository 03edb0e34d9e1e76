/*
 * Loads word-castle themes and words from the network layer, keeps the parsed lists and tracks
 * which theme updates the user has opened. GetThemeList and GetWordList only send requests through
 * ProxyNetData. DecodeThemeList and DecodeWordList turn a result Hashtable with a "list" array
 * into typed entries and broadcast a true or false result event. The Release methods destroy
 * cached Unity assets and set the lists to null, so they must run after a successful decode, and
 * the list properties return null afterwards. Theme clicks are kept in PlayerPrefs under a key for
 * each theme.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityFramework;

public class ProxyWordCastle : ProxyBase
{
    /// <summary>
    /// 存储数据路径
    /// </summary>
    public static string NetAudioSavePath = Application.persistentDataPath + "/" + Define_Path.Platform +"/wordcastle/";

    private static ProxyWordCastle _instance;

    /// <summary>
    /// Created on first access; the protected constructor keeps code outside the class hierarchy
    /// from making a second instance.
    /// </summary>
    public static ProxyWordCastle Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ProxyWordCastle();

            }
            return _instance;
        }
    }

    private List<WordCastleTheme> themeDataList;
    /// <summary>
    /// 主题数据列表
    /// </summary>
    public List<WordCastleTheme> ThemeDataList
    {
        get
        {
            return themeDataList;
        }
    }

    private List<WordCastleWord> wordDataList;
    /// <summary>
    /// 单词数据列表
    /// </summary>
    public List<WordCastleWord> WordDataList
    {
        get
        {
            return wordDataList;
        }
    }

    /// <summary>
    /// 是否显示了话费提示
    /// </summary>
    public bool isShowMobileToast = false;

    /// <summary>
    /// Prefix for PlayerPrefs keys; the theme string is appended, so theme "7" becomes
    /// ThemeClickKey_7.
    /// </summary>
    private string themeClickKey = "ThemeClickKey_";

    protected ProxyWordCastle()
        : base(EPROXYTYPE.ProxyWordCastle)
    {
    }

    protected override void Init()
    {
        base.Init();
    }

    /// <summary>
    /// 获取主题数据
    /// </summary>
    public void GetThemeList()
    {
        // Sends the request with the fixed arguments shown; the reply is not handled in this
        // method.
        ProxyNetData.Instance.GetWordCastleThemeListInfo("1", "-1", "", "");
    }


    public void DecodeThemeList(Hashtable hashResult)
    {

        if (hashResult != null)
        {
            if (hashResult.ContainsKey("list"))
            {
                ArrayList arrayList = hashResult["list"] as ArrayList;

                // Each decode builds a new list that replaces the previous one.
                themeDataList = new List<WordCastleTheme>();
                for (int i = 0; i < arrayList.Count; i++)
                {
                    Hashtable dic = arrayList[i] as Hashtable;
                    WordCastleTheme themeData = new WordCastleTheme();

                    string id = dic["theme_id"] as string;

                    themeData.Id = 1;
                    // TryParse always writes its out argument, so a missing or non-numeric
                    // theme_id leaves Id at 0 rather than the 1 set above.
                    int.TryParse(id, out themeData.Id);


                    themeData.ThemeNameCn = dic["chinese_title"] as string;
                    themeData.ThemeNameEn = dic["english_title"] as string;
                    themeData.ImageURL = dic["pic"] as string;
                    // int.Parse throws on a non-numeric update value, and ToString throws if the
                    // key is missing, which ends the decode before any result event is sent.
                    themeData.UpdateCount = int.Parse(dic["update"].ToString());
                    themeData.UpdateTime = dic["update_time"].ToString();

                    themeDataList.Add(themeData);


                }

                // The true result is sent only after every entry has been parsed.
                BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Theme_Result, true);
            }
            else
            {
                BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Theme_Result, false);
                Debug.LogError("未成功获取单词城堡主题列表");

            }
        }
        else
        {
            BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Theme_Result, false);
            Debug.LogError("未成功获取单词城堡主题列表");
        }
    }

    /// <summary>
    /// 释放主题列表资源
    /// </summary>
    public void ReleaseThemeList()
    {
        // Uses themeDataList without a null check, so call this only after DecodeThemeList has
        // filled the list. Each texture is destroyed before its reference is dropped.
        for (int i = 0; i < themeDataList.Count; i++)
        {

            if (themeDataList[i].CacheTexture != null)
            {
                MonoBehaviour.Destroy(themeDataList[i].CacheTexture);
            }
            themeDataList[i] = null;
        }

        themeDataList.Clear();
        themeDataList = null;

    
    }

    /// <summary>
    /// 获取单词列表
    /// </summary>
    /// <param name="key"></param>
    public void GetWordList(int key)
    {
        // The key is passed as the second request argument, as a decimal string.
        ProxyNetData.Instance.GetWordCastleListInfo("1", key.ToString(), "-1", "", "");
    }

    public void DecodeWordList(Hashtable hashResult)
    {
        if (hashResult != null)
        {
            if (hashResult.ContainsKey("list"))
            {
                ArrayList arrayList = hashResult["list"] as ArrayList;

                wordDataList = new List<WordCastleWord>();
                for (int i = 0; i < arrayList.Count; i++)
                {
                    Hashtable dic = arrayList[i] as Hashtable;
                    WordCastleWord wordData = new WordCastleWord();
                    string id = dic["word_id"] as string;

                    wordData.Id = 1;
                    // As with themes, a word_id that cannot be parsed gives Id 0.
                    int.TryParse(id, out wordData.Id);

                    wordData.WordCh = dic["chinese_title"] as string;
                    wordData.WordEn = dic["english_title"] as string;
                    wordData.ImageURL = dic["pic"] as string;
                    wordData.VoiceUrl = dic["speaking_url"] as string;
                    wordDataList.Add(wordData);


                }

                BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Word_Result, true);
            }
            else
            {
                BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Word_Result, false);
                Debug.LogError("未成功获取单词城堡单词列表");

            }
        }
        else
        {
            BroadcastManager.Broadcast<bool>((ushort)EventID.WordCastle_Word_Result, false);
            Debug.LogError("未成功获取单词城堡单词列表");
        }
    }


    /// <summary>
    /// 根据关键字获取单词数据
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public WordCastleWord GetWordData(int key)
    {
        return new WordCastleWord();
    }

    /// <summary>
    /// 释放单词列表资源
    /// </summary>
    public void ReleaseWordList()
    {
        // Works like ReleaseThemeList but also destroys each word's cached audio object; it needs
        // a list already filled by DecodeWordList.
        for (int i = 0; i < wordDataList.Count; i++)
        {
         
            if (wordDataList[i].CacheTexture != null) {
                MonoBehaviour.Destroy(wordDataList[i].CacheTexture);
            }

            if (wordDataList[i].CacheAudio != null)
            {
                MonoBehaviour.Destroy(wordDataList[i].CacheAudio);
            }


            wordDataList[i] = null;
        }

        wordDataList.Clear();
        wordDataList = null;
    }


    /// <summary>
    /// 保存用户点击的主题
    /// </summary>
    /// <param name="theme"></param>
    /// <param name="time"></param>
    public void SaveThemeClick(string theme,string time)
    {
        // Stores the time string for each theme, overwriting any earlier value; Save writes
        // PlayerPrefs to disk right away.
        PlayerPrefs.SetString(themeClickKey + theme, time);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 判断主题是否已经过时点击了
    /// </summary>
    /// <param name="theme"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    public bool IsAlreadyClick(string theme,string time)
    {
        //没有点击过
        if (!PlayerPrefs.HasKey(themeClickKey + theme))
        {
            return false;

        }
        else
        {
            // Only an exact string match counts. A stored "t1" checked against a new time "t2"
            // returns false, so a theme updated since the last click reads as not clicked.
            if (PlayerPrefs.GetString(themeClickKey + theme).Equals(time)) {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


}
