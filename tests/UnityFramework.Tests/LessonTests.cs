using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>
/// Plays the lessons from the main menu: the course lists, the step choosers and each kind of
/// step, as a child plays them.
/// </summary>
public class LessonTests : GameTest
{
    /// <summary>The step GameController is running, or null.</summary>
    private static StepBase CurrentStep()
    {
        object intent = Field<object>(GameController.Instance, "CurrentGameIntent");
        return intent == null ? null : Field<StepBase>(intent, "StepComponent");
    }

    /// <summary>Runs frames until the condition holds, playing the current step meanwhile.</summary>
    private bool Play(Func<bool> condition, double gameSeconds)
    {
        return RunUntil(() =>
        {
            DriveStep();
            return condition();
        }, gameSeconds);
    }

    /// <summary>Begins a step as the step chooser does, once its screen has sent the click.</summary>
    private static void BeginStep(string topicId, string stepId)
    {
        TopicData topic = ProxyLesson.Instance.GetTopicById(topicId);
        GameController.Instance.BeginStep(topic, topic.StepDatas.First(s => s.Id == stepId));
    }

    private static bool StepIs(string stepId)
    {
        StepBase step = CurrentStep();
        return step != null && step && step.StepId == stepId;
    }

    /// <summary>The step as saved in its topic's archive, or null.</summary>
    private static ArchiveTopicStep Saved(string topicId, string stepId)
    {
        ArchiveTopic topic = ArchiveManager.Instance.GetArchiveTopic(topicId);
        return topic == null ? null : topic.GetArchiveStepById(stepId);
    }

    /// <summary>PlayWithMe: the subject answered wrong until the step moves on.</summary>
    private int WrongSubject = -1;
    /// <summary>WriteWithMe: the screen points of the stroke being traced, how far the finger is, and how many times it lifts half way.</summary>
    private List<Vector2> _trace;
    private int _traced;
    private int EarlyLifts;
    /// <summary>SpellWithMe, a sentence: how many times a word is tapped before its turn.</summary>
    private int WrongTaps;

    /// <summary>
    /// Plays the current step as a child does, by taps and touches: taps the card of the word said
    /// (another one on WrongSubject) and then the submit button, taps the say-with-me ball, taps the
    /// letter that spells the word, the words of a sentence in turn (WrongTaps times one too early)
    /// and the review's option of the word said, traces each stroke of a letter with a finger
    /// (lifting it half way EarlyLifts times).
    /// </summary>
    private void DriveStep()
    {
        StepBase step = CurrentStep();
        if (step == null || !step) return;
        if (step is PlayWithMeStep play)
        {
            UIBase ui = UIManager.Instance.GetLoadedUI(EUITYPE.PlayWithMe);
            Button submit = ui == null ? null : Field<Button>(ui, "SubmitBtn");
            if (submit != null && submit.gameObject.activeSelf)
                submit.onClick.Invoke();
            else
                Tap(play.optionButtons.FirstOrDefault(o => (o.Answer == play.Answer) != (play.CurSubject == WrongSubject)));
        }
        else if (step is SayWithMeStep say)
        {
            UISayWithMe ui = (UISayWithMe)UIManager.Instance.GetLoadedUI(EUITYPE.SayWithMe);
            if (ui == null) return;
            Button ball = Field<Button>(ui, "FillBallBtn");
            if (ball.gameObject.activeSelf && Field<bool>(ui, "handelAble") && !Field<bool>(ui, "isOnClickBall"))
                ball.onClick.Invoke();
        }
        else if (step is ReviewStep review)
        {
            Picture2SoundPart part = review.GetComponentInChildren<Picture2SoundPart>();
            Tap(part.optionButtons.FirstOrDefault(o => o.Answer == part.Answer));
        }
        else if (step is WriteWithMeStep write)
        {
            if (_trace == null)
            {
                // A stroke is ready once its start shows and the letter has been said: the finger
                // goes down on the stroke's start, at the point the game maps it to on screen.
                WriteLetterControl letters = Field<WriteLetterControl>(write, "letterControl");
                WriteLetterItem letter = letters == null ? null : Field<WriteLetterItem>(letters, "currentLetterItem");
                if (letter == null || !Field<bool>(letters, "handelAble") || !letters.moveTargetIcon.activeSelf) return;
                WriteLetterStrokeItem stroke = letter.strokeItems.First(s => s.paintCanvas.transform.parent != letter.strokeEndLevel);
                Camera camera = GameController.Instance.GameSceneCamera;
                _trace = stroke.pathList.Select(p => (Vector2)camera.WorldToScreenPoint((Vector2)write.transform.TransformPoint(p))).ToList();
                _traced = 0;
                HostInput.TouchDown(_trace[0]);
            }
            else if (++_traced < _trace.Count && !(EarlyLifts > 0 && _traced == _trace.Count / 2))
            {
                HostInput.TouchMove(_trace[_traced]);
            }
            else
            {
                if (_traced < _trace.Count) EarlyLifts--;
                HostInput.TouchUp();
                _trace = null;
            }
        }
        else if (step is SpellWithMeStep sentence && sentence.spellType == SpellType.SentenceSpell)
        {
            // The next word of the sentence the card shows (WrongTaps times the one after it).
            string[] words = sentence.wordCardTxt.text.Split(' ');
            int next = sentence.curLetterCount + (WrongTaps > 0 ? 1 : 0);
            if (next < words.Length && Tap(sentence.optionButtons.FirstOrDefault(o => o.gameObject.activeSelf && o.Answer == words[next])) && WrongTaps > 0) WrongTaps--;
        }
        else if (step is SpellWithMeStep spell)
        {
            WordCardData word = spell.answerWordData?.Data;
            if (word != null) Tap(spell.optionButtons.FirstOrDefault(o => o.gameObject.activeSelf && o.Answer == word.KeyLetter[word.KeyLetterIndex]));
        }
    }

