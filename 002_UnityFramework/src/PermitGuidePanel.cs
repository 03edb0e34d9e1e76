/*
 * Shows a per-phone-brand picture guide: a brand list panel with five buttons, a row of guide
 * images, and a row of step dots kept in sync with a paging scroll module. At Start each brand
 * button is paired with its sprite array and click handler, then the ROM type reported by the
 * device picks the initial brand. Choosing a brand highlights its button, closes the list panel
 * and rebuilds both the image row and the dot row from that brand's sprites. The scroll module
 * reports page changes back through SetPointCurrent, which moves the dot highlight.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public class PermitGuidePanel : MonoBehaviour {
    [SerializeField] Button open_btn;
    [SerializeField] Text tipMobil_txt;
    [SerializeField] private GameObject mobile_panel;
    [SerializeField] private GameObject mobile_parent;
    [SerializeField] private GameObject guide_parent;
    [SerializeField] Transform stepPoint_parent;

    /// <summary>
    /// Sprite sets per brand; each array's length decides how many guide pages and step dots are
    /// built.
    /// </summary>
    public Sprite[] xiaomi_icons;
    public Sprite[] huawei_icons;
    public Sprite[] vivo_icons;
    public Sprite[] oppo_icons;
    public Sprite[] other_icons;
    public Button xiaomi_btn;
    public Button vivo_btn;
    public Button oppo_btn;
    public Button huawei_btn;
    public Button other_btn;
    /// <summary>
    /// Button currently highlighted in the brand list; null until the first selection made from
    /// Start.
    /// </summary>
    Button currentBtn;

    /// <summary>
    /// Filled once in Start; changeMobile looks a button up here, so a button missing from this map
    /// would throw KeyNotFoundException.
    /// </summary>
    Dictionary<Button, Sprite[]> btndic = new Dictionary<Button, Sprite[]>();
    /// <summary>
    /// Spawned guide images and step dots for the current brand; both are destroyed and rebuilt on
    /// every brand change.
    /// </summary>
    List<Image> guideImgArray = new List<Image>();
    List<Image> guidePointArray = new List<Image>();

    [SerializeField] private GameObject guidePrefab;
    public ScrollPermitModule scrollModule;
    [SerializeField] private GameObject pointPrefab;
    /// <summary>
    /// Index into guidePointArray of the highlighted dot; reset to 0 on each rebuild so it never
    /// points past the new list.
    /// </summary>
    int currentPointIndex;

    // Use this for initialization
    void Start () {
        // Each button may appear only once: Dictionary.Add throws on a duplicate key, so two
        // fields referencing the same Button would fail here.
        btndic.Add(xiaomi_btn, xiaomi_icons);
        btndic.Add(vivo_btn, vivo_icons);
        btndic.Add(huawei_btn, huawei_icons);
        btndic.Add(other_btn, other_icons);
        btndic.Add(oppo_btn, oppo_icons);

        open_btn.onClick.AddListener(OnOpenBtnClick);
        xiaomi_btn.onClick.AddListener(() => { OnMobliClick(xiaomi_btn); });
        vivo_btn.onClick.AddListener(() => { OnMobliClick(vivo_btn); });
        huawei_btn.onClick.AddListener(() => { OnMobliClick(huawei_btn); });
        other_btn.onClick.AddListener(() => { OnMobliClick(other_btn); });
        oppo_btn.onClick.AddListener(() => { OnMobliClick(oppo_btn); });

        // Runs last so that btndic and all listeners are ready before OnMobliClick is triggered
        // for the default brand.
        SetDefultMoblie(DeviceEventHandle.Instance.CallFunction<string>("GetRomType"));//get current moblie type
    }

    /// <summary>
    /// Order matters: old images are destroyed before new ones are created, dots are rebuilt to the
    /// same count as sprites, and currentPointIndex is reset before SetPointCurrent(0) so the old
    /// index cannot address the new list.
    /// </summary>
    void changeMobile(Button _btn)
    {
        if (guideImgArray.Count > 0)
        {
            for (int i = 0; i < guideImgArray.Count; i++)
            {
                Destroy(guideImgArray[i].gameObject);
            }
            guideImgArray.Clear();
        }

        Sprite[] sprites = btndic[_btn];
        for (int i = 0; i < sprites.Length; i++)
        {
            var sm = Instantiate(guidePrefab, guide_parent.transform);
            sm.SetActive(true);
            sm.GetComponent<Image>().sprite = sprites[i];
            guideImgArray.Add(sm.GetComponent<Image>());
        }

        if (guidePointArray.Count > 0)
        {
            for (int i = 0; i < guidePointArray.Count; i++)
            {
                Destroy(guidePointArray[i].gameObject);
            }
            guidePointArray.Clear();
        }

        // One dot per sprite, e.g. 4 sprites give 4 dots; with 1 sprite the lone dot is hidden
        // below.
        for (int i = 0; i < sprites.Length; i++)
        {
            var sm = Instantiate(pointPrefab, stepPoint_parent.transform);
            sm.SetActive(true);
            guidePointArray.Add(sm.GetComponent<Image>());
        }
        if (guidePointArray.Count == 1)//只有一个阅读步骤时，隐藏进度条
        {
            guidePointArray[0].gameObject.SetActive(false);
        }

        // Hands the page count and SetPointCurrent to the scroll module so its paging drives the
        // dot highlight.
        scrollModule.SetPageARR(sprites.Length, SetPointCurrent);
        currentPointIndex = 0;
        SetPointCurrent(0);
    }

    void OnOpenBtnClick()
    {
        mobile_panel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Greys the previous button, colours the new one amber, copies its Text into tipMobil_txt and
    /// rebuilds the guide; expects a Text component on the button object.
    /// </summary>
    void OnMobliClick(Button btn)
    {
        if (currentBtn != null)
        {
            currentBtn.GetComponent<Text>().color = new Color(0.45f, 0.45f, 0.45f, 1f);
        }

        currentBtn = btn;
        currentBtn.GetComponent<Text>().color = new Color(0.99f, 0.7f, 0f, 1f);
        mobile_panel.gameObject.SetActive(false);
        tipMobil_txt.text = btn.GetComponent<Text>().text;
        changeMobile(btn);
    }

    /// <summary>
    /// Pages at or past the dot count are ignored; otherwise the old dot turns light grey and the
    /// new one amber.
    /// </summary>
    void SetPointCurrent(int i)
    {
        if (i < guidePointArray.Count)
        {
            guidePointArray[currentPointIndex].GetComponent<Image>().color = new Color(0.87f, 0.87f, 0.87f, 1f);
            currentPointIndex = i;
            guidePointArray[currentPointIndex].GetComponent<Image>().color = new Color(1f, 0.7f, 0f, 1f);
        }
    }

    /// <summary>
    /// Maps the ROM string to a brand button; any unmatched or null string falls back to other_btn.
    /// </summary>
    void SetDefultMoblie(string _str)//set defult mobile type
    {
        Debug.Log("权限引导图默认手机型号:" + _str);
        Button _targetButton = null;
        switch (_str)
        {
            case "MIUI":
                _targetButton = xiaomi_btn;
                break;
            case "EMUI":
                _targetButton = huawei_btn;
                break;
            case "ColorOS":
                _targetButton = oppo_btn;
                break;
            case "FuntouchOS":
                _targetButton = vivo_btn;
                break;
            default:
                _targetButton = other_btn;
                break;
        }
        OnMobliClick(_targetButton);
    }
}
