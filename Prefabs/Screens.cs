// Stands in for the Unity prefabs that the repository doesn't hold: the screens' content.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>The screens' prefabs and the items they list.</summary>
    private static void Screens()
    {
        // The alert: its button item with a label and the "btnIndex" controller.
        PlayerLoop.SetPrefabContent("UIAlert", prefab =>
        {
            UIAlert alert = prefab.AddComponent<UIAlert>();
            Button item = Prefab<Button>("AlertBtnItem");
            Children<Text>(item, 1);
            AddController(item, "btnIndex", "0", "1");
            SetField(alert, "PrefabBtnItem", item.gameObject);
        });
        // The parent lock: three choice images and a sprite per shape.
        PlayerLoop.SetPrefabContent("UIParentLock", prefab =>
        {
            UIParentLock parentLock = prefab.AddComponent<UIParentLock>();
            parentLock.ImageList.AddRange(Children<Image>(parentLock, 3));
            foreach (Shapedata shape in XmlManager.Instance.ShapeData.List)
            {
                SpriteRenderer sprite = Children<SpriteRenderer>(parentLock, 1)[0];
                sprite.name = shape.Path;
                parentLock.SpriteList.Add(sprite.gameObject);
            }
        });
        PlayerLoop.SetPrefabContent("UISetting", SettingPrefab);
        // The task board: its login controller and the task row with a picture per task type.
        PlayerLoop.SetPrefabContent("UITask", prefab =>
        {
            UITask task = prefab.AddComponent<UITask>();
            AddController(task, "isLogin");
            TaskItem row = Field<GameObject>(Field<UIWarpContent>(task, "_taskListView"), "goItemPrefab").AddComponent<TaskItem>();
            SetField(row, "_taskSprites", Sprites(8));
        });
        // The topic course's list: a topic item for each kind of topic.
        PlayerLoop.SetPrefabContent("MainTopicItem", prefab => prefab.AddComponent<MainTopicItem>());
        PlayerLoop.SetPrefabContent("UITopicLessonChoose", prefab =>
        {
            LessonTopicChoose choose = prefab.AddComponent<LessonTopicChoose>();
            GameObject topicItem = Resources.Load<GameObject>("prefabs/MainTopicItem");
            choose.courseType = ECOURSES_TYPE.Main;
            choose.experienceClassPfb = choose.reviewClassPfb = choose.developingPlatePfb = topicItem;
            choose.normalClassPfb = new[] { topicItem, topicItem, topicItem, topicItem, topicItem };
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
        ShopScreens();
        HomeScreens();
    }

    /// <summary>
    /// The settings screen: a tab toggle and a page prefab per tab, its overlays hidden, the bind
    /// dialog's controllers. The account page's head; the report page's head, skill bars, course
    /// progress items and share picture (the report drawn again, with the screenshot script); the
    /// settings page's time and lesson toggles, a help icon and its tip's direction controller.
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

        SetField(setting, "PrefabPages", new[]
        {
            account.gameObject, report.gameObject, settingPage.gameObject, Prefab<DiscoverPage>("DiscoverPage").gameObject,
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
    /// The coupon list's pictures and its card's; the title bonus's level icons and reward head; the store's
    /// scroll list with its line and item prefabs (each item's status controller and head); the
    /// exchange alert's type controller and head; my head wear's three tabs, its pages hidden
    /// until shown, the owned page's head and item prefab.
    /// </summary>
    private static void ShopScreens()
    {
        PlayerLoop.SetPrefabContent("UICouponListPage", prefab =>
        {
            UICouponListPage coupons = prefab.AddComponent<UICouponListPage>();
            SetField(coupons, "_titleSprites", Sprites(3).ToList());
            SetField(coupons, "_BgSprites", Sprites(2).ToList());
            UICouponItem card = Field<GameObject>(coupons, "_couponItem").AddComponent<UICouponItem>();
            SetField(card, "_leftBGSprites", Sprites(2));
            SetField(card, "_rightBGSprites", Sprites(2));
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
        });
    }

    /// <summary>
    /// The main menu's npc (a button, its animated body as first child and its greeting sound);
    /// the teenager lock's panels hidden until shown, the time lock's two tips; the picture book
    /// list's theme toggle template in its group, the shelf (its items under its first child) and
    /// the book item with its button.
    /// </summary>
    private static void HomeScreens()
    {
        PlayerLoop.SetPrefabContent("UIMainMenu", prefab =>
        {
            prefab.AddComponent<UIMainMenu>();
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
}
