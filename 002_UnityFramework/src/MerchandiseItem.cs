/*
 * Shows one purchasable product with title and description texts, a bought marker, an optional
 * framed label and a selected highlight. SetData fills the texts, resets the item to the
 * unselected look, and stores a callback that receives this item on click, so the owner decides
 * which item to select. Clear empties the texts and drops both the callback and the product.
 */
using UnityEngine;
using UnityEngine.UI;

public class MerchandiseItem : MonoBehaviour
{
    #region 页面布局
    [SerializeField]
    private Text titleTxt;
    [SerializeField]
    private Text smallTitleTxt;
    [SerializeField]
    private Text lessonCountTxt;
    [SerializeField]
    private GameObject Img_Select;
    [SerializeField]
    private GameObject havedPayImg;
    [SerializeField]
    private GameObject frameImg;
    [SerializeField]
    private Text frameTxt;
    [SerializeField]
    private Button clickBtn;
    #endregion
    private Callback<MerchandiseItem> clickCallBack;
    public PaymentProductInfo ProductInfo { get; private set; }

    /// <summary>
    /// When selected, the title, subtitle and lesson-count texts share one colour. When unselected,
    /// the subtitle and lesson count share a second colour and the title uses its own.
    /// </summary>
    Color titleSelect = new Color(255 / 255f, 161 / 255f, 68 / 255f);
    Color titleUnSelect = new Color(78 / 255f, 90 / 255f, 109 / 255f);
    Color smallTitleSelect = new Color(255 / 255f, 161 / 255f, 68 / 255f);
    Color smallTitleUnSelect = new Color(148 / 255f, 158 / 255f, 172 / 255f);
    Color lessonCountSelect = new Color(255 / 255f, 161 / 255f, 68 / 255f);
    Color lessonCountUnSelect = new Color(148 / 255f, 158 / 255f, 172 / 255f);

    private void Awake()
    {
        clickBtn.onClick.AddListener(OnBtnClick);
    }
    private void OnDestroy()
    {
        clickBtn.onClick.RemoveListener(OnBtnClick);
        clickCallBack = null;
    }

    public void SetData(PaymentProductInfo product, Callback<MerchandiseItem> callback)
    {
        this.ProductInfo = product;
        this.clickCallBack = callback;
        UnSelectedState();
        titleTxt.text = product.Title;
        smallTitleTxt.text = product.Desc1;
        lessonCountTxt.text = product.Desc2;
        frameTxt.text = product.Desc3;
        havedPayImg.gameObject.SetActive(product.HadBuy);
        // The frame shows only for unbought products whose Desc3 text, assigned just above, is
        // non-empty.
        frameImg.gameObject.SetActive(!product.HadBuy && !string.IsNullOrEmpty(this.frameTxt.text));
    }

    private void OnBtnClick()
    {
        // The null-conditional call means clicks after Clear, or before SetData, do nothing.
        this.clickCallBack?.Invoke(this);
    }

    public void SelectedState()
    {
        titleTxt.color = titleSelect;
        smallTitleTxt.color = smallTitleSelect;
        lessonCountTxt.color = lessonCountSelect;
        Img_Select.SetActive(true);
    }

    public void UnSelectedState()
    {
        titleTxt.color = titleUnSelect;
        smallTitleTxt.color = smallTitleUnSelect;
        lessonCountTxt.color = lessonCountUnSelect;
        Img_Select.SetActive(false);
    }

    public void Clear()
    {
        this.titleTxt.text = "";
        this.smallTitleTxt.text = "";
        this.lessonCountTxt.text = "";
        this.frameTxt.text = "";
        this.clickCallBack = null;
        this.ProductInfo = null;
    }
}
