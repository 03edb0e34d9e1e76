/*
 * Fills the report header: one star item per knowledge type, plus a grade letter and medal sprite
 * chosen from the average score. It then fills either the learning-report texts or the
 * practice-report texts, depending on the step type and the isNewStep flag. Both text sets take
 * the user's name, add a suffix when it is missing and use a default when the name is empty; the
 * learning view also shows day, word and sentence counters from the player's game info.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UILearnReportHeadCell: MonoBehaviour
{
    [SerializeField]
    private GameObject _stepStarItem;
    [SerializeField]
    private GameObject _stepStarContain;
    [SerializeField]
    private Text _mainTitle;
    [SerializeField]
    private Text _headTitle;

    [SerializeField]
    private Text _reportTitle;
    [SerializeField] 
    private Text _reportSubTitle;

    [SerializeField]
    private Text _scoreLevel;
    [SerializeField]
    private Image _goldImg;
    [SerializeField]
    private Sprite[] _goldSprites;

    [SerializeField]
    private Text _learnDay;
    [SerializeField]
    private Text _learnWordsNamuber;
    [SerializeField]
    private Text _learnSentenceNumber;

    /// <summary>
    /// starCountDic's values are passed to each star item unchanged; isNewStep is true when the
    /// topic contains review steps.
    /// </summary>
    public void InitData(Dictionary<EARCHIVE_KNOWLEDGE_TYPE, float> starCountDic, int allTypeAverage, int scoreRate, string topicTitle, STEP_TYPE stepType, bool isNewStep = false) {
        foreach (EARCHIVE_KNOWLEDGE_TYPE type in starCountDic.Keys) {
            GameObject cell = Instantiate(_stepStarItem, _stepStarContain.transform);
            cell.GetComponent<UIStepStarItem>().initData(type, starCountDic[type]);
        }

        // Averages of 85 and above keep grade "A" and sprite 0, 65–84 give "B" and sprite 1, and
        // 64 or below give "C" and sprite 2; for example, 70 gives "B". _goldSprites needs at
        // least three entries.
        string current_honor = "A";
        Sprite goldSprite = _goldSprites[0];
        string curHonor = "英语明星";
        if (allTypeAverage < 85) {
            if (allTypeAverage <= 64) {
                current_honor = "C";
                goldSprite = _goldSprites[2];
                curHonor = "英语练习生";
            } else {
                current_honor = "B";
                goldSprite = _goldSprites[1];
                curHonor = "英语新星";
            }
        }
        _goldImg.sprite = goldSprite;

        // Step types not listed here set no texts, leaving only the stars and the medal filled in.
        switch (stepType)
        {
            case STEP_TYPE.Common:
                if (isNewStep) {
                    UpdateReviewReportView(allTypeAverage, curHonor, scoreRate);
                } else {
                    UpdateComReportView(topicTitle, current_honor);
                }
                break;
            case STEP_TYPE.Review:
                UpdateReviewReportView(allTypeAverage, curHonor, scoreRate);
                break;
            case STEP_TYPE.Experience:
                if (isNewStep) {
                    UpdateReviewReportView(allTypeAverage, curHonor, scoreRate);
                } else {
                    UpdateComReportView(topicTitle, current_honor);
                }
                break;
        }
    }

    /// <summary>
    /// The learning view shows the grade letter in _scoreLevel and the accumulated day, word and
    /// sentence counts.
    /// </summary>
    private void UpdateComReportView(string topicTitle, string levelStr) { 
        _mainTitle.text = GameManager.Instance.ProductName + "学习报告";
        _headTitle.text = topicTitle;

        // The step found for the last step id is used only as a null check: when found, the topic
        // title is shown, otherwise "Level1".
        TopicStepData topicStepData = ProxyLesson.Instance.GetStepById(ArchiveManager.Instance.LastStepId);
        string levelName = "Level1";
        if (topicStepData != null) {
            levelName = topicTitle;
        }

        // An empty name gets the default; a name lacking the suffix has it appended, so the suffix
        // never appears twice.
        string userName = ProxyPlayer.Instance.UserAccountInfo.UserName;
        if (string.IsNullOrEmpty(userName)) {
            userName = "小宝贝";
        } else {
            if (!userName.Contains("宝贝")) {
                userName += "宝贝"; 
            } 
        }

        _reportTitle.text =  userName+ "当前正在学习 <color=#FF7B52>" + levelName + "</color>";
        
        // Each count is followed by a smaller, rich-text-coloured unit label.
        _learnDay.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnDaysNumber.ToString() + " <color=#4E5A6D><size=21>天</size></color>";
        _learnWordsNamuber.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnWordsNumber.ToString() + " <color=#4E5A6D><size=21>个</size></color>";
        _learnSentenceNumber.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LearnSentenceNumber.ToString() + " <color=#4E5A6D><size=21>个</size></color>";
        _scoreLevel.text = levelStr;
    }

    /// <summary>
    /// The practice view shows the numeric average instead of the letter, the honour title chosen
    /// in InitData and the rate as a percentage.
    /// </summary>
    private void UpdateReviewReportView(int allTypeAverage,
        string curHonor, int rate) {
          _mainTitle.text = GameManager.Instance.ProductName + "练习报告";

          string nickName = ProxyPlayer.Instance.UserAccountInfo.UserName;
          if (string.IsNullOrEmpty(nickName)) {
              nickName = "小宝贝";
          } else {
              if (!nickName.Contains("宝贝")) {
                  nickName += "宝贝"; 
              } 
          }

          _reportTitle.text = nickName + "本次获得猫小帅<color=#FF7B52>" + curHonor + "</color>称号！";
          _reportSubTitle.text = "成绩超过了<color=#FF7B52>" + rate.ToString() + "</color>%的同龄小朋友哦！";
          _headTitle.text = "TEST REPORT";
          _scoreLevel.text = allTypeAverage.ToString();
        }
}
