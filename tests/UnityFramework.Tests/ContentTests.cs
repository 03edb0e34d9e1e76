/*
 * Checks the course content the game parses at start and the progress rules built on it. The first
 * test runs the parse to full progress, then walks every course, topic and step to check their
 * indexes, their back-links and their lookups by id. The second saves an archive for the first
 * three steps of A1 and reads the counts, scores and current and next steps derived from it. The
 * third points streaming assets at a copy holding a bad lesson file and expects exactly one error
 * while the parse still finishes.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The course content read at start from StreamingAssets/data, and its progress rules.
/// </summary>
public class ContentTests : GameTest
{
    [Fact]
    public void TheShippedDataGivesCoursesTopicsAndStepsLinkedBothWays()
    {
        float progress = 0;
        // RunCoroutine already fails if the coroutine never ends, so the progress of 1 adds that
        // the parse reported itself complete.
        RunCoroutine(XmlManager.Instance.WaitParseXml(p => progress = p));
        Assert.Equal(1f, progress);

        // The lookup order fixes the indexes used below: 0 is A, 1 is B, 2 is C1 and 3 is C2.
        CoursesData[] courses = new[] { "A", "B", "C1", "C2" }.Select(ProxyLesson.Instance.GetCoursesById).ToArray();
        Assert.Equal(new[] { ECOURSES_TYPE.Main, ECOURSES_TYPE.Spell, ECOURSES_TYPE.Main, ECOURSES_TYPE.Spell }, courses.Select(c => c.CoursesType));
        Assert.Equal(new[] { "A1", "A2", "A3", "A4" }, courses[0].Topics.Select(t => t.Id));
        foreach (CoursesData course in courses)
        {
            for (int i = 0; i < course.Topics.Length; i++)
            {
                TopicData topic = course.Topics[i];
                // A topic's Index must match its position in Topics, so A1 is 0 and A4 is 3.
                Assert.Equal(i, topic.Index);
                Assert.Same(course, topic.GetBelongCoursesData());
                // Both the ids and their order must agree between IncludeStepIds and StepDatas.
                Assert.Equal(topic.IncludeStepIds, topic.StepDatas.Select(s => s.Id));
                foreach (TopicStepData step in topic.StepDatas)
                {
                    Assert.Same(topic, step.BelongTopic);
                    Assert.Same(course, step.BelongCourse);
                    // Assert.Same requires the lookup by id to return the very object the topic
                    // holds, not an equal copy.
                    Assert.Same(step, ProxyLesson.Instance.GetStepById(step.Id));
                }
            }
        }
        // Every kind of step is shipped, the trial topics are free and the rest is bought.
        Assert.Equal(Enum.GetValues(typeof(ETOPICSTEP_TYPE)).Cast<ETOPICSTEP_TYPE>().OrderBy(t => t),
            courses.SelectMany(c => c.Topics).SelectMany(t => t.StepDatas).Select(s => s.Type).Distinct().OrderBy(t => t));
        // These are C1 and C2, the Spell and Main courses at the end of the lookup order.
        Assert.All(courses[2].Topics.Concat(courses[3].Topics), t => Assert.True(t.IsFree()));
        Assert.All(courses[0].Topics.Concat(courses[1].Topics), t => Assert.False(t.IsFree()));

        // A step's words, their card kinds, and the topic's groups of knowledge points.
        TopicData a1 = ProxyLesson.Instance.GetTopicById("A1");
        TopicStepData say = a1.StepDatas[3];
        // A step's words stay null until InitContainWordData fills them from the word table.
        Assert.Null(say.ContainWords);
        say.InitContainWordData();
        Assert.Equal(new[] { "a_cat", "a_dog", "a_pig" }, say.ContainWords.Select(w => w.Id));
        say.ClearContainWordData();
        Assert.Equal(new[] { WordCardType.WordCard, WordCardType.Sentence, WordCardType.Letter },
            new[] { "A1-4", "A1-5", "A1-6" }.Select(id => ProxyLesson.Instance.GetStepById(id).GetWordCardType()));
        Assert.Equal(new[] { "cat", "dog", "pig" }, a1.WordGroup);
        Assert.Equal(new[] { "I like cats." }, a1.SentenceGroup);
        Assert.Equal(new[] { "c", "d" }, a1.LetterGroup);
        Assert.Equal(new[] { 2, 1 }, ProxyLesson.Instance.GetStepById("A1-7").PartSubjectNum);
    }

    [Fact]
    public void TheProgressRulesFollowTheArchiveOfATopicWithSomeStepsPassed()
    {
        StartToMainMenu();
        TopicData a1 = ProxyLesson.Instance.GetTopicById("A1");
        CoursesData a = a1.GetBelongCoursesData();
        // With no archive yet, the course starts at its first topic and that topic's first step.
        Assert.Same(a1, a.GetCurrentTopic());
        Assert.Same(a1.StepDatas[0], a.GetCurrentStep());

        // Steps 1-3 passed and saved as a finished step is.
        ArchiveTopic archive = ArchiveManager.Instance.CreateArchiveTopic("A1");
        // The scores go to steps 0 to 2, so A1-3 gets 80, which GetStepScore returns below.
        int[] scores = { 100, 90, 80 };
        for (int i = 0; i < scores.Length; i++)
        {
            ArchiveTopicStep step = archive.CreateArchiveStepById(a1.StepDatas[i].Id);
            step.StepScore = scores[i];
            step.Passed = true;
            archive.SetArchiveStepById(step);
        }
        bool saved = false;
        // No account is signed in here, so only the local result of the save is awaited.
        ArchiveManager.Instance.SaveArchive(archive, result => saved = result.localResult);
        Assert.True(RunUntil(() => saved, 20));

        TopicStepData a13 = a1.StepDatas[2], a14 = a1.StepDatas[3];
        // Three of A1's seven steps are finished, which is not enough to pass the topic.
        Assert.Equal(3, a1.GetFinishStepCount());
        Assert.False(a1.HadPassed());
        Assert.True(a13.HadPassed());
        Assert.False(a14.HadPassed());
        Assert.Equal(80, a13.GetStepScore());
        // A step with no record scores -1 rather than 0.
        Assert.Equal(-1, a14.GetStepScore());
        Assert.Same(a14, a1.GetNextStep(a13));
        // The current step is the first step not yet passed, A1-4, on both the topic and its
        // course.
        Assert.Same(a14, a1.GetCurrentStep());
        Assert.Same(a14, a.GetCurrentStep());
        // The Expand step after it only opens a web page: the practice ends the topic.
        Assert.False(a13.IsLastStepOfTopic());
        Assert.True(a1.StepDatas[6].IsLastStepOfTopic());
        // GetNextStep gives null after the last counted step.
        Assert.Null(a1.GetNextStep(a1.StepDatas[6]));
        // No topic is passed yet, so the course counts none finished.
        Assert.Equal(0, a.GetFinishTopicNum());
        Assert.Empty(Errors);
    }

    [Fact]
    public void AMalformedLessonFileIsReportedAndTheStartGoesOn()
    {
        // Only word.xml and shape.xml are copied from the shipped data, and lesson.xml is written
        // by hand next to them.
        string folder = Path.Combine(Root, "streaming");
        Directory.CreateDirectory(Path.Combine(folder, "data"));
        foreach (string file in new[] { "word.xml", "shape.xml" })
            File.Copy(Path.Combine(Application.streamingAssetsPath, "data", file), Path.Combine(folder, "data", file));
        // The XML is well formed, so only the step's type can make the read fail.
        File.WriteAllText(Path.Combine(folder, "data", "lesson.xml"),
            "<lesson><course id=\"Z\" type=\"Main\" title=\"z\"><topic id=\"Z1\" stepType=\"Normal\"><step id=\"Z1-1\" type=\"Sing\"/></topic></course></lesson>");
        // Redirects the streaming assets path, and finally clears it so the later tests read the
        // shipped data again.
        Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", folder);
        try
        {
            float progress = 0;
            RunCoroutine(XmlManager.Instance.WaitParseXml(p => progress = p));

            // The step of an unknown kind is reported; the words are read and the start goes on.
            Assert.Equal(1f, progress);
            Assert.Single(Errors);
            Assert.StartsWith("解析配置失败 data/lesson.xml", Errors[0]);
            // The words still load from word.xml, so one bad file does not stop the others.
            Assert.True(ProxyLesson.Instance.wordsDic.ContainsKey("a_cat"));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS", null);
        }
    }
}
