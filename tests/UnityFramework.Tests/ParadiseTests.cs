using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>The learning paradise and what it leads to: picture books, the cartoon city, the games room, the word castle.</summary>
public class ParadiseTests : GameTest
{
    private static void Back()
    {
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
    }

    /// <summary>The task board's row of that task, once the board (opened from the main menu) shows it.</summary>
    private static TaskItem TaskRow(string desc)
    {
        if (!UIManager.Instance.IsOpen(EUITYPE.Task))
        {
            Click(UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu), "userInfoBarBtn");
        }
        UITask board = Opened<UITask>(EUITYPE.Task);
        ScrollRect list = Field<ScrollRect>(Field<UIWarpContent>(board, "_taskListView"), "scrollRect");
        TaskItem row = null;
        Assert.True(RunUntil(() => (row = list.content.GetComponentsInChildren<TaskItem>()
            .FirstOrDefault(item => Field<Text>(item, "_descLabel").text == desc)) != null, 10), "no task " + desc);
        // The rows hook their buttons in Start, on their first frame.
        Wait(0.1);
        return row;
    }

    /// <summary>The labels of the rows under that list of the screen.</summary>
    private static string[] Rows(UIBase screen, string list)
    {
        return Field<Transform>(screen, list).GetComponentsInChildren<Button>().Select(row => row.GetComponentInChildren<Text>().text).ToArray();
    }

    [Fact]
    public void TheStartShowsTheRecommendedAppsAsOftenADayAsTheServerSays()
    {
        string serverData = Path.Combine(Root, "server");
        StartServer(serverData);
        string catalog = Path.Combine(serverData, "catalog.json");
        File.WriteAllText(catalog, File.ReadAllText(catalog).Replace("\"daily_show_number\": \"0\"", "\"daily_show_number\": \"1\""));

        // The start waits on the main menu until the user closes the apps.
        string[] apps = null;
        StartToMainMenu(() =>
        {
            if (apps == null && UIManager.Instance.IsOpen(EUITYPE.MoreApp))
            {
                UIMoreApp moreApp = (UIMoreApp)UIManager.Instance.GetLoadedUI(EUITYPE.MoreApp);
                apps = moreApp.GetComponentsInChildren<UIMoreAppRecIcon>().Select(app => app.Name.text).ToArray();
                Click(moreApp, "CloseBtn");
            }
        });
        Assert.Equal(new[] { "识字乐园", "数学小镇" }, apps);
        Assert.IsType<UIMainMenu>(Current);

        // Once a day: the next start the same day goes on without them.
        UsePlayerRoot(Root);
        StartToMainMenu(() => Assert.False(UIManager.Instance.IsOpen(EUITYPE.MoreApp)));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheGamesRoomAndTheCartoonCityDoTheirDailyTasks()
    {
        StartToMainMenu();
        SignIn("wx-visits");

        // The task's go button enters the games room through the paradise, in the device's web view.
        Click(TaskRow("玩1次益智游戏"), "_goBtn");
        Assert.Same(Opened<UILearningParadise>(EUITYPE.LearningParadise), Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Task));
        Back();
        Assert.IsType<UIMainMenu>(Current);
        Assert.True(Field<Button>(TaskRow("玩1次益智游戏"), "_finishBtn").gameObject.activeSelf);

        // The cartoon city's go button opens the paradise's city over it.
        Click(TaskRow("看1次动画城"), "_goBtn");
        Assert.Same(Opened<UIAnimaCity>(EUITYPE.AnimaCity), Current);
        Assert.Equal("http://127.0.0.1:" + Port + "/xyyApp/park/cartoon", UIAnimaCity.URL);
        Back();
        Assert.IsType<UILearningParadise>(Current);
        Back();
        Assert.True(Field<Button>(TaskRow("看1次动画城"), "_finishBtn").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheLearningParadiseLeadsToThePictureBooksAndBackToTheMainMenu()
    {
        StartToMainMenu();
        Click(Current, "learningParadiseBtn");
        UILearningParadise paradise = Opened<UILearningParadise>(EUITYPE.LearningParadise);
        Assert.Same(paradise, Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.MainMenu));
        // The server's park switches show the cartoon city and the games room.
        Assert.True(Field<Button>(paradise, "_animaCityBtn").gameObject.activeSelf);
        Assert.True(Field<Button>(paradise, "_gameRoomBtn").gameObject.activeSelf);

        // The picture books load their themes first; the shelf's back key comes back here.
        Click(paradise, "_picBookBtn");
        Assert.True(RunUntil(() => Current is UIPictureBookChoose, 10));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearningParadise));
        Wait(0.5);
        Back();
        paradise = Opened<UILearningParadise>(EUITYPE.LearningParadise);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.PictureBookChoose));

        Back();
        Assert.Same(Opened<UIMainMenu>(EUITYPE.MainMenu), Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearningParadise));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheWordCastleListsATappedThemesWordsPlaysATappedWordAndFiveWordsDoTheDailyTask()
    {
        StartToMainMenu();
        SignIn("wx-words");
        Click(TaskRow("单词城堡学习5个单词"), "_goBtn");
        UIWordCastle castle = Opened<UIWordCastle>(EUITYPE.WordCastle, 10);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.Task));
        Assert.Equal(new[] { "水果", "动物" }, Rows(castle, "_themeContent"));

        Field<Transform>(castle, "_themeContent").GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => Rows(castle, "_wordContent").Length > 0, 10));
        Assert.Equal(new[] { "cat", "dog", "bird" }, Rows(castle, "_wordContent"));

        // The word's audio comes down into the word castle's folder and plays.
        WordCastleWord dog = ProxyWordCastle.Instance.WordDataList[1];
        Field<Transform>(castle, "_wordContent").GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => dog.CacheAudio != null, 10), "the word's audio did not load");
        Assert.True(File.Exists(ProxyWordCastle.NetAudioSavePath + "dog.wav"));
        Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(source => source.clip == dog.CacheAudio && source.isPlaying), 1));

        // Each word played is a word learned: four are not yet the daily task's five, five are.
        for (int i = 0; i < 3; i++)
        {
            Field<Transform>(castle, "_wordContent").GetChild(1).GetComponent<Button>().onClick.Invoke();
            Wait(0.5);
        }
        Back();
        Assert.IsType<UIMainMenu>(Opened<UIMainMenu>(EUITYPE.MainMenu));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.WordCastle));
        Assert.False(Field<Button>(TaskRow("单词城堡学习5个单词"), "_finishBtn").gameObject.activeSelf);
        Click(TaskRow("单词城堡学习5个单词"), "_goBtn");
        castle = Opened<UIWordCastle>(EUITYPE.WordCastle, 10);
        Field<Transform>(castle, "_themeContent").GetChild(1).GetComponent<Button>().onClick.Invoke();
        Assert.True(RunUntil(() => Rows(castle, "_wordContent").Length > 0, 10));
        Field<Transform>(castle, "_wordContent").GetChild(0).GetComponent<Button>().onClick.Invoke();
        Wait(0.5);
        Back();
        Assert.True(Field<Button>(TaskRow("单词城堡学习5个单词"), "_finishBtn").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ALockedPictureBookIsUnlockedByASharedPicture()
    {
        StartToMainMenu();
        SignIn("wx-unlock");
        Click(TaskRow("阅读1本绘本"), "_goBtn");
        UIPictureBookChoose choose = null;
        Assert.True(RunUntil(() => (choose = Current as UIPictureBookChoose) != null, 10));
        Wait(0.5);
        PictureBookListItem dog = Array.Find(Field<UIPictureBookContent>(choose, "scroller").GetComponentsInChildren<PictureBookListItem>(),
            item => item.GetInfo().Title == "The Dog");
        Assert.False(dog.GetInfo().Unlock);

        // The tip's close leaves the book locked; its share opens the share panel with the server's picture.
        dog.GetComponent<Button>().onClick.Invoke();
        Click(Opened<UITipPicBookUnlock>(EUITYPE.TipPicBookUnlock), "_closeBtn");
        Assert.Same(choose, Current);
        dog.GetComponent<Button>().onClick.Invoke();
        Click(Opened<UITipPicBookUnlock>(EUITYPE.TipPicBookUnlock), "_shareBtn");
        UIPicBookShare share = Opened<UIPicBookShare>(EUITYPE.PicBookShare, 10);
        Assert.NotNull(Field<RawImage>(share, "shareImg").texture);

        // The sharing service reports the share done.
        Click(share, "wechatBtn");
        Assert.True(RunUntil(() => !UIManager.Instance.IsOpen(EUITYPE.PicBookShare), 1));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TipPicBookUnlock));
        Assert.True(ProxyPictureBook.Instance.CurSelectBookInfo.Unlock);
        Assert.Equal(4, ProxyPictureBook.Instance.UnlockFreeChanceLimit());
        Assert.Empty(Errors);
    }
}
