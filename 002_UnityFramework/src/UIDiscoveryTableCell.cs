/*
 * Displays one DiscoveryInfo (title, summary, read count and a picture loaded through GetPic).
 * When its Button is clicked, it passes that info back to the callback given in Init.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIDiscoveryTableCell : MonoBehaviour
{
    [SerializeField] private Text title;

    [SerializeField] private Text info;

    [SerializeField] private Text readCount;

    [SerializeField] private RawImage image;
    
    
    private DiscoveryInfo _info;
    private string url;
    private Callback<DiscoveryInfo> _onClickCallback;

    #region MONO

    void Awake()
    {
        // 给按钮绑定事件
        Button cellBtn = GetComponent<Button>();
        // A cell without a Button shows its data but never reports clicks.
        if (cellBtn != null)
        {
            cellBtn.onClick.AddListener(OnCellClick);
        }
    }

    #endregion

    #region Public Fun

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="disInfo">发现信息</param>
    /// <param name="clickCb">点击发现后回调</param>
    public void Init(DiscoveryInfo disInfo, Callback<DiscoveryInfo> clickCb)
    {
        // A null info keeps the previous display and stored info, but the click callback is still
        // replaced.
        if (disInfo != null)
        {
            _info = disInfo;
            if (title != null)
            {
                title.text = disInfo.Title;
            }

            if (info != null)
            {
                info.text = disInfo.Info;
            }

            if (readCount != null)
            {
                readCount.text = disInfo.ReadCount + " 人阅读";
            }

            if (image != null)
            {
                // The picture arrives through a callback, possibly later, so the image is checked
                // again, and a null texture keeps the old one.
                disInfo.GetPic((getTex) =>
                {
                    if (image != null)
                    {
                        if (getTex != null)
                        {
                            image.texture = getTex;
                        }
                    }
                });
            }

            url = disInfo.URL;
        }

        _onClickCallback = clickCb;
    }

    #endregion

    #region Events

    void OnCellClick()
    {
        // No call is made until Init has stored a non-null info.
        if (_onClickCallback != null && _info != null)
        {
            _onClickCallback(_info);
        }
    }

    #endregion
}
