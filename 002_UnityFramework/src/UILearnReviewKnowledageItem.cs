/*
 * Fills one row of a learning-report review list from an answer record. It swaps the frame sprite
 * when the row is the last one, shows the knowledge text, and then shows one of two results: a
 * coloured score with a playable audio box for Speak items, or an error marker for other types.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILearnReviewKnowledageItem : MonoBehaviour
{
    [SerializeField] private Image _frameImg;
    [SerializeField] private Sprite _isEndFrameBg;
    [SerializeField] private Text _knowledage;
    [SerializeField] private Image _resultImg;
    [SerializeField] private Sprite _resultErrorBg;

    [SerializeField] private Text _score;
    [SerializeField] private GameObject _babyAudioBox;

    public void InitData(LearnReportAnswerData learnReportAnswerData, EARCHIVE_KNOWLEDGE_TYPE knowledageType,bool isEndLine)
    {
        if (isEndLine)
        {
            _frameImg.sprite = _isEndFrameBg;
            _frameImg.SetNativeSize();
        }

        // Underscores in the stored knowledge string become spaces, and this cleaned text is also
        // what the audio box receives.
        _knowledage.text = learnReportAnswerData.knowledge.Replace("_"," ");
        if (knowledageType == EARCHIVE_KNOWLEDGE_TYPE.Speak)
        {
            UpdateAudioItemView(learnReportAnswerData.score, learnReportAnswerData.GetAudio, _knowledage.text);
        }
        else
        {
            UpdateComItemView(learnReportAnswerData.isCorrect);
        }
    }

    private void UpdateComItemView(bool isCorrect)
    {
        if (!isCorrect)
        {
            _resultImg.sprite = _resultErrorBg;
            _resultImg.SetNativeSize();
        }
    }

    private void UpdateAudioItemView(int answerScore, Callback<Callback<AudioClip>> GetAudio, string knowleage)
    {
        string color = "#84C852";
        // A score of 20 or less gets the second colour; for example, 20 uses it and 21 keeps the
        // first.
        if (answerScore <= 20)
        {
            color = "#FF7B52";
        }

        _score.text = "<color=" + color + ">" + answerScore.ToString() + "分</color>";
        _babyAudioBox.GetComponent<UILearnReportVoice>().InitKnowledageAudioItemData(GetAudio, knowleage);
    }
}
