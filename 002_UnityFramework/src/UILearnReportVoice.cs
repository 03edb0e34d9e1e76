using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// Play button for the child's recorded answer in the learning report. The recording is fetched
/// when the row is filled; the button shows only once it has arrived.
/// </summary>
public class UILearnReportVoice : MonoBehaviour
{
    [SerializeField]
    private Button _playBtn;

    private AudioClip _clip;

    public void InitKnowledageAudioItemData(Callback<Callback<AudioClip>> getAudio, string knowledge)
    {
        _playBtn.gameObject.SetActive(false);
        _playBtn.onClick.AddListener(OnClickPlay);
        getAudio(OnGetAudio);
    }

    /// <summary>
    /// The recording can arrive after this row is destroyed; the null check on this skips it then.
    /// </summary>
    private void OnGetAudio(AudioClip clip)
    {
        if (this != null && clip != null)
        {
            _clip = clip;
            _playBtn.gameObject.SetActive(true);
        }
    }

    private void OnClickPlay()
    {
        AudioManager.Instance.StopSound(_clip);
        AudioManager.Instance.PlaySound(_clip);
    }

    private void OnDestroy()
    {
        _playBtn.onClick.RemoveListener(OnClickPlay);
    }
}
