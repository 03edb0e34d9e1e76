/*
 * Popup showing the saved data of one topic or step row. Show hides both views and fills the one
 * that matches the row's type. The popup opens only if that view found an archive; otherwise, and
 * for course rows, it runs the close button's listener to stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class DataShowGMPanel : MonoBehaviour
{
    [SerializeField] Button btn_close;
    [SerializeField] TopicDataShowGM topicShow;
    [SerializeField] StepDataShowGM stepShow;

    void Start()
    {
        btn_close.onClick.AddListener(() =>
        {
            this.gameObject.SetActive(false);
        });
    }

    public void Show(ArchiveGMItemBase item)
    {
        topicShow.gameObject.SetActive(false);
        stepShow.gameObject.SetActive(false);

        bool isOk = false;
        if (item.ArchiveType == GMArchiveType.Topic)
        {
            isOk = topicShow.Show(item.Id);
        }
        if (item.ArchiveType == GMArchiveType.Step)
        {
            isOk = stepShow.Show(item.Id);
        }
        if (isOk)
        {
            this.gameObject.SetActive(true);
        }
        else
        {
            btn_close.onClick.Invoke();
        }
    }
}
