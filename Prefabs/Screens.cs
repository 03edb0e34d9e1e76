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
        // The alert: its button item with a label and the "btnIndex" controller, whose states give
        // the first and the second button their own look.
        PlayerLoop.SetPrefabContent("AlertBtnItem", prefab =>
        {
            Children<Text>(prefab.AddComponent<Button>(), 1);
            Looks(AddController(prefab.transform, "btnIndex", "0", "1"), prefab.transform);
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
        // The task board: its login controller (signed out: the login button in place of the task
        // list), the nickname editor hidden until asked for, its two sex toggles in a group, the
        // task row template with a picture per task type and the claimable gift that shakes.
        PlayerLoop.SetPrefabContent("UITask", prefab =>
        {
            UITask task = prefab.AddComponent<UITask>();
            Controller isLogin = AddController(task, "isLogin", "false", "true");
            ShowIn(isLogin, Field<Button>(task, "_loginBtn"), "false");
            ShowIn(isLogin, Field<UIWarpContent>(task, "_taskListView"), "true");
            EditInfoView editInfo = Field<EditInfoView>(task, "_editInfoView");
            editInfo.gameObject.SetActive(false);
            ToggleGroup sex = editInfo.gameObject.AddComponent<ToggleGroup>();
            Field<Toggle>(editInfo, "_boy").group = sex;
            Field<Toggle>(editInfo, "_girl").group = sex;
            TaskItem row = RowTemplate(Field<UIWarpContent>(task, "_taskListView")).AddComponent<TaskItem>();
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
    /// The settings screen: a tab toggle in its group and a page prefab per tab, its overlays (the
    /// bind dialog and the WeChat guide among them) hidden, the bind dialog's controllers, whose
    /// states give its confirm and code buttons their looks. The account page's head; the report
    /// page's head, skill bars, course progress items (the bar only with data) and share picture
    /// (the report drawn again, with the screenshot script); the settings page's time and lesson
    /// toggles, a group a row, a help icon and its tip, hidden until asked for (the top or the
    /// bottom one as it points); the discover page's ad banner, its ad row and row container
    /// prefabs on the list its filter watches.
    /// </summary>
    private static void SettingPrefab(GameObject prefab)
    {
        UISetting setting = prefab.AddComponent<UISetting>();
        Choices(Field<ToggleGroup>(setting, "_toggleGroup"), 6);
        Field<SubmittingTip>(setting, "_submittingTip").gameObject.SetActive(false);
        Field<Button>(setting, "_forbidSp").gameObject.SetActive(false);
        UIBindMobile bind = Field<UIBindMobile>(setting, "_uiBindMobile");
        Looks(AddController(bind, "status", "complete", "notComplete"), Field<Button>(bind, "_confirmBtn"));
        Looks(AddController(bind, "verifyStatus", "cding", "phoneIncorrect", "ok"), Field<Button>(bind, "_getVerifyCodeBtn"));
        bind.gameObject.SetActive(false);
        Field<UIOpenWechatGuide>(setting, "_uiOpenWechatGuide").gameObject.SetActive(false);

        MyAccountPage account = Prefab<MyAccountPage>("MyAccountPage");
        DressHead(Field<UserHead>(Field<MyAccountDisplayPage>(account, "_DisplayPage"), "_userHead"));

        ReportPage report = Prefab<ReportPage>("ReportPage");
        DressHead(Field<UserHead>(report, "_head"));
        PerformanceSliders(report);
        foreach (string progress in new[] { "_mainLessonProgress", "_natureLessonProgress" })
        {
            LessonProgressItem item = Field<LessonProgressItem>(report, progress);
            ShowIn(AddController(item, "haveData", "true", "false"), Field<Animator>(item, "_progressAnimator"), "true");
        }
        LessonProgressItem nature = Field<LessonProgressItem>(report, "_natureLessonProgress");
        SetField(nature, "_courseType", ECOURSES_TYPE.Spell);
        ReportShare share = Prefab<ReportShare>("ReportScreenShot");
        share.gameObject.AddComponent<ScreenShot>();
        PerformanceSliders(share);
        SetField(report, "PrefabScreenShot", share.gameObject);

        SettingPage settingPage = Prefab<SettingPage>("SettingPage");
        SetField(settingPage, "_useTimeToggles", Choices(Child(settingPage.transform, "useTime").AddComponent<ToggleGroup>(), 4));
        SetField(settingPage, "_useRateToggles", Choices(Child(settingPage.transform, "useRate").AddComponent<ToggleGroup>(), 4));
        SettingTip tip = Field<SettingTip>(settingPage, "_settingTip");
        Controller direct = AddController(tip, "direct", "bottom", "top");
        ShowIn(direct, Field<Image>(tip, "_bgBottom"), "bottom");
        ShowIn(direct, Field<Text>(tip, "_bottomContentLabel"), "bottom");
        ShowIn(direct, Field<Image>(tip, "_bg"), "top");
        ShowIn(direct, Field<Text>(tip, "_topContentLabel"), "top");
        tip.gameObject.SetActive(false);
        HelpIcon help = Children<HelpIcon>(settingPage, 1)[0];
        SetField(help, "_selfBtn", help.gameObject.AddComponent<Button>());
        SetField(help, "_tipContent", "每天可以学习的时长");

        DiscoverPage discover = Prefab<DiscoverPage>("DiscoverPage");
        RowTemplate(Field<UIWarpContent>(discover, "_titleList")).AddComponent<MainAdvItem>();
        ScrollRect rows = Field<ScrollRect>(discover, "_contentScrollView");
        rows.content = (RectTransform)Field<Transform>(discover, "_listContainer");
        SetField(discover, "_childrenFilter", rows.gameObject.AddComponent<ScrollRectChildrenFilter>());
        SetField(discover, "PrefabAdLineContainer", Prefab<AdListLineContainer>("AdListLineContainer").gameObject);
        AdListLineItem adLine = Prefab<AdListLineItem>("AdListLineItem");
        SetField(discover, "PrefabAdLineItem", adLine.gameObject);
        SetField(adLine, "_adItemList", new[] { "_AdvListItem1", "_AdvListItem2", "_AdvListItem3" }.Select(item => Field<GameObject>(adLine, item).AddComponent<AdvListItem>()).ToArray());

        SetField(setting, "PrefabPages", new[]
        {
            account.gameObject, report.gameObject, settingPage.gameObject, discover.gameObject,
            Prefab<AboutUsPage>("AboutUsPage").gameObject, Prefab<SuggestPage>("SuggestPage").gameObject,
        });
    }

    /// <summary>The report's skill bars: the type's name, the result's look, the bar or (no data) its label.</summary>
    private static void PerformanceSliders(Component owner)
    {
        foreach (string field in new[] { "_listenSlider", "_speakSlider", "_readSlider", "_writeSlider" })
        {
            PerformanceSlider slider = Field<PerformanceSlider>(owner, field);
            Text label = Field<Text>(slider, "_lessonTypeLabel");
            Relate(AddController(slider, "type", "listening", "speaking", "reading", "writing"), label, ControllerProperty.TextValue,
                state => label.text = new[] { "听力", "口语", "阅读", "书写" }[state]);
            Looks(AddController(slider, "result", "S", "A", "B"), Field<Image>(slider, "_Fill"));
            Controller noData = AddController(slider, "noData", "true", "false");
            ShowIn(noData, Field<Text>(slider, "_noDataLabel"), "true");
            ShowIn(noData, Field<Slider>(slider, "_slider"), "false");
        }
    }

    /// <summary>
    /// The coupon list's pictures and its coupon card (a toggle, its usable and used looks); the
    /// title bonus's level icons and reward head; the store's scroll list with its ad row template,
    /// line and line container prefabs (each item's head and status controller: owned, or its
    /// price); the exchange alert's type controller (each type's own text and buttons) and head; my
    /// head wear's three tabs in their group, its pages hidden until shown, each page's head and
    /// row template (the store row with its status controller).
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
            SetField(mall, "PrefabMallLineContainer", Prefab<MallLineContainer>("MallLineContainer").gameObject);
            RowTemplate(Field<UIWarpContent>(Field<MainAdPage>(mall, "_mainAdPage"), "_advList")).AddComponent<HeadAdItem>();
            MallLineItem line = Prefab<MallLineItem>("MallLineItem");
            SetField(mall, "PrefabMallLineItem", line.gameObject);
            foreach (string cell in new[] { "_MallItem1", "_MallItem2", "_MallItem3", "_MallItem4" })
            {
                MallItem item = Field<MallItem>(line, cell);
                Price(AddController(item, "status", "haveGot", "notEnough", "enough"), item);
                DressHead(Field<UserHead>(item, "_mallItemImg"));
            }
        });
        PlayerLoop.SetPrefabContent("UIStoreAlert", prefab =>
        {
            UIStoreAlert alert = prefab.AddComponent<UIStoreAlert>();
            Controller type = AddController(alert, "alertType", "confirm", "success", "coinNotEnough", "getSuccess");
            ShowIn(type, Field<Text>(alert, "_itemNameLabel"), "confirm");
            ShowIn(type, Field<Button>(alert, "_confirmBtn"), "confirm");
            ShowIn(type, Field<Text>(alert, "_successLabel"), "success");
            ShowIn(type, Field<Button>(alert, "_successBtn"), "success", "getSuccess");
            Text coinNotEnough = Children<Text>(alert, 1)[0];
            coinNotEnough.text = "金币不足，快去学习赚金币吧";
            ShowIn(type, coinNotEnough, "coinNotEnough");
            ShowIn(type, Field<Button>(alert, "_studyBtn"), "coinNotEnough");
            DressHead(Field<UserHead>(alert, "_itemImg"));
        });
        PlayerLoop.SetPrefabContent("UIMyHeadDress", prefab =>
        {
            UIMyHeadDress headDress = prefab.AddComponent<UIMyHeadDress>();
            Toggle[] tabs = Choices(Field<ToggleGroup>(headDress, "_toggleGroup"), 3);
            foreach (Toggle tab in tabs) Children<Text>(tab, 1);
            SetField(headDress, "_toggles", tabs);
            foreach (string page in new[] { "_headView", "_dressStoreView", "_dressView" })
            {
                Field<Component>(headDress, page).gameObject.SetActive(false);
            }
            MHDDressView mine = Field<MHDDressView>(headDress, "_dressView");
            DressHead(Field<UserHead>(mine, "_userHead"));
            MHDDressItem item = RowTemplate(Field<UIWarpContent>(mine, "_dressListScroll")).AddComponent<MHDDressItem>();
            DressHead(Field<UserHead>(item, "_dressIcon"));
            MHDHeadView heads = Field<MHDHeadView>(headDress, "_headView");
            DressHead(Field<UserHead>(heads, "_userHead"));
            MHDHeadItem head = RowTemplate(Field<UIWarpContent>(heads, "_headListScroll")).AddComponent<MHDHeadItem>();
            DressHead(Field<UserHead>(head, "_headIcon"));
            MHDDressStoreView store = Field<MHDDressStoreView>(headDress, "_dressStoreView");
            DressHead(Field<UserHead>(store, "_userHead"));
            MHDDressStoreItem storeItem = RowTemplate(Field<UIWarpContent>(store, "_dressStoreListScroll")).AddComponent<MHDDressStoreItem>();
            Price(AddController(storeItem, "status", "haveGot", "notEnough", "enough"), storeItem);
            DressHead(Field<UserHead>(storeItem, "_dressIcon"));
        });
    }

    /// <summary>
    /// The main menu's course buttons' hints (hidden until a course is bought), the star effect
    /// (hidden; its second child the star's own clip), the home page's characters and its npc (a
    /// button, its animated body as first child and its greeting sound);
    /// the teenager lock's panels hidden until shown, the time lock's two tips; the picture book
    /// list's theme toggle template in its group (the first theme's tab, the others its copies),
    /// the shelf (its items under its first child) and the book item with its button.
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
            toggle.transform.SetParent(toggle.group.transform, false);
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

    /// <summary>A list's row template, hidden: the list shows only the rows it makes from it.</summary>
    private static GameObject RowTemplate(UIWarpContent list)
    {
        GameObject row = Field<GameObject>(list, "goItemPrefab");
        row.SetActive(false);
        return row;
    }

    /// <summary>Toggles that choose one value: children of their group, each in it.</summary>
    private static Toggle[] Choices(ToggleGroup group, int count)
    {
        Toggle[] toggles = Children<Toggle>(group, count);
        foreach (Toggle toggle in toggles) toggle.group = group;
        return toggles;
    }

    /// <summary>A picture the controller gives a look of each state's own.</summary>
    private static void Looks(Controller controller, Component part)
    {
        Image image = part.GetComponent<Image>();
        Sprite[] looks = Sprites(controller.stateValues.Count);
        Relate(controller, image, ControllerProperty.Image, state => image.sprite = looks[state]);
    }

    /// <summary>A store item's status: owned shows its mark, the other states its price.</summary>
    private static void Price(Controller status, Component item)
    {
        ShowIn(status, Field<Image>(item, "_haveCostIcon"), "haveGot");
        foreach (string part in new[] { "_costBg", "_costIcon", "_costLabel" })
        {
            ShowIn(status, Field<Component>(item, part), "notEnough", "enough");
        }
    }
}
