using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

/// <summary>
/// The learning paradise: the picture books, and the cartoon city and the games room where the
/// server's switches show them. The daily tasks open it with "intoGame" or "intoLearn" to go on
/// into the games room or the cartoon city; back returns to the main menu.
/// </summary>
public class UILearningParadise : UIBase
{
    [SerializeField] private Button _picBookBtn;
    [SerializeField] private Button _animaCityBtn;
    [SerializeField] private Button _gameRoomBtn;
    [SerializeField] private Button _backBtn;

    public override void OnCreate()
    {
        base.OnCreate();
        LearningParadiseInfo info = ProxyNetData.Instance.LearningParadiseInfo;
        _animaCityBtn.gameObject.SetActive(info != null && info.AnimaCityShow);
        _gameRoomBtn.gameObject.SetActive(info != null && info.GameRoomShow);
        _picBookBtn.onClick.AddListener(OnPicBookClick);
        _animaCityBtn.onClick.AddListener(OnAnimaCityClick);
        _gameRoomBtn.onClick.AddListener(OnGameRoomClick);
        _backBtn.onClick.AddListener(OnBackPressed);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _picBookBtn.onClick.RemoveListener(OnPicBookClick);
        _animaCityBtn.onClick.RemoveListener(OnAnimaCityClick);
        _gameRoomBtn.onClick.RemoveListener(OnGameRoomClick);
        _backBtn.onClick.RemoveListener(OnBackPressed);
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);
        if (intent.ExistExtra("intoGame") && _gameRoomBtn.gameObject.activeSelf)
        {
            OnGameRoomClick();
        }
        else if (intent.ExistExtra("intoLearn") && _animaCityBtn.gameObject.activeSelf)
        {
            OnAnimaCityClick();
        }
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

    /// <summary>
    /// As the picture-book task opens them: the themes and the recommended books first.
    /// </summary>
    private void OnPicBookClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        _handelAble = false;
        ProgressableCommandBase progressHandle = LoadingManager.Instance.Show(LoadingType.SIMPLE);
        ProxyPictureBook.Instance.PreLoad((result) =>
        {
            progressHandle.Complete();
            if (result)
            {
                UIManager.Instance.OpenUI(EUITYPE.PictureBookChoose, (ui) =>
                {
                    UIManager.Instance.CloseUI(this);
                });
            }
            else
            {
                _handelAble = true;
                Toast.Show("请求超时");
            }
        });
    }

    /// <summary>
    /// The cartoon city screen shows the paradise's link, or the one it had when there is none.
    /// </summary>
    private void OnAnimaCityClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        if (!string.IsNullOrEmpty(ProxyNetData.Instance.LearningParadiseInfo.AnimaCityUrl))
        {
            UIAnimaCity.URL = ProxyNetData.Instance.LearningParadiseInfo.AnimaCityUrl;
        }
        UIManager.Instance.OpenUI(EUITYPE.AnimaCity);
    }

    private void OnGameRoomClick()
    {
        if (!_handelAble)
        {
            return;
        }
        if (!CmdNetStageWarring.CheckNetStage())
        {
            CmdNetStageWarring.ShowNoneNetWorkToast();
            return;
        }
        DeviceEventHandle.Instance.CallFunction("ShowWebView", ProxyNetData.Instance.LearningParadiseInfo.GameRoomUrl, string.Empty);
        ProxyTask.Instance.CompleteGamesRoomTask();
    }
}
