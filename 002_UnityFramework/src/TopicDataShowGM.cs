/*
 * Fills the topic detail view from a topic's saved archive: its four skill scores, id, save time,
 * bonus state, saved step ids and rate, plus the title from the lesson data. Show returns false
 * and leaves the fields untouched when no archive exists for the id.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopicDataShowGM : MonoBehaviour
{
    [SerializeField] Text listenTxt;
    [SerializeField] Text readTxt;
    [SerializeField] Text speakTxt;
    [SerializeField] Text writeTxt;
    [SerializeField] Text idTxt;
    [SerializeField] Text titleTxt;
    [SerializeField] Text saveTimeTxt;
    [SerializeField] Text getBonusTxt;
    [SerializeField] Text saveStepIdTxt;
    [SerializeField] Text rateTxt;

    public bool Show(string id)
    {
        ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(id);
        if (topic == null)
        {
            return false;
        }
        listenTxt.text = topic._listenScore.ToString();
        readTxt.text = topic._readScore.ToString();
        speakTxt.text = topic._speakScore.ToString();
        writeTxt.text = topic._writeScore.ToString();
        idTxt.text = topic.TopicId;
        titleTxt.text = ProxyLesson.Instance.GetTopicById(id).Title;
        saveTimeTxt.text = TimeUtility.GetDateTime(topic.SaveDate.ToString()).ToString();
        // The bonus shows as received only when IsGetBonus equals 1; any other value shows not
        // received.
        getBonusTxt.text = topic.IsGetBonus == 1 ? "已领取" : "未领取";
        writeTxt.text = topic._writeScore.ToString();
        saveStepIdTxt.text = string.Join("、", topic.SavedStepId);
        rateTxt.text = topic._rate.ToString() + "%";
        this.gameObject.SetActive(true);
        return true;
    }
}
