/*
 * Holds one recorded answer's results and audio references, and converts them to and from a flat
 * Hashtable for archiving. GetArchive writes every field except the AudioClip and the save path,
 * joining the knowledge-type enum names with '-'. SetArchive reads the same keys back and splits
 * that string. The audio itself is handled elsewhere: SaveAudioToLocal assigns a file name and
 * hands the object to ArchiveDAO, and GetAudio starts a DownAnswerAudioRequest that tries the
 * local file before the web URL. The constructor's save path is the prefix that SpellAudioLoadURL
 * takes once audio has been saved or restored.
 */
using System;
using System.Collections;
using UnityEngine;

public class ArchiveAnswer
{
    /// <summary>
    /// 回答情况
    /// </summary>
    public bool AnswerCorrect;
    /// <summary>
    /// 视唱答案分数
    /// </summary>
    public int AnswerScore;
    /// <summary>
    /// 机会次数，视唱
    /// </summary>
    public int ChanceTimes;
    /// <summary>
    /// 失误次数，视唱
    /// </summary>
    public int MistakeTimes;
    /// <summary>
    /// 页面上的音频资源key
    /// </summary>
    public string KnowledgePoint;

    /// <summary>
    /// 视唱，听辨，默写答案的音频，改以保存文件方式保存在本地，网络下载的音频也保存一份
    /// </summary>
    public AudioClip AnswerSpellAudio;

    /// <summary>
    /// 记录的本地完整Url，键值方式吧
    /// </summary>
    public string SpellAudioLoadURL;

    /// <summary>
    /// 服务器地址
    /// </summary>
    public string SpellAudioLoadWebURL;
    /// <summary>
    /// 音频本地保存文件名
    /// </summary>
    public string SpellAudioLocalsouceKey;

    /// <summary>
    /// 记录此次答题考察的知识点类型
    /// </summary>
    public EARCHIVE_KNOWLEDGE_TYPE[] KnowledgeType;

    /// <summary>
    /// Path prefix supplied by the owner. It is never serialized, and it is reapplied to
    /// SpellAudioLoadURL whenever audio is saved or an archive with a URL is restored.
    /// </summary>
    private string _localSavePath;

    public ArchiveAnswer(string savePath)
    {
        _localSavePath = savePath;
        // Score and counters start at -1 and keep that value until they are set or restored from
        // an archive.
        AnswerScore = -1;
        ChanceTimes = -1;
        MistakeTimes = -1;
        AnswerCorrect = false;
        KnowledgePoint = "";

        // Strings start empty rather than null, so GetArchive stores empty strings and the
        // IsNullOrEmpty checks elsewhere treat the answer as having no audio.
        SpellAudioLoadURL = "";
        SpellAudioLocalsouceKey = "";
        SpellAudioLoadWebURL = "";
    }

    /// <summary>
    /// 获取存档格式
    /// </summary>
    public Hashtable GetArchive()
    {
        Hashtable hashtable = new Hashtable();
        hashtable.Add("AnswerCorrect", AnswerCorrect);
        hashtable.Add("AnswerScore", AnswerScore);
        hashtable.Add("ChanceTimes", ChanceTimes);
        hashtable.Add("MistakeTimes", MistakeTimes);
        hashtable.Add("KnowledgePoint", KnowledgePoint);
        hashtable.Add("SpellAudioLoadURL", SpellAudioLoadURL);
        hashtable.Add("SpellAudioLoadWebURL", SpellAudioLoadWebURL);
        hashtable.Add("SpellAudioLocalsouceKey", SpellAudioLocalsouceKey);
        // Enum names are joined with '-', so an array {X, Y} is stored as "X-Y". A null or empty
        // array is stored as an empty string.
        string subKnowledgeType = "";
        if (KnowledgeType != null && KnowledgeType.Length > 0)
        {
            string[] knowledgeTypeKeys = new string[KnowledgeType.Length];
            for (int h = 0; h < KnowledgeType.Length; h++)
            {
                knowledgeTypeKeys[h] = KnowledgeType[h].ToString();
            }
            subKnowledgeType = string.Join("-", knowledgeTypeKeys);
        }

        hashtable.Add("KnowledgeType", subKnowledgeType);
        return hashtable;
    }

    /// <summary>
    /// 从存档中获取信息
    /// </summary>
    public void SetArchive(Hashtable hashtable)
    {
        // A null table leaves every field at its current value.
        if (hashtable != null)
        {
            AnswerCorrect = hashtable.GetSafeBoolValue("AnswerCorrect");
            AnswerScore = hashtable.GetSafeIntValue("AnswerScore");
            ChanceTimes = hashtable.GetSafeIntValue("ChanceTimes");
            MistakeTimes = hashtable.GetSafeIntValue("MistakeTimes");
            KnowledgePoint = hashtable.GetSafeStringValue("KnowledgePoint");
            SpellAudioLoadURL = hashtable.GetSafeStringValue("SpellAudioLoadURL");
            SpellAudioLoadWebURL = hashtable.GetSafeStringValue("SpellAudioLoadWebURL");
            SpellAudioLocalsouceKey = hashtable.GetSafeStringValue("SpellAudioLocalsouceKey");

            // An empty or missing KnowledgeType string leaves the existing array untouched, which
            // is null for a new instance.
            string knowledgeType = hashtable.GetSafeStringValue("KnowledgeType");
            if (!string.IsNullOrEmpty(knowledgeType))
            {
                string[] knowledgeTypeKeys = knowledgeType.Split('-');
                KnowledgeType = new EARCHIVE_KNOWLEDGE_TYPE[knowledgeTypeKeys.Length];
                EARCHIVE_KNOWLEDGE_TYPE temp;
                for (int m = 0; m < knowledgeTypeKeys.Length; m++)
                {
                    // TryParse's return value is ignored, so an unrecognised name leaves temp at
                    // the enum's default value, and that value is stored.
                    Enum.TryParse(knowledgeTypeKeys[m], out temp);
                    KnowledgeType[m] = temp;
                }
            }

            // Any non-empty stored URL is replaced by this instance's save path, so a restored
            // answer points at the current location. An empty one stays empty, which makes
            // DownAnswerAudioRequest skip the local file.
            SpellAudioLoadURL = string.IsNullOrEmpty(SpellAudioLoadURL) ? "" : _localSavePath;
        }
    }

    public void SaveAudioToLocal(Action<string> finish)
    {
        // The file name is generated only once, from the current tick count plus ".spe", so
        // repeated saves of the same answer reuse it.
        if (string.IsNullOrEmpty(SpellAudioLocalsouceKey))
        {
            SpellAudioLocalsouceKey = DateTime.Now.Ticks.ToString() + ".spe";
        }

        // The URL is set before the hand-off, so it is already populated while the save runs.
        // finish is passed straight through and may be null.
        SpellAudioLoadURL = _localSavePath;
        ArchiveDAO.SaveAnswerAudioStreamToLocal(this, finish);
    }

    public void UpLoadAudio(string content, string fileName)
    {
        ArchiveDAO.UpLoadAnswerAudio(content, fileName);
    }

    /// <summary>
    /// Each call creates a new DownAnswerAudioRequest. The callback receives the clip, or null on
    /// failure or timeout.
    /// </summary>
    public void GetAudio(Callback<AudioClip> callback)
    {
        DownAnswerAudioRequest answerAudioRequest = new DownAnswerAudioRequest();
        answerAudioRequest.DownAudio(this, callback);
    }

    public string GetAudioContent()
    {
        return ArchiveDAO.LoadLocalAnswerAudioContent(this);
    }
}
