using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;
using Xunit;

/// <summary>
/// The step and part machinery under the lesson steps: a part's states on answers, and a step
/// finishing with its score.
/// </summary>
public class StepTests : GameTest
{
    private static QuestionData[] Questions(string topicId, string stepId)
    {
        TopicData topic = ProxyLesson.Instance.GetTopicById(topicId);
        TopicStepData step = topic.StepDatas.First(s => s.Id == stepId);
        QuestionForStep questions = new QuestionForStep();
        step.InitContainWordData();
        questions.SetWrongOption(topic.StepWordDatas);
        return questions.CreateQuestion(step);
    }

    [Fact]
    public void APracticePartLetsAWrongAnswerBeRetriedAndQuitsOnceAfterItsLastSubject()
    {
        RunCoroutine(XmlManager.Instance.WaitParseXml(null));
        QuestionData[] questions = Questions("A1", "A1-7");
        Picture2SoundPart part = NewPrefabCopy("Picture2SoundPart").AddComponent<Picture2SoundPart>();
        part.gameType = ETOPICSTEP_TYPE.PracticeStep;
        part.optionType = OptionType.ClickAndSound;
        part.StepId = "A1-7";
        part.questionDatas = questions;
        List<string> saved = new List<string>();
        List<bool> handleable = new List<bool>();
        int correct = 0, quits = 0;
        part.SetSaveAnswerHandle((right, knowledge, types, score, chances, mistakes, clip) => saved.Add(knowledge + ":" + right + ":" + mistakes));
        part.SetOperationHandel(handleable.Add);
        part.SetCorrectSubjectHandle(() => correct++);
        part.SetQuitHandel(() => quits++);
        int mark = Log.Count;

        part.BeginPart(2);
        Assert.Equal(0, part.CurSubject);
        Assert.Equal(false, handleable.Last());
        string first = part.Answer;
        Answer(questions[0].Options.First(o => o.Word != first).Word);
        Assert.True(RunUntil(() => handleable.Last(), 10), "a wrong answer in practice gives the turn back");
        Assert.Equal(1, part.ErrorCout);
        Assert.Empty(saved);

        Answer(first);
        Assert.True(RunUntil(() => part.CurSubject == 1 && States(mark).Last() == "IntoScene", 20));
        Assert.Equal(0, part.ErrorCout);
        Answer(part.Answer);
        Assert.True(RunUntil(() => quits > 0, 20));
        Wait(1);

        Assert.Equal(new[] { first + ":True:1", questions[1].CorrectAnswer.Word + ":True:0" }, saved);
        Assert.Equal(2, correct);
        Assert.Equal(1, quits);
        Assert.Equal(new[] { "Init", "Answer", "IntoScene", "Result", "Result", "OutofScene", "Switch", "Answer", "IntoScene",
            "Result", "OutofScene", "Finish" }, States(mark));
        Assert.Empty(Errors);
    }

    private List<string> States(int mark)
    {
        return Log.Skip(mark).Where(l => l.StartsWith("切换状态 ")).Select(l => l.Substring(5)).ToList();
    }

    /// <summary>The option picked and submitted, as the option pool sends it.</summary>
    private static void Answer(string word)
    {
        BroadcastManager.Broadcast<string>(EEVENT_TYPE.EEVENT_RECEIVE_ANSWER_FROM_POOL, word);
        BroadcastManager.Broadcast(EEVENT_TYPE.EEVENT_SUBMIT_ANSWER);
    }
}
