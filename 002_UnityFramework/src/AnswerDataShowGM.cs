/*
 * Shows one saved answer record as a row of text fields, with an optional button that plays its
 * spelling audio. Show fills the fields and hides the button. When the answer has both an audio
 * key and a load URL, Show asks the answer for its clip. GetClip then reveals the button and keeps
 * the clip for the button's listener, and OnDestroy unloads that clip's audio data.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnswerDataShowGM : MonoBehaviour
{
    [SerializeField] Text correctTxt;
    [SerializeField] Text scoreTxt;
    [SerializeField] Text knowlegePointTxt;
    [SerializeField] Text mistakeTxt;
    [SerializeField] Text chanceTxt;
    [SerializeField] Text typeTxt;
    [SerializeField] Button btn_clip;

    AudioClip Clip = null;

    void Start()
    {
        btn_clip.onClick.AddListener(() =>
        {
            if (Clip != null)
            {
                UnityFramework.AudioManager.Instance.PlaySound(Clip, false, 1, null);
            }
        });
    }

    public bool Show(ArchiveAnswer answer)
    {
        if (answer == null)
        {
            return false;
        }
        btn_clip.gameObject.SetActive(false);
        correctTxt.text = answer.AnswerCorrect ? "正确" : "错误";
        scoreTxt.text = answer.AnswerScore.ToString();
        knowlegePointTxt.text = answer.KnowledgePoint;
        mistakeTxt.text = answer.MistakeTimes.ToString();
        chanceTxt.text = answer.ChanceTimes.ToString();
        typeTxt.text = string.Join(",", answer.KnowledgeType);
        if (!string.IsNullOrEmpty(answer.SpellAudioLocalsouceKey) && !string.IsNullOrEmpty(answer.SpellAudioLoadURL))
        {
            answer.GetAudio(GetClip);
        }
        this.gameObject.SetActive(true);
        return true;
    }

    void GetClip(AudioClip clip)
    {
        // The clip can arrive after this row has been destroyed. Unity's overloaded equality makes
        // this compare equal to null then, so the destroyed button is left alone.
        if (this != null && clip != null)
        {
            btn_clip.gameObject.SetActive(true);
            this.Clip = clip;
        }
    }

    void OnDestroy()
    {
        if (Clip != null)
        {
            Clip.UnloadAudioData();
            Clip = null;
        }
    }
}
