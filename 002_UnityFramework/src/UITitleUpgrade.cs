/*
 * A title upgrade popup. On intent, it reads an optional Callback<bool, int> and shows the icon
 * and name for the player's current level. The upgrade button scans all level configs the star
 * total reaches. It then either reports the reached level through the callback, or opens a coin
 * popup whose callback reports false and closes this screen. Button listeners follow visibility,
 * added in OnVisible and removed in OnStop. Destruction clears the player's pending
 * TitleUpgradeInfos.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UITitleUpgrade : UIBase
{
    [SerializeField] private Image _bg;
    [SerializeField] private Button _upgradeBtn;
    [SerializeField] private Image _icon;
    [SerializeField] private Image _tip;
    [SerializeField] private Text _titleLabel;
    [SerializeField] private Sprite[] _titleSprites;
    
    private int _level;
    private Callback<bool, int> _callback;
    private List<TitleUpgradeInfo> _upgradeInfoList;

    public override void OnCreate()
    {
        base.OnCreate();
    }

    public override void OnStop()
    {
        RemoveEvents();
        base.OnStop();
    }

    public override void OnVisible()
    {
        base.OnVisible();
        AddEvents();
    }

    public override void OnDestroy()
    {
        RemoveEvents();
        _callback = null;
        ProxyPlayer.Instance.UserAccountInfo.GameInfo.TitleUpgradeInfos.Clear();
        base.OnDestroy();
    }

    protected override void GetIntentHandle(UIIntent intent)
    {
        base.GetIntentHandle(intent);

        if (intent.ExistExtra("callback"))
        {
            _callback = (Callback<bool, int>) intent.GetExtra("callback");
        }
        
        _upgradeInfoList = ProxyPlayer.Instance.UserAccountInfo.GameInfo.TitleUpgradeInfos;
        
        UpdateView();
    }

    private void UpdateView()
    {
        // The sprite index is the configured Level of the player's current LevelId minus 2,
        // clamped at 0. For example, Level 5 uses _titleSprites[3], while Level 1 and Level 2 both
        // use index 0.
        int level = ConfigurationManager.Instance.levelDatas[ProxyPlayer.Instance.UserAccountInfo.GameInfo.LevelId].Level - 2;
        if (level < 0)
        {
            level = 0;
        }

        _icon.sprite = _titleSprites[level];
        _titleLabel.text = ProxyPlayer.Instance.UserAccountInfo.GameInfo.LevelName;
    }

    private void AddEvents()
    {
        _upgradeBtn.onClick.AddListener(OnUpgradeBtnClick);
    }
    
    private void RemoveEvents()
    {
        _upgradeBtn.onClick.RemoveListener(OnUpgradeBtnClick);
    }

    private void OnUpgradeBtnClick()
    {
        LevelData levelData = null;
        bool isCoinBonus = false;
        int lastLevel = 0;

        float currentScore = ProxyPlayer.Instance.UserAccountInfo.GameInfo.StarTotal;

        // The loop runs in the dictionary's value order. Every config whose Star the total reaches
        // overwrites levelData, so the last reached entry wins. isCoinBonus ends true only if that
        // final entry's Level is higher than every Level reached before it. For example, reached
        // Levels 1, 2, 2 end false, and Levels 1, 2, 3 end true.
        LevelData[] datArr = ConfigurationManager.Instance.levelDatas.Values.ToArray();
        for (int i = 0; i < datArr.Length; i++)
        {
            if (currentScore >= datArr[i].Star)
            {
                levelData = datArr[i];
                if (datArr[i].Level > lastLevel)
                {
                    isCoinBonus = true;
                    lastLevel = datArr[i].Level;
                }
                else
                {
                    isCoinBonus = false;
                }
            }
        }

        // When no config is reached, the click does nothing.
        if (levelData != null)
        {
            // A new highest level reports true and its Id to the caller and opens no popup.
            if (isCoinBonus)
            {
                if (_callback != null)
                {
                    _callback(true, levelData.Id);
                }
            }
            else
            {
                int to = ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal;
                // Otherwise the coin popup runs from CoinTotal minus that level's CoinReward up to
                // CoinTotal. For example, 800 coins and a reward of 50 give 750 to 800.
                int from = to - levelData.CoinReward;

                UIIntent intent = new UIIntent(EUITYPE.CoinGet);
                intent.PutExtra("from", from);
                intent.PutExtra("to", to);
                // When the coin popup calls back, this screen reports false and 0 and then closes
                // itself.
                intent.PutExtra("callback", (Callback)OnCoinGetCallback);
                intent.LoadDoneCallback = (uibase) =>
                {
                };
                UIManager.Instance.OpenUI(intent);
            }
        }
    }

    private void OnCoinGetCallback()
    {
        if (_callback != null)
        {
            _callback(false, 0);
        }
 
        UIManager.Instance.CloseUI(this);
    }

    /// <summary>
    /// Back closes the popup without calling _callback.
    /// </summary>
    public override void OnBackPressed()
    {
        Close();
    }

    private void Close()
    {
        UIManager.Instance.CloseUI(this);
    }
}
