/*
 * Shows one reward slot by switching among three child views: a generic item image, an avatar head
 * and a coin counter. ItemType decides which one appears. Callers set ItemType, then call the
 * matching setter and UpdateView. Each setter ignores calls that don't fit the current type, so
 * ItemType must be set first.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardShowing : MonoBehaviour
{
	public RewardItemType ItemType = RewardItemType.Unknown;
    [SerializeField] private GameObject Item;
    [SerializeField] private UserHead AvatarItem;
    [SerializeField] private GameObject CoinItem;

    private Image ItemImage;
    private Text CoinLabel;
    
    private void Awake()
    {
        // Awake caches the child Image and Text, so the setters work even before Start runs.
        ItemImage = Item.GetComponentInChildren<Image>();
        CoinLabel = CoinItem.GetComponentInChildren<Text>();
    }

    private void Start()
    {
        UpdateView();
    }

    public void UpdateView()
    {
	    // All three views are hidden first so that exactly one ends up visible. Unknown and any
	    // unlisted type fall back to the generic item view.
	    Item.SetActive(false);
	    AvatarItem.gameObject.SetActive(false);
	    CoinItem.SetActive(false);
	    
	    switch (ItemType)
	    {
		    case RewardItemType.SomeCoin:
		    case RewardItemType.MoreCoin:
			    CoinItem.SetActive(true);
			    break;
		    case RewardItemType.Avatar:
			    AvatarItem.gameObject.SetActive(true);
			    break;
		    case RewardItemType.House:
			    Item.SetActive(true);
			    break;
		    default:
			    Item.SetActive(true);
			    break;
	    }
    }

    public void SetCoinLabelText(int number)
    {
	    if (ItemType == RewardItemType.SomeCoin || ItemType == RewardItemType.MoreCoin)
	    {
		    // For example, 50 becomes "x 50".
		    CoinLabel.text = "x " + number;
	    }      
    }

    public void SetItemImage(Sprite sprite)
    {
	    if (ItemType == RewardItemType.House)
	    {
		    ItemImage.sprite = sprite;
	    } 
    }

    public void SetAvatarDress(int dressId)
    {
	    if (ItemType == RewardItemType.Avatar)
	    {
		    AvatarItem.SetDressId(dressId);
	    }
    }
}
