using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

public class HomeTests : GameTest
{
    private static void TypePassword(Component panel, string password)
    {
        Field<InputField>(panel, "_inputField").text = password;
        Click(panel, "_nextBtn");
    }
    [Fact]
    public void TheParentCenterOpensTheSettingsBehindTheParentLock()
    {
        StartToMainMenu();
        UIMainMenu menu = (UIMainMenu)UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu);

        // A wrong shape shakes the lock for half a second, then closes it and gives the menu back.
        Click(menu, "parentCenterBtn");
        Opened<UIParentLock>(EUITYPE.ParentLock);
        Assert.False(GameRest.Instance.RunTimer);
        AnswerParentLock(false);
        Assert.IsType<UIParentLock>(Current);
        Wait(0.6);
        Assert.Same(menu, Current);
        Assert.True(GameRest.Instance.RunTimer);

        // The right shape opens the settings, which take the menu's place.
        Click(menu, "parentCenterBtn");
        AnswerParentLock(true);
        Assert.Same(Opened<UISetting>(EUITYPE.Setting), Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.ParentLock));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.MainMenu));

        // Closing the settings brings a new main menu.
        Click(Current, "_closeBtn");
        Assert.NotSame(menu, Opened<UIMainMenu>(EUITYPE.MainMenu));
        Assert.Null(UIManager.Instance.GetLoadedUI(EUITYPE.Setting));
        Assert.Contains("Umeng Event home_parent", Log);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheMainMenusButtonsOpenTheirScreens()
    {
        StartToMainMenu();
        Click(Current, "userInfoBarBtn");
        Click(Opened<UITask>(EUITYPE.Task), "_closeBtn");

        // The GM tools show the panel of the tab picked.
        Click(Opened<UIMainMenu>(EUITYPE.MainMenu), "GMBtn");
        UIGM gm = Opened<UIGM>(EUITYPE.GM);
        GameObject[] panels = Field<GameObject[]>(gm, "panels");
        Assert.Equal(new[] { true, false }, panels.Select(panel => panel.activeSelf));
        Field<Toggle[]>(gm, "toggles")[1].isOn = true;
        Assert.Equal(new[] { false, true }, panels.Select(panel => panel.activeSelf));
        Click(gm, "closeBtn");

        UISetting settings = OpenSettings(5);
        Click(settings, "_closeBtn");

        // The phonics course lists its own topics; its trial topics open its step chooser.
        Click(Opened<UIMainMenu>(EUITYPE.MainMenu), "phonicBtn");
        LessonTopicChoose topics = Opened<LessonTopicChoose>(EUITYPE.SpellLessonChoose);
        Assert.Equal(ProxyLesson.Instance.GetCoursesById("B").Topics, Field<TopicData[]>(topics, "_topicDatas"));
        topics.GetComponentsInChildren<SpellTopicItem>().First(item => item.listIndex == 0).intoBtn.onClick.Invoke();
        Opened<FreeLessonChoose>(EUITYPE.SpellExperienceChoose).GetComponentsInChildren<SpellTopicItem>().First().intoBtn.onClick.Invoke();
        LessonStepChoose steps = Opened<LessonStepChoose>(EUITYPE.SpellStepChoose);
        Assert.Equal(new[] { "C2-1-1", "C2-1-2" }, steps.GetComponentsInChildren<SpellStepItem2>().SelectMany(item => item.GetStepDatas()).Select(step => step.Id));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheBackKeyAsksTheMainMenuWhetherToQuit()
    {
        StartToMainMenu();

        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        UIAlert alert = Assert.IsType<UIAlert>(Current);
        Assert.Equal("确定退出趣味学堂吗？", Field<Text>(alert, "_titleLabel").text);

        // The alert ignores the back key; its cancel button closes it.
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        Assert.Same(alert, Current);
        ClickAlert("取消");
        Assert.IsType<UIMainMenu>(Current);
        Assert.False(PlayerLoop.QuitRequested);

        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        ClickAlert("确定");
        Assert.True(PlayerLoop.QuitRequested);
    }

    [Fact]
    public void TheRestTimeSetInTheSettingsBringsTheRestReminder()
    {
        StartToMainMenu();
        UISetting setting = OpenSettings(2);
        SettingPage page = setting.GetComponentInChildren<SettingPage>();
        // A row keeps one choice, the last made.
        foreach (string row in new[] { "_useTimeToggles", "_useRateToggles" })
        {
            Field<Toggle[]>(page, row)[1].isOn = true;
            Field<Toggle[]>(page, row)[0].isOn = true;
            Assert.Equal(new[] { true, false, false, false }, Field<Toggle[]>(page, row).Select(t => t.isOn));
        }
        Assert.Equal(10, ProxyPlayer.Instance.RestTime);
        Assert.Equal(1, ProxyPlayer.Instance.RestPlayTimes);
        Click(setting, "_closeBtn");

        // Ten minutes of play later the rest screen opens and the game nearly stops.
        Wait(590);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Rest));
        Wait(15);
        UIRest rest = Assert.IsType<UIRest>(Current);
        Assert.True(GameRest.Instance.IsResting);
        Wait(0.2);
        Assert.True(Time.timeScale < 0.001);
        Assert.Equal("04:59", Field<Text>(rest, "_txtTime").text);

        // A parent ends the rest early through the parent lock.
        Click(rest, "_unlockBtn");
        AnswerParentLock(true);
        Wait(0.1);
        Assert.IsType<UIMainMenu>(Current);
        Assert.False(GameRest.Instance.IsResting);
        Assert.Equal(1f, Time.timeScale);

        // Opened again, the page shows the choices stored.
        page = OpenSettings(2).GetComponentInChildren<SettingPage>();
        Assert.True(Field<Toggle[]>(page, "_useTimeToggles")[0].isOn);
        Assert.True(Field<Toggle[]>(page, "_useRateToggles")[0].isOn);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheSettingsPagesAskBeforeMutingExplainAndSendFeedback()
    {
        // The operator lists four articles on the discover page.
        StartServer(Path.Combine(Root, "server"));
        string file = Path.Combine(Root, "server", "catalog.json");
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(file));
        string[] articles = { "字母歌", "动物单词", "颜色儿歌", "数字游戏" };
        catalog["Pages"]["DiscoveryList"] = new JsonArray(articles.Select((title, i) => (JsonNode)new JsonObject
        {
            ["id"] = (i + 1).ToString(), ["title"] = title, ["url"] = "", ["pic"] = "http://127.0.0.1:" + Port + "/xyyApp/pic/" + i + ".png",
            ["desp"] = "", ["click"] = "0", ["stat"] = "0", ["icon"] = "",
        }).ToArray());
        File.WriteAllText(file, catalog.ToJsonString());
        StartToMainMenu();
        UISetting setting = OpenSettings(2);
        SettingPage page = setting.GetComponentInChildren<SettingPage>();
        Toggle sound = Field<Toggle>(page, "_soundSwitch");
        Assert.True(sound.isOn);

        // Turning the sound off asks first: cancel turns the switch back, confirm mutes.
        sound.isOn = false;
        ClickAlert("取消");
        Assert.True(sound.isOn);
        Assert.True(ProxyPlayer.Instance.MusicSwitch);
        sound.isOn = false;
        ClickAlert("确定");
        Assert.False(ProxyPlayer.Instance.MusicSwitch);

        // A help icon shows its tip over the page; a tap anywhere hides it.
        Click(page.GetComponentInChildren<HelpIcon>(), "_selfBtn");
        SettingTip tip = Field<SettingTip>(page, "_settingTip");
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("每天可以学习的时长", Assert.Single(tip.GetComponentsInChildren<Text>()).text);
        Click(setting, "_forbidSp");
        Assert.False(tip.gameObject.activeSelf);

        // The discover page lists the articles.
        Field<ToggleGroup>(setting, "_toggleGroup").transform.GetChild(3).GetComponent<Toggle>().isOn = true;
        Wait(0.1);
        Assert.Equal(articles, setting.GetComponentInChildren<DiscoverPage>().GetComponentsInChildren<AdvListItem>().Select(item => Field<Text>(item, "_advName").text));

        // About us names the app and its version.
        Field<ToggleGroup>(setting, "_toggleGroup").transform.GetChild(4).GetComponent<Toggle>().isOn = true;
        Wait(0.1);
        AboutUsPage about = setting.GetComponentInChildren<AboutUsPage>();
        Assert.Equal("趣味学堂（V" + Application.version + "）", Field<Text>(about, "_appNameLabel").text);

        // Feedback needs three characters; a sending one can be called off before it goes.
        Field<ToggleGroup>(setting, "_toggleGroup").transform.GetChild(5).GetComponent<Toggle>().isOn = true;
        Wait(0.1);
        SuggestPage suggest = setting.GetComponentInChildren<SuggestPage>();
        SubmittingTip submitting = Field<SubmittingTip>(setting, "_submittingTip");
        Field<InputField>(suggest, "_suggestInput").text = "好";
        Assert.Equal("1/100", Field<Text>(suggest, "_textNumLabel").text);
        Click(suggest, "_submitBtn");
        Assert.False(submitting.gameObject.activeSelf);
        Field<InputField>(suggest, "_suggestInput").text = "很喜欢这些动画";
        Click(suggest, "_submitBtn");
        Assert.True(submitting.gameObject.activeSelf);
        Click(submitting, "_submitCancelBtn");
        Wait(2);
        Assert.False(submitting.gameObject.activeSelf);
        Assert.DoesNotContain("start...", Log);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheTeenagerModeIsTurnedOnAndOffWithItsPassword()
    {
        StartToMainMenu();
        SettingPage page = OpenSettings(2).GetComponentInChildren<SettingPage>();

        // On: a password of four digits, then the same again.
        Click(page, "_antiaddictionBtn");
        UITeenagerLock teenagerLock = Opened<UITeenagerLock>(EUITYPE.TeenagerLock);
        UITeenagerLockLaunchTeenagerLockPanel launch = Field<UITeenagerLockLaunchTeenagerLockPanel>(teenagerLock, "_launchTeenagerPanel");
        Assert.True(launch.gameObject.activeSelf);
        Wait(0.1);
        Click(launch, "_launchBtn");
        TypePassword(launch, "1234");
        TypePassword(launch, "4321");
        Assert.False(ProxyPlayer.Instance.IsEnterTeenagerMode);
        TypePassword(launch, "1234");
        Assert.True(ProxyPlayer.Instance.IsEnterTeenagerMode);
        Assert.False(launch.gameObject.activeSelf);
        Assert.True(RunUntil(() => Field<Text>(page, "_antiaddictionTxt").text == "点击关闭", 5));

        // Nothing more is asked unasked, but from 22:00 to 6:00 the night lock, which the mode
        // starts, asks for the password.
        Wait(0.5);
        bool night = DateTime.Now.Hour >= 22 || DateTime.Now.Hour < 6;
        Assert.Equal(night, UIManager.Instance.IsOpen(EUITYPE.TeenagerLock));
        if (night)
        {
            UITeenagerLockTimeLockPanel nightLock = Field<UITeenagerLockTimeLockPanel>(Current, "_timeLockPanel");
            Assert.True(nightLock.gameObject.activeSelf);
            Wait(0.1);
            TypePassword(nightLock, "1234");
            Assert.False(UIManager.Instance.IsOpen(EUITYPE.TeenagerLock));
        }

        // Off: backing out of changing the password reports back and keeps the mode; then a
        // wrong password keeps it, the right one ends it, reported once.
        Click(page, "_antiaddictionBtn");
        UITeenagerLockCloseTeenagerLockPanel close = Field<UITeenagerLockCloseTeenagerLockPanel>(Opened<UITeenagerLock>(EUITYPE.TeenagerLock), "_CloseTeenagerPanel");
        Assert.True(close.gameObject.activeSelf);
        Wait(0.1);
        Click(close, "_modifyPwdBtn");
        Click(close, "_backBtn");
        Click(close, "_backBtn");
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TeenagerLock));
        Assert.True(RunUntil(() => Log.Exists(line => line.Contains("是否成功:False 状态:True")), 5));
        Click(page, "_antiaddictionBtn");
        close = Field<UITeenagerLockCloseTeenagerLockPanel>(Opened<UITeenagerLock>(EUITYPE.TeenagerLock), "_CloseTeenagerPanel");
        Wait(0.1);
        Click(close, "_findPwdBtn");
        Assert.True(Field<UITeenagerLockFindPwdPanel>(close, "_findPwdPanel").gameObject.activeSelf);
        Click(close, "_closeBtn");
        TypePassword(close, "0000");
        Assert.True(ProxyPlayer.Instance.IsEnterTeenagerMode);
        TypePassword(close, "1234");
        Assert.False(ProxyPlayer.Instance.IsEnterTeenagerMode);
        Assert.True(RunUntil(() => Field<Text>(page, "_antiaddictionTxt").text == "点击开启", 5));
        Wait(0.5);
        Assert.Single(Log.FindAll(line => line.Contains("状态:False")));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TeenagerLock));

        // Backing out of the launch panel leaves the mode off.
        Click(page, "_antiaddictionBtn");
        launch = Field<UITeenagerLockLaunchTeenagerLockPanel>(Opened<UITeenagerLock>(EUITYPE.TeenagerLock), "_launchTeenagerPanel");
        Wait(0.1);
        Click(launch, "_backBtn");
        Wait(0.5);
        Assert.IsType<UISetting>(Current);
        Assert.False(ProxyPlayer.Instance.IsEnterTeenagerMode);
        Assert.Empty(Errors);
    }

    [Fact]
    public void InTeenagerModeFortyMinutesADayEndInTheTimeLock()
    {
        StartToMainMenu();
        // 2390 of today's 2400 seconds were used in an earlier run.
        PlayerPrefs.SetFloat("AdPassedSec", 2390);
        PlayerPrefs.SetString("AdPassedSecDate", TimeUtility.GetTimeStamp(DateTime.Now));
        ProxyPlayer.Instance.SwitchTeenagerLock(true, "2468");
        // Before a guarded feature the shield asks for the password.
        bool passed = false;
        CoroutineManager.Instance.StartCoroutine(UITeenagerLock.CheckTeenagerLock((success, state) => passed = success));
        UITeenagerLockShieldFunctionPanel shield = Field<UITeenagerLockShieldFunctionPanel>(Opened<UITeenagerLock>(EUITYPE.TeenagerLock), "_shieldFucPanel");
        Wait(0.1);
        TypePassword(shield, "1111");
        Assert.True(shield.gameObject.activeSelf);
        TypePassword(shield, "2468");
        Assert.True(RunUntil(() => passed, 5));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TeenagerLock));

        // Play time counts on; at 40 minutes the time lock asks for the password (at night
        // the night lock comes first and asks the same), and the day's count starts again.
        Func<bool> unlocked = () => Log.Exists(line => line.Contains("打开防沉迷时间锁")) && !UIManager.Instance.IsOpen(EUITYPE.TeenagerLock);
        TeenagerLockTimeUtil.Instance.Init();
        for (int i = 0; i < 4 && !unlocked(); i++)
        {
            Wait(5);
            if (UIManager.Instance.IsOpen(EUITYPE.TeenagerLock))
            {
                UITeenagerLockTimeLockPanel timeLock = Field<UITeenagerLockTimeLockPanel>(Current, "_timeLockPanel");
                Assert.True(timeLock.gameObject.activeSelf);
                Wait(0.1);
                TypePassword(timeLock, "2468");
                Wait(0.3);
            }
        }
        Assert.True(unlocked());
        Assert.True(Field<float>(TeenagerLockTimeUtil.Instance, "_adPassedSec") < 60);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheCartoonCityOpensTheDevicesWebViewAndClosesWithIt()
    {
        StartToMainMenu();
        UIMainMenu menu = (UIMainMenu)UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu);
        Button city = Field<Button>(menu, "animaCityBtn");
        Assert.True(city.gameObject.activeSelf);

        city.onClick.Invoke();
        Assert.Same(Opened<UIAnimaCity>(EUITYPE.AnimaCity), Current);
        Assert.Equal("http://127.0.0.1:" + Port + "/xyyApp/cartoon", UIAnimaCity.URL);
        Assert.Contains("Umeng Event home_cartoon", Log);
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        Assert.Same(menu, Current);

        // The back key closes the device's web view, which reports it closed to the game.
        int coinRefreshes = 0;
        Callback refresh = () => coinRefreshes++;
        BroadcastManager.AddListener((ushort)EProtocol.RefreshCoin, refresh);
        city.onClick.Invoke();
        Opened<UIAnimaCity>(EUITYPE.AnimaCity);
        Assert.Equal(UIAnimaCity.URL, Activity.WebView);
        Assert.True(Activity.Back());
        Wait(0.1);
        BroadcastManager.RemoveListener((ushort)EProtocol.RefreshCoin, refresh);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.AnimaCity));
        Assert.Equal(1, coinRefreshes);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ThePictureBookListReadsTheThemesAndBooksFromTheServer()
    {
        StartToMainMenu();

        // As the task list opens it: the themes and the recommended books first, then the screen.
        bool? loaded = null;
        ProxyPictureBook.Instance.PreLoad(result => loaded = result);
        Assert.True(RunUntil(() => loaded != null, 10));
        Assert.True(loaded);
        UIManager.Instance.OpenUI(EUITYPE.PictureBookChoose);
        UIPictureBookChoose choose = Opened<UIPictureBookChoose>(EUITYPE.PictureBookChoose);
        List<Toggle> themes = Field<List<Toggle>>(choose, "_toggleList");
        Assert.Equal(new[] { "推荐", "动物", "生活" }, choose.GetComponentsInChildren<Toggle>().Select(toggle => toggle.name));
        Assert.True(themes[0].isOn);
        UIPictureBookContent shelves = Field<UIPictureBookContent>(choose, "scroller");
        Assert.Equal(new[] { "The Cat", "The Dog" }, Books(shelves));

        // Another theme's books are asked for when it is picked.
        themes[1].isOn = true;
        Assert.True(RunUntil(() => Field<string>(choose, "_curThemeTitle") == "动物", 10));
        Assert.False(themes[0].isOn);
        Assert.Equal(new[] { "The Cat", "The Dog" }, Books(shelves));

        // A free book opens in the device's web view; a locked one offers to unlock it.
        PictureBookListItem dog = Array.Find(shelves.GetComponentsInChildren<PictureBookListItem>(), item => item.GetInfo().Title == "The Dog");
        Assert.False(dog.GetInfo().Unlock);
        dog.GetComponent<Button>().onClick.Invoke();
        Opened<UIBase>(EUITYPE.TipPicBookUnlock);
        Assert.Same(dog.GetInfo(), ProxyPictureBook.Instance.CurSelectBookInfo);

        // The offer has no back handler of its own: the back key closes it and gives the list back.
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        Assert.Same(choose, Current);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheHomePagesNpcGreetsWhenTappedAndIdlesAfterItsGreeting()
    {
        StartToMainMenu();
        HP_WelteToController npc = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu).GetComponentInChildren<HP_WelteToController>();
        Assert.Equal("Idle", npc.currentState.ToString());

        npc.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Greetings", npc.currentState.ToString());
        Assert.Contains("Umeng Event home_npc", Log);
        Wait(0.5);
        Assert.Equal("Greetings", npc.currentState.ToString());
        Wait(1);
        Assert.Equal("Idle", npc.currentState.ToString());

        // A tap during the greeting ends it.
        npc.GetComponent<Button>().onClick.Invoke();
        npc.GetComponent<Button>().onClick.Invoke();
        Assert.Equal("Idle", npc.currentState.ToString());
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheHomePagesChickenWalksAgainAfterEachWait()
    {
        StartToMainMenu();
        // The main menu's hen: each walk, started as the idle clip ends, starts the next wait when it ends.
        Animator animator = UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu).GetComponentInChildren<HomePageChicken>().GetComponent<Animator>();
        int walks = 0;
        bool walking = false;
        RunUntil(() =>
        {
            if (animator.GetBool("Move") && !walking) walks++;
            walking = animator.GetBool("Move");
            return walks == 3;
        }, 60);
        Assert.Equal(3, walks);
        Assert.Empty(Errors);
    }

    private static string[] Books(UIPictureBookContent shelves)
    {
        List<string> titles = new List<string>();
        foreach (PictureBookListItem item in shelves.content.GetComponentsInChildren<PictureBookListItem>())
        {
            titles.Add(item.GetInfo().Title);
        }
        return titles.ToArray();
    }
}

