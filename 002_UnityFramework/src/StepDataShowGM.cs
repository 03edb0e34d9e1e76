/*
 * Fills the step detail view from a step's saved archive and lists its saved answers as
 * AnswerDataShowGM rows under answerFrame. Show returns false when the step, its topic archive or
 * the step's archive entry is missing, and the caller then keeps the popup closed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StepDataShowGM : MonoBehaviour
{
    [SerializeField] Text idTxt;
    [SerializeField] Text saveTimeTxt;
    [SerializeField] Text scoreTxt;
    [SerializeField] Text HistroyscoreTxt;
    [SerializeField] Text passTxt;
    [SerializeField] Transform answerFrame;
    [SerializeField] AnswerDataShowGM answerPrefab;

    List<AnswerDataShowGM> answersList = new List<AnswerDataShowGM>();

    public bool Show(string id)
    {
        TopicStepData stepData = ProxyLesson.Instance.GetStepById(id);
        if (stepData == null)
        {
            return false;
        }
        ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(stepData.BelongTopicId);
        // Rows from the previous call are destroyed before the archive checks, so the view is also
        // emptied when a lookup fails.
        for (int i = 0; i < answersList.Count; i++)
        {
            Destroy(answersList[i].gameObject);
        }
        answersList.Clear();
        if (topic == null)
        {
            return false;
        }
        ArchiveTopicStep step = topic.GetArchiveStepById(id);
        if (step == null)
        {
            return false;
        }
        idTxt.text = id;
        // SaveDate is turned into a string and converted back to a date by TimeUtility for
        // display.
        saveTimeTxt.text = TimeUtility.GetDateTime(step.SaveDate.ToString()).ToString();
        scoreTxt.text = step.StepScore.ToString();
        HistroyscoreTxt.text = step.HistoryStarScore.ToString();
        passTxt.text = step.Passed ? "已过关" : "未过关";
        this.gameObject.SetActive(true);
        if (step.ArchiveAnswerList != null)
        {
            for (int i = 0; i < step.ArchiveAnswerList.Count; i++)
            {
                AnswerDataShowGM answerShow = GameObject.Instantiate(answerPrefab.gameObject, answerFrame).GetComponent<AnswerDataShowGM>();
                // Each answer gets its own row, and a row's Show returns false only for a null
                // answer.
                if (answerShow.Show(step.ArchiveAnswerList[i]))
                {
                    answersList.Add(answerShow);
                }
            }
        }
        return true;
    }
}
