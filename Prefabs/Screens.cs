// Stands in for the Unity prefabs that the repository doesn't hold: the screens' content.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>The screens' prefabs and the items they list.</summary>
    private static void Screens()
    {
        // The alert: its button item with a label and the "btnIndex" controller.
        PlayerLoop.SetPrefabContent("AlertBtnItem", prefab =>
        {
            Children<Text>(prefab.AddComponent<Button>(), 1);
            AddController(prefab.transform, "btnIndex", "0", "1");
        });
        PlayerLoop.SetPrefabContent("UIAlert", prefab =>
            SetField(prefab.AddComponent<UIAlert>(), "PrefabBtnItem", Resources.Load<GameObject>("prefabs/AlertBtnItem")));
        // The parent lock: three choice images, each a button whose tap the editor wired to the
        // lock's OnClick with the image, and a sprite per shape.
        PlayerLoop.SetPrefabContent("UIParentLock", prefab =>
        {
            UIParentLock parentLock = prefab.AddComponent<UIParentLock>();
            parentLock.ImageList.AddRange(Children<Image>(parentLock, 3));
            foreach (Image image in parentLock.ImageList)
            {
                image.gameObject.AddComponent<Button>();
                Wire(image, parentLock, "OnClick", image.gameObject);
            }
            foreach (Shapedata shape in XmlManager.Instance.ShapeData.List)
            {
                SpriteRenderer sprite = Children<SpriteRenderer>(parentLock, 1)[0];
                sprite.name = shape.Path;
                sprite.sprite = Sprites(1)[0];
                sprite.sprite.name = shape.Path;
                parentLock.SpriteList.Add(sprite.gameObject);
            }
        });
        PlayerLoop.SetPrefabContent("UISetting", SettingPrefab);
        // The task board: its login controller, the task row with a picture per task type and the
        // claimable gift that shakes.
        PlayerLoop.SetPrefabContent("UITask", prefab =>
        {
            UITask task = prefab.AddComponent<UITask>();
            AddController(task, "isLogin");
            TaskItem row = Field<GameObject>(Field<UIWarpContent>(task, "_taskListView"), "goItemPrefab").AddComponent<TaskItem>();
            SetField(row, "_taskSprites", Sprites(8));
            Field<Image>(task, "_giftCanGet").gameObject.AddComponent<TaskGiftShake>();
        });
        // The tip window with its normal tip.
        PlayerLoop.SetPrefabContent("UITipWindow", prefab =>
        {
            GameObject tip = Object.Instantiate(Resources.Load<GameObject>("prefabs/TipNormalWindow"));
            tip.transform.SetParent(prefab.transform, false);
            prefab.AddComponent<UITipWindow>().tipArray = new TipWindowBase[] { tip.AddComponent<TipNormalWindow>() };
        });
        // The topic report: both head cells with their badges (grades A, B, C) and star item,
        // both step cells with their skill pictures (listen, speak, read, write), stars and score rule.
        PlayerLoop.SetPrefabContent("UILearnReport", prefab =>
        {
            UILearnReport report = prefab.AddComponent<UILearnReport>();
            foreach (string head in new[] { "_comReportHead", "_reViewReportHead" })
            {
                UILearnReportHeadCell headCell = Field<GameObject>(report, head).AddComponent<UILearnReportHeadCell>();
                SetField(headCell, "_goldSprites", Sprites(3));
                GameObject starItem = Field<GameObject>(headCell, "_stepStarItem");
                SetField(starItem.AddComponent<UIStepStarItem>(), "_headImgs", Sprites(4));
                SetField(starItem.AddComponent<UILearnReportStarLevel>(), "_stars", Children<Image>(starItem.transform, 3));
            }
            foreach (string cell in new[] { "_comReportCell", "_reViewReportCell" })
            {
                UILearnReportStepCell stepCell = Field<GameObject>(report, cell).AddComponent<UILearnReportStepCell>();
                SetField(stepCell, "_headImgs", Sprites(4));
                GameObject starLevel = Field<GameObject>(stepCell, "_starLevel");
                SetField(starLevel.AddComponent<UILearnReportStarLevel>(), "_stars", Children<Image>(starLevel.transform, 3));
                UILearnScoreRule rule = Field<GameObject>(stepCell, "_scoreRuleObj").AddComponent<UILearnScoreRule>();
                SetField(rule, "_stepImgs", Sprites(4));
                SetField(rule, "_mxsForms", Sprites(4));
            }
        });
        // The GM tools: the archive and the step tab, each toggle showing its own panel.
        PlayerLoop.SetPrefabContent("UIGM", prefab =>
        {
            UIGM gm = prefab.AddComponent<UIGM>();
            ToggleGroup group = prefab.transform.Find("tabs").gameObject.AddComponent<ToggleGroup>();
            string[] tabs = { "AccToggle", "StepToggle" };
            Toggle[] toggles = new Toggle[tabs.Length];
            GameObject[] panels = { prefab.transform.Find("ArchivePanel").gameObject, prefab.transform.Find("StepPanel").gameObject };
            panels[0].AddComponent<ArchivePanel>();
            panels[1].AddComponent<StepPanel>();
            for (int i = 0; i < tabs.Length; i++)
            {
                toggles[i] = Children<Toggle>(group, 1)[0];
                toggles[i].name = tabs[i];
                toggles[i].group = group;
                toggles[i].isOn = i == 0;
                Wire(toggles[i], panels[i], "SetActive", null);
            }
            SetField(gm, "toggles", toggles);
            SetField(gm, "panels", panels);
        });
        // The title upgrade's title pictures (levels 2 to 4) and the gift box's ball with its six
        // colours; the upgrade dialog's spoken prompt.
        PlayerLoop.SetPrefabContent("UITitleUpgrade", prefab => SetField(prefab.AddComponent<UITitleUpgrade>(), "_titleSprites", Sprites(3)));
        PlayerLoop.SetPrefabContent("UILessonBoxGet", prefab =>
        {
            BoxBollItem ball = Field<GameObject>(prefab.AddComponent<UILessonBoxGet>(), "PrefabBall").AddComponent<BoxBollItem>();
            SetField(ball, "_ballList", Children<Image>(Field<Transform>(ball, "_ballContainer"), 6).ToList());
        });
        PlayerLoop.SetPrefabContent("UIUpgradeDialog", prefab => prefab.AddComponent<UIUpgradeDialog>()._verifyAudio = Clips(1)[0]);
        // The lesson manager's two course tabs in their group.
        PlayerLoop.SetPrefabContent("UILessonManager", prefab =>
        {
            LMTabToggleGroup tabs = Field<LMTabToggleGroup>(prefab.AddComponent<UILessonManager>(), "_lmTab");
            ToggleGroup group = tabs.GetComponent<ToggleGroup>();
            LMTabToggle[] toggles = { tabs.transform.Find("main").gameObject.AddComponent<LMTabToggle>(), tabs.transform.Find("spell").gameObject.AddComponent<LMTabToggle>() };
            foreach (LMTabToggle toggle in toggles) toggle.GetComponent<Toggle>().group = group;
            toggles[0].GetComponent<Toggle>().isOn = true;
            SetField(tabs, "toggles", toggles.ToList());
        });
        ShopScreens();
        HomeScreens();
    }

    /// <summary>
    /// A listener the editor wired into a button's click or a toggle's change. The engine copies no
    /// listeners into a prefab's copies, so each copy hooks it as it wakes.
    /// </summary>
    private static void Wire(Component source, Object target, string method, Object argument)
    {
        WiredCall call = source.gameObject.AddComponent<WiredCall>();
        call.target = target;
        call.method = method;
        call.argument = argument;
    }

    /// <summary>
    /// A call the editor wired: a button's click calls the target's method with the argument, a
    /// toggle's change with its value.
    /// </summary>
    public class WiredCall : MonoBehaviour
    {
        public Object target;
        public string method;
        public Object argument;

        private void Awake()
        {
            MethodInfo call = target.GetType().GetMethod(method);
            if (TryGetComponent(out Button button)) button.onClick.AddListener(() => call.Invoke(target, new object[] { argument }));
            if (TryGetComponent(out Toggle toggle)) toggle.onValueChanged.AddListener(on => call.Invoke(target, new object[] { on }));
        }
    }

    /// <summary>
    /// The settings screen: a tab toggle and a page prefab per tab, its overlays hidden, the bind
    /// dialog's controllers. The account page's head; the report page's head, skill bars, course
    /// progress items and share picture (the report drawn again, with the screenshot script); the
    /// settings page's time and lesson toggles, a help icon and its tip's direction controller; the
    /// discover page's ad banner and ad row items.
    /// </summary>
    private static void SettingPrefab(GameObject prefab)
    {
        UISetting setting = prefab.AddComponent<UISetting>();
        Children<Toggle>(Field<ToggleGroup>(setting, "_toggleGroup"), 6);
        Field<SubmittingTip>(setting, "_submittingTip").gameObject.SetActive(false);
        Field<Button>(setting, "_forbidSp").gameObject.SetActive(false);
        UIBindMobile bind = Field<UIBindMobile>(setting, "_uiBindMobile");
        AddController(bind, "status");
        AddController(bind, "verifyStatus");

        MyAccountPage account = Prefab<MyAccountPage>("MyAccountPage");
        DressHead(Field<UserHead>(Field<MyAccountDisplayPage>(account, "_DisplayPage"), "_userHead"));

        ReportPage report = Prefab<ReportPage>("ReportPage");
        DressHead(Field<UserHead>(report, "_head"));
        PerformanceSliders(report);
        AddController(Field<LessonProgressItem>(report, "_mainLessonProgress"), "haveData", "true", "false");
        LessonProgressItem nature = Field<LessonProgressItem>(report, "_natureLessonProgress");
        AddController(nature, "haveData", "true", "false");
        SetField(nature, "_courseType", ECOURSES_TYPE.Spell);
        ReportShare share = Prefab<ReportShare>("ReportScreenShot");
        share.gameObject.AddComponent<ScreenShot>();
        PerformanceSliders(share);
        SetField(report, "PrefabScreenShot", share.gameObject);

        SettingPage settingPage = Prefab<SettingPage>("SettingPage");
        SetField(settingPage, "_useTimeToggles", Children<Toggle>(settingPage, 4));
        SetField(settingPage, "_useRateToggles", Children<Toggle>(settingPage, 4));
        AddController(Field<SettingTip>(settingPage, "_settingTip"), "direct", "bottom", "top");
        HelpIcon help = Children<HelpIcon>(settingPage, 1)[0];
        SetField(help, "_selfBtn", help.gameObject.AddComponent<Button>());
        SetField(help, "_tipContent", "每天可以学习的时长");

        DiscoverPage discover = Prefab<DiscoverPage>("DiscoverPage");
        Field<GameObject>(Field<UIWarpContent>(discover, "_titleList"), "goItemPrefab").AddComponent<MainAdvItem>();
        AdListLineItem adLine = Field<GameObject>(discover, "PrefabAdLineItem").AddComponent<AdListLineItem>();
        SetField(adLine, "_adItemList", new[] { "_AdvListItem1", "_AdvListItem2", "_AdvListItem3" }.Select(item => Field<GameObject>(adLine, item).AddComponent<AdvListItem>()).ToArray());

        SetField(setting, "PrefabPages", new[]
        {
            account.gameObject, report.gameObject, settingPage.gameObject, discover.gameObject,
            Prefab<AboutUsPage>("AboutUsPage").gameObject, Prefab<SuggestPage>("SuggestPage").gameObject,
        });
    }

    /// <summary>The report's skill bars: their type, result and no-data states.</summary>
    private static void PerformanceSliders(Component owner)
    {
        foreach (string field in new[] { "_listenSlider", "_speakSlider", "_readSlider", "_writeSlider" })
        {
            PerformanceSlider slider = Field<PerformanceSlider>(owner, field);
            AddController(slider, "type", "listening", "speaking", "reading", "writing");
            AddController(slider, "result", "S", "A", "B");
            AddController(slider, "noData", "true", "false");
        }
    }

    /// <summary>
    /// The coupon list's pictures and its coupon card (a toggle, its usable and used looks); the
    /// title bonus's level icons and reward head; the store's scroll list with its ad, line and item
    /// prefabs (each item's status controller and head); the exchange alert's type controller and
    /// head; my head wear's three tabs, its pages hidden until shown, each page's head and item
    /// prefab (the store item with its status controller).
    /// </summary>
    private static void ShopScreens()
    {
        PlayerLoop.SetPrefabContent("UICouponListPage", prefab =>
        {
            UICouponListPage coupons = prefab.AddComponent<UICouponListPage>();
            SetField(coupons, "_titleSprites", Sprites(3).ToList());
            SetField(coupons, "_BgSprites", Sprites(2).ToList());
            UICouponItem item = Field<GameObject>(coupons, "_couponItem").AddComponent<UICouponItem>();
            item.gameObject.AddComponent<Toggle>();
            SetField(item, "_leftBGSprites", Sprites(2));
            SetField(item, "_rightBGSprites", Sprites(2));
        });
        PlayerLoop.SetPrefabContent("UITitleBonus", prefab =>
        {
            UITitleBonus bonus = prefab.AddComponent<UITitleBonus>();
            SetField(bonus, "ActivateIcons", Sprites(6).ToList());
            SetField(bonus, "UnActivatedIcons", Sprites(6).ToList());
            DressHead(Field<UserHead>(Field<RewardShowing>(Field<TitleItem>(bonus, "ItemDataObj"), "Showing"), "AvatarItem"));
        });
        PlayerLoop.SetPrefabContent("UIMall", prefab =>
        {
            UIMall mall = prefab.AddComponent<UIMall>();
            ScrollRect scroll = Field<ScrollRect>(mall, "_contentScrollView");
            scroll.content = (RectTransform)Field<Transform>(mall, "_listContainer");
            SetField(mall, "_childrenFilter", scroll.gameObject.AddComponent<ScrollRectChildrenFilter>());
            Field<GameObject>(mall, "PrefabMallLineContainer").AddComponent<MallLineContainer>();
            Field<GameObject>(Field<UIWarpContent>(Field<MainAdPage>(mall, "_mainAdPage"), "_advList"), "goItemPrefab").AddComponent<HeadAdItem>();
            MallLineItem line = Field<GameObject>(mall, "PrefabMallLineItem").AddComponent<MallLineItem>();
            foreach (string cell in new[] { "_MallItem1", "_MallItem2", "_MallItem3", "_MallItem4" })
            {
                MallItem item = Field<MallItem>(line, cell);
                AddController(item, "status", "haveGot", "notEnough", "enough");
                DressHead(Field<UserHead>(item, "_mallItemImg"));
            }
        });
        PlayerLoop.SetPrefabContent("UIStoreAlert", prefab =>
        {
            UIStoreAlert alert = prefab.AddComponent<UIStoreAlert>();
            AddController(alert, "alertType", "confirm", "success", "coinNotEnough", "getSuccess");
            DressHead(Field<UserHead>(alert, "_itemImg"));
        });
        PlayerLoop.SetPrefabContent("UIMyHeadDress", prefab =>
        {
            UIMyHeadDress headDress = prefab.AddComponent<UIMyHeadDress>();
            Toggle[] tabs = Children<Toggle>(Field<ToggleGroup>(headDress, "_toggleGroup"), 3);
            foreach (Toggle tab in tabs) Children<Text>(tab, 1);
            SetField(headDress, "_toggles", tabs);
            foreach (string page in new[] { "_headView", "_dressStoreView", "_dressView" })
            {
                Field<Component>(headDress, page).gameObject.SetActive(false);
            }
            MHDDressView mine = Field<MHDDressView>(headDress, "_dressView");
            DressHead(Field<UserHead>(mine, "_userHead"));
            MHDDressItem item = Field<GameObject>(Field<UIWarpContent>(mine, "_dressListScroll"), "goItemPrefab").AddComponent<MHDDressItem>();
            DressHead(Field<UserHead>(item, "_dressIcon"));
            MHDHeadView heads = Field<MHDHeadView>(headDress, "_headView");
            DressHead(Field<UserHead>(heads, "_userHead"));
            MHDHeadItem head = Field<GameObject>(Field<UIWarpContent>(heads, "_headListScroll"), "goItemPrefab").AddComponent<MHDHeadItem>();
            DressHead(Field<UserHead>(head, "_headIcon"));
            MHDDressStoreView store = Field<MHDDressStoreView>(headDress, "_dressStoreView");
            DressHead(Field<UserHead>(store, "_userHead"));
            MHDDressStoreItem storeItem = Field<GameObject>(Field<UIWarpContent>(store, "_dressStoreListScroll"), "goItemPrefab").AddComponent<MHDDressStoreItem>();
            AddController(storeItem, "status", "haveGot", "notEnough", "enough");
            DressHead(Field<UserHead>(storeItem, "_dressIcon"));
        });
    }

    /// <summary>
    /// The main menu's course buttons' hints (hidden until a course is bought), the star effect
    /// (hidden; its second child the star's own clip), the home page's characters and its npc (a
    /// button, its animated body as first child and its greeting sound);
    /// the teenager lock's panels hidden until shown, the time lock's two tips; the picture book
    /// list's theme toggle template in its group, the shelf (its items under its first child) and
    /// the book item with its button.
    /// </summary>
    private static void HomeScreens()
    {
        PlayerLoop.SetPrefabContent("UIMainMenu", prefab =>
        {
            UIMainMenu menu = prefab.AddComponent<UIMainMenu>();
            foreach (string button in new[] { "phonicBtn", "topicCourseBtn" })
            {
                GameObject hint = Field<Button>(menu, button).transform.Find("clickHint").gameObject;
                hint.SetActive(false);
                SetField(menu, button == "phonicBtn" ? "clickHintInPhonicBtn" : "clickHintInTopicBtn", new[] { hint });
            }
            // The star effect plays its second child's own clip.
            AnimClip star = Field<AnimClip>(menu, "starAC");
            star.transform.Find("light");
            star.transform.Find("star").gameObject.AddComponent<AnimClip>();
            star.gameObject.SetActive(false);
            HomePageCharacters(Field<Transform>(menu, "allElements"));
            GameObject npcObject = new GameObject("npc");
            npcObject.transform.SetParent(prefab.transform, false);
            GameObject body = new GameObject("body");
            body.transform.SetParent(npcObject.transform, false);
            body.AddComponent<Animator>();
            body.AddComponent<AnimClip>();
            npcObject.AddComponent<Button>();
            HP_WelteToController controller = npcObject.AddComponent<HP_WelteToController>();
            SetField(controller, "_audioList", new[] { new AudioMember { clip = AudioClip.Create("hello", 16000, 1, 16000, false) } });
        });
        PlayerLoop.SetPrefabContent("UITeenagerLock", prefab =>
        {
            UITeenagerLock teenagerLock = prefab.AddComponent<UITeenagerLock>();
            UITeenagerLockTimeLockPanel timeLock = Field<UITeenagerLockTimeLockPanel>(teenagerLock, "_timeLockPanel");
            SetField(timeLock, "_tip", Children<Text>(timeLock, 2));
            foreach (string panel in new[] { "_launchTeenagerPanel", "_CloseTeenagerPanel", "_timeLockPanel", "_shieldFucPanel", "_findPwdPanel" })
            {
                Field<Component>(teenagerLock, panel).gameObject.SetActive(false);
            }
        });
        PlayerLoop.SetPrefabContent("UIPictureBookChoose", prefab =>
        {
            UIPictureBookChoose choose = prefab.AddComponent<UIPictureBookChoose>();
            Toggle toggle = Field<GameObject>(choose, "toggleTemplate").AddComponent<Toggle>();
            toggle.group = Field<ToggleGroup>(choose, "togglesGroup");
            Children<Text>(toggle, 1);
            PictureBookShelfItem shelf = Prefab<PictureBookShelfItem>("PictureBookShelf");
            new GameObject("items").transform.SetParent(shelf.transform, false);
            shelf.itemPrefab = Prefab<Button>("PictureBookItem").gameObject;
            shelf.itemPrefab.AddComponent<PictureBookListItem>();
            SetField(Field<UIPictureBookContent>(choose, "scroller"), "_shelfPrefab", shelf);
        });
    }

    /// <summary>
    /// The home page's characters beside the npc: the ostrich (an animator, idling and acting at
    /// random times), the hen on the island (an animator and a skeleton, each played by its own
    /// clip) and the chicken that walks from the island to the ABC letters and back.
    /// </summary>
    private static void HomePageCharacters(Transform elements)
    {
        GameObject ostrich = Child(elements, "ostrich");
        ostrich.AddComponent<Animator>();
        HomePageNpc npc = ostrich.AddComponent<HomePageNpc>();
        npc.defaultAnim = "Idle";
        npc.untimeAnim = "Move";
        npc.range = new HomePageNpc.TimeRange { min = 5, max = 10 };

        GameObject island = Child(elements, "island");
        GameObject hen = Child(island.transform, "hen");
        AnimClip body = hen.AddComponent<AnimClip>();
        body.singleAnimClip = true;
        body.animator = hen.AddComponent<Animator>();
        AnimClip skeleton = hen.AddComponent<AnimClip>();
        skeleton.singleAnimClip = true;
        skeleton.skeletonGraphic = hen.AddComponent<Spine.Unity.SkeletonGraphic>();
        HomePageChicken henTimer = hen.AddComponent<HomePageChicken>();
        henTimer.defaultAnim = "Idle";
        henTimer.untimeAnim = "Move";
        henTimer.range = new HomePageChicken.TimeRange { min = 5, max = 10 };

        GameObject chicken = Child(elements, "chicken");
        chicken.AddComponent<Spine.Unity.SkeletonGraphic>();
        chicken.AddComponent<SpineAnimation>();
        chicken.AddComponent<Animator>();
        chicken.AddComponent<AnimClip>();
        ChickenController walk = chicken.AddComponent<ChickenController>();
        walk.abc = Child(elements, "abc").transform;
        walk.chickenParent = island.transform;
        walk.range = new ChickenController.TimeRange { min = 8, max = 15 };
    }

    /// <summary>A plain child object of that name.</summary>
    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child;
    }
}
