using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

public class ArchiveTests : GameTest
{
    /// <summary>
    /// Passed steps of topic A1 with their stars and one right listening answer each, recorded
    /// and saved as GameController does during and after a step.
    /// </summary>
    private static TopicArchiveSaveResult SaveSteps(int stars, params string[] stepIds)
    {
        ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic("A1") ?? ArchiveManager.Instance.CreateArchiveTopic("A1");
        foreach (string stepId in stepIds)
        {
            ArchiveTopicStep step = topic.CreateArchiveStepById(stepId);
            ArchiveAnswer answer = new ArchiveAnswer(step._localSavePath);
            answer.AnswerCorrect = true;
            answer.KnowledgePoint = "a_cat";
            answer.AnswerScore = 100;
            answer.KnowledgeType = new[] { EARCHIVE_KNOWLEDGE_TYPE.Listen };
            step.SetAnswer(answer);
            step.StepScore = stars;
            step.HistoryStarScore = stars;
            step.Passed = true;
            topic.SetArchiveStepById(step);
        }
        topic.Title = ProxyLesson.Instance.GetTopicById("A1").Title;
        TopicArchiveSaveResult result = null;
        ArchiveManager.Instance.SaveArchive(topic, saved => result = saved);
        Assert.True(RunUntil(() => result != null, 20), "the save did not end");
        return result;
    }

    private static int SyncedStars(string stepId)
    {
        ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic("A1");
        ArchiveTopicStep step = topic == null ? null : topic.GetArchiveStepById(stepId);
        return step == null ? -1 : step.StepScore;
    }

    [Fact]
    public void ASavedStepGoesUpAtOnceOrAtTheNextStartAndComesBackOnAnotherDevice()
    {
        string serverData = Path.Combine(Root, "server");
        StartServer(serverData);
        UsePlayerRoot(Path.Combine(Root, "phone"));
        StartToMainMenu();
        SignIn("wx-sync");
        TopicArchiveSaveResult result = SaveSteps(3, "A1-3");
        Assert.True(result.localResult);
        Assert.True(result.serverResult);
        Assert.Contains("A1", ArchiveManager.Instance.SavedTopicId);

        // While the server is down a step is saved here only and recorded as not sent.
        Server.Stop();
        result = SaveSteps(2, "A1-4");
        Assert.True(result.localResult);
        Assert.False(result.serverResult);
        Assert.Contains(Log, line => line.Contains("添加保存失败Topic记录:A1:,A1-4"));

        // The next start signs in from the saved login and its sync sends the record up.
        StartServer(serverData);
        UsePlayerRoot(Path.Combine(Root, "phone"));
        StartToMainMenu();
        Assert.True(ProxyPlayer.Instance.IsLogin);
        Assert.True(RunUntil(() => Log.Exists(line => line.Contains("同步数据结果:True")), 20), "no sync");
        Assert.Contains(Log, line => line.Contains("需要上传的数据为:A1: A1-4"));

        // The tablet has no record until the same parent signs in there.
        UsePlayerRoot(Path.Combine(Root, "tablet"));
        StartToMainMenu();
        Assert.Equal(-1, SyncedStars("A1-3"));
        SignIn("wx-sync");
        Assert.Equal(3, SyncedStars("A1-3"));
        Assert.Equal(2, SyncedStars("A1-4"));
        Assert.True(ArchiveManager.Instance.GetArchiveTopic("A1").IsPassed(new[] { "A1-3", "A1-4" }));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheParentCentersReportShowsTheRecordsAndSharesAScreenshot()
    {
        StartToMainMenu();
        SignIn("wx-report");
        SaveSteps(3, "A1-1", "A1-2", "A1-3", "A1-4", "A1-5", "A1-6", "A1-7");

        ReportPage page = OpenSettings(1).GetComponentInChildren<ReportPage>();
        Assert.Equal("小宝贝的学习报告", Field<Text>(page, "_nameLabel").text);
        // A passed topic's answered skills have a score; the others show no data.
        PerformanceSlider listen = Field<PerformanceSlider>(page, "_listenSlider");
        PerformanceSlider speak = Field<PerformanceSlider>(page, "_speakSlider");
        Assert.True(Field<Slider>(listen, "_slider").value > 0);
        Assert.Equal("false", ControllerUtil.GetController(listen.transform, "noData").GetSelectedState());
        Assert.Equal("true", ControllerUtil.GetController(speak.transform, "noData").GetSelectedState());

        // The share sheet hands the platform back (past the device's check for its client); the
        // report is drawn again with the server's picture, captured and shared as an image.
        Click(page, "_shareBtn");
        UIShare sheet = Opened<UIShare>(EUITYPE.Share);
        Field<Callback<ESharePlatform>>(sheet, "_callback")(ESharePlatform.WeChat);
        Assert.True(RunUntil(() => Log.Exists(line => line.StartsWith("Share WeChat Image")), 10), "nothing shared");
        string shared = Log.Find(line => line.StartsWith("Share WeChat Image"));
        string picture = shared.Substring(shared.IndexOf("imagePath=") + "imagePath=".Length);
        Assert.True(new FileInfo(picture).Length > 0);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ATopicsReportShowsItsSkillsAndNeedsARecord()
    {
        StartToMainMenu();
        SignIn("wx-topic-report");
        SaveSteps(3, "A1-3");

        // As the course list opens it: the head, a cell per skill answered, then the share block.
        UIIntent intent = new UIIntent(EUITYPE.LearnReport);
        intent.PutExtra("topicData", ProxyLesson.Instance.GetTopicById("A1"));
        UIManager.Instance.OpenUI(intent);
        UILearnReport report = Opened<UILearnReport>(EUITYPE.LearnReport);
        Transform content = Field<ScrollRect>(report, "_reportScrollRect").content;
        Assert.Equal(new[] { "_comReportHead", "_comReportCell(Clone)", "_shareReport" }, Names(content));
        GameObject stars = Field<GameObject>(content.GetComponentInChildren<UILearnReportHeadCell>(), "_stepStarContain");
        Assert.Equal("Listening", Field<Text>(stars.GetComponentInChildren<UIStepStarItem>(), "_title").text);

        // Its share button shares the report's page for this topic (the sheet hands the platform
        // back past the device's check for its client, then closes).
        Wait(0.1);
        Click(content.GetComponentInChildren<UILearnReportShare>(), "_shareBtn");
        UIShare sheet = Opened<UIShare>(EUITYPE.Share);
        Field<Callback<ESharePlatform>>(sheet, "_callback")(ESharePlatform.QQ);
        Click(sheet, "_closeBtn");
        Assert.Contains(Log, line => line.StartsWith("Share QQ WebPage title=小宝贝的学习报告") && line.Contains("/xyyApp/report?&topic_id="));
        // The share is answered done: the day's first share earns coins.
        Opened<UICoinGet>(EUITYPE.CoinGet, 10);
        UIManager.Instance.CloseUI(EUITYPE.CoinGet);

        // Back closes it; a topic without a record has no report and closes at once.
        Wait(0.1);
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearnReport));
        Assert.Empty(Errors);
        intent = new UIIntent(EUITYPE.LearnReport);
        intent.PutExtra("topicData", ProxyLesson.Instance.GetTopicById("A2"));
        UIManager.Instance.OpenUI(intent);
        Wait(0.1);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearnReport));
        Assert.Equal(new[] { "TopicId:A2无存档" }, Errors);
    }

    private static string[] Names(Transform parent)
    {
        string[] names = new string[parent.childCount];
        for (int i = 0; i < names.Length; i++) names[i] = parent.GetChild(i).name;
        return names;
    }
}
