/*
 * Shows a head image and a dress image picked by 1-based ids from serialized sprite arrays. By
 * default it follows the current user's account data and redraws on two broadcast events. Calling
 * SetHeadAndDressId switches it to fixed ids. An id of 0 or less hides that image.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class UserHead : MonoBehaviour {

    [SerializeField]
    Image _head;

    [SerializeField]
    Image _dress;

    [SerializeField]
    public Sprite[] _headSprites;

    [SerializeField]
    public Sprite[] _dressSprites;

    private int _headId;
    private int _dressId;

    /// <summary>
    /// Starts true, so the first draw in Start uses the account data. Only SetHeadAndDressId
    /// changes it, and it sets it to false.
    /// </summary>
    private bool _useUserHead = true;
    private bool _showDress   = true;

    private void Start()
    {
        // Listeners are registered before the first draw and are removed in OnDestroy.
        InitView();
        AddEvents();
        UpdateView();
    }

    private void OnDestroy()
    {
        RemoveEvents();
    }

    private void InitView()
    {
    }

    void UpdateView()
    {
        int dressId = 0;
        int headId = 0; 
        if (_useUserHead)
        {
            UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
            // int.Parse throws if UserIconId is not a whole number.
            headId = int.Parse(userInfo.UserIconId);
            if( _showDress )
            {
                dressId = userInfo.GameInfo.HeadDress;
            }
        }
        else
        {
            dressId = _dressId;
            headId = _headId;
        }

        _dress.gameObject.SetActive(dressId > 0);
        _head.gameObject.SetActive(headId > 0);
        if (headId > 0)
        {
            // An id within range maps to id - 1, so id 3 shows element 2. Larger ids fall back to
            // element 0, which needs a non-empty array.
            if( headId <= _headSprites.Length )
            {
                _head.sprite = _headSprites[headId - 1];
            }
            else
            {
                _head.sprite = _headSprites[0];
            }
        }
        else
        {
            _head.sprite = null;
        }

        if( dressId > 0 )
        {
            if (dressId <= _dressSprites.Length)
            {
                _dress.sprite = _dressSprites[dressId - 1];
            }
            else
            {
                _dress.sprite = _dressSprites[0];
            }
        }
        else
        {
            _dress.sprite = null;
        }
    }

    #region 监听
    
    void AddEvents()
    {
        BroadcastManager.AddListener((ushort)BroadcastType.ResHeadAndDress, OnUserInfoUpdsate);
        BroadcastManager.AddListener((ushort)BroadcastType.OpenUserHttpProxy, OnUserInfoUpdsate);
    }

    private void RemoveEvents()
    {
        BroadcastManager.RemoveListener((ushort)BroadcastType.ResHeadAndDress, OnUserInfoUpdsate);
        BroadcastManager.RemoveListener((ushort)BroadcastType.OpenUserHttpProxy, OnUserInfoUpdsate);
    }

    private void OnUserInfoUpdsate()
    {
        // Broadcasts are ignored once fixed ids are in use.
        if (_useUserHead)
        {
            UpdateView();
        }
    }

    #endregion

    public void SetHeadAndDressId( int headId, int dressId)
    {
        _useUserHead = false;
        _showDress = dressId > 0;
        _headId = headId;
        _dressId = dressId;
        UpdateView();
    }

    /// <summary>
    /// Passing dress 0 hides the dress image. SetDressId likewise passes head 0 and hides the head.
    /// </summary>
    public void SetHeadId( int headId )
    {
        SetHeadAndDressId(headId, 0);
    }

    public void SetDressId( int dressId )
    {
        SetHeadAndDressId(0, dressId);
    }

    /// <summary>
    /// Copies the user's current ids into fixed mode, so later broadcasts no longer refresh this
    /// view.
    /// </summary>
    public void UpdateWithUserInfo( bool showDress = true )
    {
        _showDress = showDress;
        UserAccountInfo userInfo = ProxyPlayer.Instance.UserAccountInfo;
        int dressId = 0;
        if( showDress )
        {
            dressId = userInfo.GameInfo.HeadDress;
        }
        SetHeadAndDressId(int.Parse(userInfo.UserIconId), dressId);
    }
}
