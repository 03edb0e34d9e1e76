/*
 * Fills the learning report in Start. It sets the ability type of the four sliders and shows the
 * learning counts and user name from the player's GameInfo. It builds the level text from the
 * archive's last step ID and pushes each non-zero ability score to the slider at the same
 * position. SetAdTexture shows the ad image or hides it when the texture is null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 学习报告
/// </summary>
public class ReportShare : MonoBehaviour
{
    #region UI Field
    // 背景图
    [SerializeField]
    private Image _bg;
    // 学习者名字
    [SerializeField]
    private Text _userNameLabel;
    [SerializeField]
    private Text _levelLabel;
    [SerializeField]
    private Text _learningDaysLabel;
    [SerializeField]
    private Text _learningWordsLabel;
    [SerializeField]
    private Text _learningPatternsLabel;
    [SerializeField]
    private PerformanceSlider _listenSlider;        // 听力统计图
    [SerializeField]
    private PerformanceSlider _speakSlider;         // 口语统计图
    [SerializeField]
    private PerformanceSlider _readSlider;          // 阅读统计图
    [SerializeField]
    private PerformanceSlider _writeSlider;        // 拼写
    [SerializeField]
    private RawImage _adImage;
    #endregion

    #region Data
    private PerformanceSlider[] _abilityList;
    #endregion

    #region Unity lifecycle
    /// <summary>
    /// The sliders set up their controllers in Awake, which Unity runs before this Start for
    /// objects active at load, so SetScore can use them here.
    /// </summary>
    private void Start()
    {
        InitView();
        AddEvents();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }
    #endregion

    #region Private methods
    private void InitView()
    {
        _listenSlider.SetType("listening");
        _readSlider.SetType("reading");
        _speakSlider.SetType("speaking");
        _writeSlider.SetType("writing");
        // The order here must match typeList below, because index i pairs a slider with a
        // knowledge type.
        _abilityList = new PerformanceSlider[] { _listenSlider, _speakSlider, _readSlider, _writeSlider };
        GameInfo info = ProxyPlayer.Instance.UserAccountInfo.GameInfo;
        _learningDaysLabel.text = info.LearnDaysNumber.ToString();
        _learningWordsLabel.text = info.LearnWordsNumber.ToString();
        _learningPatternsLabel.text = info.LearnSentenceNumber.ToString();
        _userNameLabel.text = ProxyPlayer.Instance.UserAccountInfo.UserName;
        // 当前等级
        string lastStepId = ArchiveManager.Instance.LastStepId;
        string levelId;
        // With no last step, the level shows as 1.
        if (string.IsNullOrEmpty(lastStepId))
        {
            levelId = "1";
        }
        else
        {
            // Takes the text before the first dash. A non-empty ID must contain a dash, because
            // IndexOf would give -1 and Substring would then throw.
            levelId = lastStepId.Substring(0, lastStepId.IndexOf("-"));
        }
        // Removes every A and B, so an ID such as A3-5 becomes A3 and then 3.
        levelId = levelId.Replace("A", "");
        levelId = levelId.Replace("B", "");
        _levelLabel.text = "当前正在《" + GameManager.Instance.ProductName +  "》学习<color=#FF7F4F>Level" + levelId + "</color>";

        Dictionary<EARCHIVE_KNOWLEDGE_TYPE, int> scoreDict = ProxyLesson.Instance.GetKnowLedgeAllTypeScore();
        EARCHIVE_KNOWLEDGE_TYPE[] typeList = new EARCHIVE_KNOWLEDGE_TYPE[]
        {
            EARCHIVE_KNOWLEDGE_TYPE.Listen, EARCHIVE_KNOWLEDGE_TYPE.Speak, EARCHIVE_KNOWLEDGE_TYPE.Read, EARCHIVE_KNOWLEDGE_TYPE.Write
        };

        for (int i = 0; i < typeList.Length; i++)
        {
            // A missing or zero score leaves that slider in its initial no-data state. Example: a
            // score of 0 for Read keeps the reading slider empty.
            if (scoreDict.ContainsKey(typeList[i]) && scoreDict[typeList[i]] != 0)
            {
                _abilityList[i].SetScore(scoreDict[typeList[i]]);
            }
        }
    }

    public void SetAdTexture (Texture2D texture2D)
    {
        // A null texture hides the image instead of showing an empty one.
        if (texture2D != null)
        {
            _adImage.gameObject.SetActive(true);
            _adImage.texture = texture2D;
        }
        else
        {
            _adImage.gameObject.SetActive(false);
        }
    }
    private void UpdateView()
    {
    }

    #endregion

    #region virtual mothods
    private void AddEvents()
    {
    }

    private void RemoveEvents()
    {
    }
    #endregion
}
