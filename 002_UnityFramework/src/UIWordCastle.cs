using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The word castle: a row per theme of ProxyWordCastle's list (loaded by its opener); a tapped
/// theme lists its words, and a tapped word plays its audio, downloaded once, and reports a word
/// learned. Back returns to the main menu.
/// </summary>
public class UIWordCastle : UIBase
{
    [SerializeField] private Button _backBtn;
    [SerializeField] private Transform _themeContent;
    [SerializeField] private GameObject _themeItem;
    [SerializeField] private Transform _wordContent;
    [SerializeField] private GameObject _wordItem;

    public override void OnCreate()
    {
        base.OnCreate();
        _backBtn.onClick.AddListener(OnBackPressed);
        BroadcastManager.AddListener<bool>((ushort)EventID.WordCastle_Theme_Result, OnThemeList);
        BroadcastManager.AddListener<bool>((ushort)EventID.WordCastle_Word_Result, OnWordList);
        OnThemeList(ProxyWordCastle.Instance.ThemeDataList != null);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _backBtn.onClick.RemoveListener(OnBackPressed);
        BroadcastManager.RemoveListener<bool>((ushort)EventID.WordCastle_Theme_Result, OnThemeList);
        BroadcastManager.RemoveListener<bool>((ushort)EventID.WordCastle_Word_Result, OnWordList);
    }

    public override void OnBackPressed()
    {
        if (!_handelAble)
        {
            return;
        }
        _handelAble = false;
        UIManager.Instance.OpenUI(EUITYPE.MainMenu, (ui) =>
        {
            UIManager.Instance.CloseUI(this);
        });
    }

    private void OnThemeList(bool isSuccess)
    {
        if (!isSuccess)
        {
            return;
        }
        Clear(_themeContent);
        foreach (WordCastleTheme theme in ProxyWordCastle.Instance.ThemeDataList)
        {
            NewItem(_themeItem, _themeContent, theme.ThemeNameCn).onClick.AddListener(() =>
            {
                ProxyWordCastle.Instance.GetWordList(theme.Id);
            });
        }
    }

    private void OnWordList(bool isSuccess)
    {
        if (!isSuccess)
        {
            return;
        }
        Clear(_wordContent);
        foreach (WordCastleWord word in ProxyWordCastle.Instance.WordDataList)
        {
            NewItem(_wordItem, _wordContent, word.WordEn).onClick.AddListener(() =>
            {
                PlayWord(word);
            });
        }
    }

    private static void Clear(Transform content)
    {
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// A row made from the template, with its label.
    /// </summary>
    private static Button NewItem(GameObject template, Transform content, string label)
    {
        GameObject item = Instantiate(template, content);
        item.SetActive(true);
        item.GetComponentInChildren<Text>().text = label;
        return item.GetComponent<Button>();
    }

    /// <summary>
    /// Plays the word, which reports a word learned for the daily word task.
    /// </summary>
    private void PlayWord(WordCastleWord word)
    {
        ProxyNetData.Instance.GetWordCastleTaskInfo(ProxyPlayer.Instance.UserAccountInfo.PAuth);
        if (word.CacheAudio != null)
        {
            AudioManager.Instance.PlaySound(word.CacheAudio);
            return;
        }
        word.LoadAudio((fileName, isSuccess) =>
        {
            if (isSuccess && this != null)
            {
                StartCoroutine(LoadClip(word));
            }
        });
    }

    /// <summary>
    /// Reads the downloaded file into the word's clip and plays it.
    /// </summary>
    private IEnumerator LoadClip(WordCastleWord word)
    {
        using (UnityWebRequest uwr = UnityWebRequestMultimedia.GetAudioClip("file://" + word.AudioPath, AudioType.UNKNOWN))
        {
            yield return uwr.SendWebRequest();
            if (!uwr.isNetworkError)
            {
                word.SetCacheAudio(DownloadHandlerAudioClip.GetContent(uwr));
                AudioManager.Instance.PlaySound(word.CacheAudio);
            }
        }
    }
}