    /// <summary>A child's tap on an option card, once the cards take taps; whether it was tapped.</summary>
    private static bool Tap(OptionButton option)
    {
        if (option == null || !Field<bool>(option, "handelAble")) return false;
        option.GetComponent<Button>().onClick.Invoke();
        return true;
    }

    [Fact]
    public void TheTopicCourseListsTheMainCourseAndOpensATrialTopicsSteps()
    {
        StartToMainMenu();
        Click(UIManager.Instance.GetLoadedUI(EUITYPE.MainMenu), "topicCourseBtn");
        LessonTopicChoose topics = Opened<LessonTopicChoose>(EUITYPE.TopicLessonChoose);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.MainMenu));
        Assert.Equal(ProxyLesson.Instance.GetCoursesById("A").Topics, Field<TopicData[]>(topics, "_topicDatas"));
        // The screen is wide enough for the trial item and every topic.
        Assert.Equal(Enumerable.Range(0, 5), Field<List<TopicItem>>(topics, "_topicItemInViewList").Select(item => item.listIndex));

        // The course's own topics are bought: a guest is asked to sign in. The first item is the
        // trial lessons.
        topics.GetComponentsInChildren<TopicItem>().First(item => item.listIndex == 1).intoBtn.onClick.Invoke();
        Field<List<Button>>(Opened<UIAlert>(EUITYPE.Alert), "_btns")[0].onClick.Invoke();
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose));
        topics.GetComponentsInChildren<TopicItem>().First(item => item.listIndex == 0).intoBtn.onClick.Invoke();
        FreeLessonChoose trial = Opened<FreeLessonChoose>(EUITYPE.TopicExperienceChoose);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TopicLessonChoose));
        TopicItem trialTopic = trial.GetComponentsInChildren<TopicItem>().Single();
        trialTopic.intoBtn.onClick.Invoke();

        LessonStepChoose steps = Opened<LessonStepChoose>(EUITYPE.TopicStepChoose);
        StepItem[] items = steps.GetComponentsInChildren<StepItem>();
        Assert.Equal(new[] { "C1-1-1", "C1-1-2", "C1-1-3" }, items.Select(item => item.GetStepDatas().Single().Id));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TopicExperienceChoose));

        // The steps take taps: the first one begins.
        items[0].enterBtn.onClick.Invoke();
        Assert.True(Play(() => StepIs("C1-1-1"), 10), "the tapped step did not begin");
        Assert.Empty(Errors);
    }

    [Fact]
    public void AStoryVideoPlaysToItsEndIsSavedAndTheNextStepBegins()
    {
        StartToMainMenu();
        BeginStep("C1-1", "C1-1-1");
        Assert.True(Play(() => StepIs("C1-1-2"), 30), "the next step did not begin");

        ArchiveTopicStep saved = Saved("C1-1", "C1-1-1");
        Assert.True(saved.Passed);
        Assert.IsType<PlayWithMeStep>(CurrentStep());
        Assert.Empty(Errors);
    }

    [Fact]
    public void PlayWithMeScoresItsRightAnswersShowsGameOverAndGoesOn()
    {
        StartToMainMenu();
        WrongSubject = 0;
        BeginStep("C1-1", "C1-1-2");
        bool gameOver = false;
        Assert.True(Play(() =>
        {
            gameOver |= UIManager.Instance.IsOpen(EUITYPE.GameOver);
            return StepIs("C1-1-3");
        }, 90), "the next step did not begin");

        // Three wrong answers end the first subject; the other two are right: 2 of 3 is 66-98.
        ArchiveTopicStep saved = Saved("C1-1", "C1-1-2");
        Assert.True(saved.Passed);
        Assert.InRange(saved.StepScore, 66, 98);
        Assert.True(gameOver);
        Assert.Contains(Log, line => line.StartsWith("得分：" + saved.StepScore + " "));
        Assert.Equal(new[] { false, true, true }, saved.ArchiveAnswerList.Select(a => a.AnswerCorrect));
        Assert.Equal(3, saved.ArchiveAnswerList[0].MistakeTimes);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SayWithMeRecordsEachCardIsGradedAndTheTopicsLastStepReturnsToTheSteps()
    {
        StartToMainMenu();
        BeginStep("C1-1", "C1-1-3");
        Assert.True(Play(() => StepIs("C1-1-3"), 10));
        Assert.True(Play(() => CurrentStep() == null && UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose), 300), "the step chooser did not return");

        // The microphone records silence: the device's scoring grades each card from it, 0.
        ArchiveTopicStep saved = Saved("C1-1", "C1-1-3");
        Assert.True(saved.Passed);
        Assert.Equal(new[] { "cat", "dog", "pig" }, saved.ArchiveAnswerList.Select(a => a.KnowledgePoint));
        Assert.All(saved.ArchiveAnswerList, a => Assert.Equal(0, a.AnswerScore));

        // Heard from a sound that fills the recording, each card grades high.
        HostInput.Hear(Wav(8));
        BeginStep("C1-1", "C1-1-3");
        Assert.True(Play(() => StepIs("C1-1-3"), 10));
        Assert.True(Play(() => CurrentStep() == null && UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose), 300), "the step chooser did not return");
        Assert.All(Saved("C1-1", "C1-1-3").ArchiveAnswerList, a => Assert.InRange(a.AnswerScore, 90, 100));
        Assert.Empty(Errors);
    }

    /// <summary>A 16-bit mono WAV of a 200 Hz tone of that many seconds, written as the game writes a clip.</summary>
    private static byte[] Wav(int seconds)
    {
        int rate = 16000;
        AudioClip tone = AudioClip.Create("tone", rate * seconds, 1, rate, false);
        tone.SetData(Enumerable.Range(0, rate * seconds).Select(i => 0.25f * (float)Math.Sin(2 * Math.PI * 200 * i / rate)).ToArray(), 0);
        string path = System.IO.Path.Combine(Application.persistentDataPath, "tone.wav");
        AudioConvert.FromAudioClip(tone, path);
        return System.IO.File.ReadAllBytes(path);
    }

    [Fact]
    public void SpellWithMeSpellsEachWordAndGoesOnToPractice()
    {
        StartToMainMenu();
        BeginStep("C2-1", "C2-1-1");
        Assert.True(Play(() => StepIs("C2-1-2"), 60), "the next step did not begin");

        ArchiveTopicStep saved = Saved("C2-1", "C2-1-1");
        Assert.True(saved.Passed);
        Assert.Equal(100, saved.StepScore);
        Assert.Equal(new[] { "sun", "pig", "bed" }, saved.ArchiveAnswerList.Select(a => a.KnowledgePoint));
        Assert.IsType<PlayWithMeStep>(CurrentStep());
        Assert.Empty(Errors);
    }

    [Fact]
    public void ASentenceIsSpeltWordByWordAndSaved()
    {
        StartToMainMenu();
        WrongTaps = 1;
        BeginStep("B1", "B1-5");
        Assert.True(Play(() => StepIs("B1-5"), 10));
        bool gameOver = false;
        Assert.True(Play(() =>
        {
            gameOver |= UIManager.Instance.IsOpen(EUITYPE.GameOver);
            // The next step needs the course bought: a guest is back at the steps.
            return CurrentStep() == null && UIManager.Instance.IsOpen(EUITYPE.SpellStepChoose);
        }, 60), "the step chooser did not return");

        // A word tapped before its turn fills no block; the sentence is saved once it is spelt.
        Assert.Equal(new[] { "选择 sun 错误", "选择 The 正确", "选择 sun 正确", "选择 is 正确", "选择 hot. 正确" }, Log.Where(l => l.StartsWith("选择 ")));
        ArchiveTopicStep saved = Saved("B1", "B1-5");
        Assert.True(saved.Passed);
        Assert.Equal(100, saved.StepScore);
        Assert.Equal("The sun is hot.", saved.ArchiveAnswerList.Single().KnowledgePoint);
        Assert.True(gameOver);
        Assert.Empty(Errors);
    }

    [Fact]
    public void APracticePlaysItsCardsByTapsAndIsSaved()
    {
        StartToMainMenu();
        BeginStep("A1", "A1-7");
        Assert.True(Play(() => StepIs("A1-7"), 10));
        Assert.True(Play(() => CurrentStep() == null, 90), "the step did not end");

        ArchiveTopicStep saved = Saved("A1", "A1-7");
        Assert.True(saved.Passed);
        Assert.Equal(new[] { "cat", "dog", "pig" }, saved.ArchiveAnswerList.Select(a => a.KnowledgePoint));
        Assert.All(saved.ArchiveAnswerList, a => Assert.True(a.AnswerCorrect));
        Assert.Equal(100, saved.StepScore);
        Assert.Empty(Errors);
    }

    [Fact]
    public void WriteWithMeTracesEachLettersStrokesByTouchAndScoresTheLifts()
    {
        StartToMainMenu();
        EarlyLifts = 4;
        BeginStep("A1", "A1-6");
        Assert.True(Play(() => StepIs("A1-6"), 10));
        Assert.True(Play(() => CurrentStep() == null, 60), "the step did not end");

        // Lifting the finger half way through a stroke is an error: the first letter has four
        // (85-93), the second none (95-99); the step scores their mean.
        ArchiveTopicStep saved = Saved("A1", "A1-6");
        Assert.True(saved.Passed);
        Assert.Equal(new[] { "Cc", "Dd" }, saved.ArchiveAnswerList.Select(a => a.KnowledgePoint));
        Assert.InRange(saved.ArchiveAnswerList[0].AnswerScore, 85, 93);
        Assert.InRange(saved.ArchiveAnswerList[1].AnswerScore, 95, 99);
        Assert.Equal(saved.ArchiveAnswerList.Sum(a => a.AnswerScore) / 2, saved.StepScore);
        // The next step needs the course bought: a guest is back at the steps.
        Opened<LessonStepChoose>(EUITYPE.TopicStepChoose);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AReviewTopicsStepWaitsForTheLastStepAndLeavingDropsIt()
    {
        StartToMainMenu();
        BeginStep("A3", "A3-1");
        bool waiting = false;
        Assert.True(Play(() => StepIs("A3-1"), 10));
        Assert.True(Play(() =>
        {
            waiting |= ArchiveManager.Instance.GetWaitSaveTopic("A3") != null;
            return CurrentStep() == null;
        }, 60), "the step did not end");

        // Re-study passes, but a review topic is saved only with its last step; the next step
        // needs the course bought, so the review is left and what waited is dropped.
        Assert.True(waiting);
        Assert.Null(Saved("A3", "A3-1"));
        Assert.Null(ArchiveManager.Instance.GetWaitSaveTopic("A3"));
        Opened<LessonTopicChoose>(EUITYPE.TopicLessonChoose);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AReviewStepPlaysItsPartAndTheTopicsLastStepReturnsToTheSteps()
    {
        StartToMainMenu();
        BeginStep("A2", "A2-4");
        Assert.True(Play(() => StepIs("A2-4"), 10));
        Assert.True(Play(() => CurrentStep() == null && UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose), 60), "the step chooser did not return");

        ArchiveTopicStep saved = Saved("A2", "A2-4");
        Assert.True(saved.Passed);
        Assert.Equal(new[] { "apple", "bread", "milk" }, saved.ArchiveAnswerList.Select(a => a.KnowledgePoint));
        Assert.All(saved.ArchiveAnswerList, a => Assert.True(a.AnswerCorrect));
        Assert.Equal(100, saved.StepScore);
        Assert.Empty(Errors);
    }

    [Fact]
    public void LeavingAStepSavesNothingAndItsChooserBeginsTheStepTapped()
    {
        StartToMainMenu();
        BeginStep("C1-1", "C1-1-2");
        Assert.True(RunUntil(() => StepIs("C1-1-2") && CurrentStep().stateType == StateType.IntoScene, 30));
        UIStepCommon bar = Field<UIStepCommon>(Opened<UIBase>(EUITYPE.PlayWithMe), "uiStepCommon");
        Field<Button>(bar, "ExitStepBtn").onClick.Invoke();
        Field<List<Button>>(Opened<UIAlert>(EUITYPE.Alert), "_btns")[0].onClick.Invoke();
        Assert.True(Play(() => CurrentStep() == null, 5));

        Assert.Null(Saved("C1-1", "C1-1-2"));
        LessonStepChoose steps = Opened<LessonStepChoose>(EUITYPE.TopicStepChoose);
        StepItem[] items = steps.GetComponentsInChildren<StepItem>();
        // A step after one not passed stays locked; the first step begins.
        items[1].enterBtn.onClick.Invoke();
        Wait(1);
        Assert.Null(CurrentStep());
        Assert.True(UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose));
        items[0].enterBtn.onClick.Invoke();
        Assert.True(Play(() => StepIs("C1-1-1"), 10), "the tapped step did not begin");
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose));
        Assert.Empty(Errors);
    }
}
