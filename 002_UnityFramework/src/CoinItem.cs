/*
 * A UI widget that shows the player's coin total. It reads the total when it starts and again
 * whenever an UpdateCoinTotalInfo broadcast arrives. The listener is added in Start and removed in
 * OnDestroy, so a destroyed widget no longer receives updates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class CoinItem : MonoBehaviour
{
    [SerializeField]
    private Image _coinBg;
    [SerializeField]
    private Image _coinIcon;
    [SerializeField]
    private Text _coinLabel;

    public CoinItem()
    {
    }

    private void Start()
    {
        InitView();
        AddEvents();

        UpdateView();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    void InitView()
    {
        
    }

    private void UpdateView()
    {
        var accountInfo = ProxyPlayer.Instance.UserAccountInfo;
        // The value is always read fresh from the account, so the broadcast carries no payload.
        _coinLabel.text = accountInfo.GameInfo.CoinTotal.ToString();
    }

    private void AddEvents()
    {
        BroadcastManager.AddListener(EventDefine.UpdateCoinTotalInfo, OnCoinTotalInfoUpadate);
    }

    private void RemoveEvents()
    {
        BroadcastManager.RemoveListener(EventDefine.UpdateCoinTotalInfo, OnCoinTotalInfoUpadate);
    }

    private void OnCoinTotalInfoUpadate()
    {
        UpdateView();
    }
}
