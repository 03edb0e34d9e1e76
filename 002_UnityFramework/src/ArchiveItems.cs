/*
 * Row components for a three-level selection tree of courses, topics and steps. Each row passes
 * itself to the callback given to Init on every change of its toggle. SetArciveProcess colours the
 * row's id text by pass state. The course and topic subclasses only add the container their child
 * rows are parented under.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArchiveGMItemBase : MonoBehaviour
{
    public Toggle Tog;
    public Text Txt_Id;
    public string Id { get; private set; }
    public GMArchiveType ArchiveType { get; set; }
    public GMArchiveProcess ProcessType { get; private set; }

    Callback<ArchiveGMItemBase> ClickCallback;

    Color passColor = new Color(0.2627451f, 0.8784314f, 0.16078432f);//44E129
    Color partPassColor = new Color(0.8784314f, 0.84705883f, 0.16078432f);//E0D829
    Color noPassColor = new Color(0.52156866f, 0.52156866f, 0.52156866f);//858585

    /// <summary>
    /// Each call adds another toggle listener, so calling Init twice on one row invokes the
    /// callback twice per change.
    /// </summary>
    public void Init(Callback<ArchiveGMItemBase> clickCallback, string id)
    {
        this.ClickCallback = clickCallback;
        this.Id = id;
        Txt_Id.text = id;
        Tog.onValueChanged.AddListener(OnToggleClick);
    }

    void OnToggleClick(bool isOn)
    {
        this.ClickCallback?.Invoke(this);
    }

    public void SetArciveProcess(GMArchiveProcess process)
    {
        this.ProcessType = process;
        switch (ProcessType)
        {
            case GMArchiveProcess.Pass:
                Txt_Id.color = passColor;
                break;
            case GMArchiveProcess.PartPass:
                Txt_Id.color = partPassColor;
                break;
            case GMArchiveProcess.NoPass:
                Txt_Id.color = noPassColor;
                break;
        }
    }
}

public class CourseGMItem : ArchiveGMItemBase
{ 
    public Transform TopicContent;
}

public class TopicGMItem : ArchiveGMItemBase
{
    public Transform StepContent;
}

public class StepGMItem : ArchiveGMItemBase
{ 

}
