using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The step and part machinery under the lesson steps: a part's states on answers, and a step
/// finishing with what it saved.
/// </summary>
public class StepTests : GameTest
{
    [Fact]
    public void AReviewPartSavesAMissMovesOnAndItsLastSubjectEndsTheStep()
    {
        StartToMainMenu();
        TopicData topic = ProxyLesson.Instance.GetTopicById("B2");
        int mark = Log.Count;
        GameController.Instance.BeginStep(topic, topic.StepDatas.First(s => s.Id == "B2-1"));

        // The child taps another option than the word said on the first subject, then the right ones.
        Assert.True(RunUntil(() =>
        {
            Picture2SoundPart part = UnityEngine.Object.FindObjectOfType<Picture2SoundPart>();
            if (part == null) return States(mark).Contains("Finish") && UnityEngine.Object.FindObjectOfType<ReviewStep>() == null;
            OptionButton option = part.optionButtons.FirstOrDefault(o => (o.Answer == part.Answer) == (part.CurSubject > 0));
            if (option != null) option.GetComponent<Button>().onClick.Invoke();
            return false;
        }, 60), "the step did not end");

        // A miss in a review is saved with its mistake and moves on: no second try. Two right of
        // three score in the range for 2 of 3, and the review topic's score is its steps' average.
        ArchiveTopicStep saved = ArchiveManager.Instance.GetArchiveTopic("B2").GetArchiveStepById("B2-1");
        Assert.True(saved.Passed);
        Assert.InRange(saved.StepScore, 66, 99);
        Assert.Contains("设置复习课分数 " + saved.StepScore, Log);
        Assert.Equal(new[] { false, true, true }, saved.ArchiveAnswerList.Select(a => a.AnswerCorrect));
        Assert.Equal(1, saved.ArchiveAnswerList[0].MistakeTimes);
        Assert.Equal(new[] { "Init", "Answer", "IntoScene", "Result", "OutofScene", "Switch", "Answer", "IntoScene", "Result",
            "OutofScene", "Switch", "Answer", "IntoScene", "Result", "OutofScene", "Finish" }, States(mark));
        Assert.Empty(Errors);
    }

    private List<string> States(int mark)
    {
        return Log.Skip(mark).Where(l => l.StartsWith("切换状态 ")).Select(l => l.Substring(5)).ToList();
    }
}
