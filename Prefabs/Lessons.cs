// Stands in for the Unity prefabs that the repository doesn't hold: the lessons' screens.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>
    /// The lesson screens' lists of clips and stars, the trial list's topic item and the step
    /// chooser's item and styles.
    /// </summary>
    private static void Lessons()
    {
        PlayerLoop.SetPrefabContent("UIModeLoading", prefab => SetField(prefab.AddComponent<UIModeLoading>(), "audioClip", Clips(8)));
        PlayerLoop.SetPrefabContent("UIGameOver", prefab =>
        {
            UIGameover ui = prefab.AddComponent<UIGameover>();
            SetField(ui, "animClips", Enumerable.Range(0, 5).Select(i => ui.transform.Find("Star" + i).gameObject.AddComponent<AnimClip>()).ToList());
            SetField(ui, "animClipsFly", Enumerable.Range(0, 5).Select(i => ui.transform.Find("FlyStar" + i).gameObject.AddComponent<AnimClip>()).ToList());
        });
        PlayerLoop.SetPrefabContent("UISayWithMe", prefab => SetField(prefab.AddComponent<UISayWithMe>(), "ScoreMeAudioClips",
            Enumerable.Range(0, 3).Select(i => new SayWithMeScoreAudioClip { ScoreAudioClip = Clips(2) }).ToArray()));
        PlayerLoop.SetPrefabContent("UITopicExperienceChoose", prefab =>
            prefab.AddComponent<FreeLessonChoose>().normalClassPfb = new[] { Resources.Load<GameObject>("prefabs/MainTopicItem") });
        PlayerLoop.SetPrefabContent("MainStepItem", prefab => prefab.AddComponent<MainStepItem>());
        PlayerLoop.SetPrefabContent("UITopicStepChoose", prefab =>
        {
            LessonStepChoose choose = prefab.AddComponent<LessonStepChoose>();
            choose.stepItemPfb = Resources.Load<GameObject>("prefabs/MainStepItem");
            choose.scrollContent.AddComponent<ScrollRect>();
            choose.uiElementReses = Enumerable.Range(0, 6).Select(i => new UIElementRes()).ToArray();
            choose.topicStepRess = Enum.GetValues(typeof(ETOPICSTEP_TYPE)).Cast<ETOPICSTEP_TYPE>()
                .Select(t => new StepTypeRes { stepType = t, title = t.ToString(), iconSprite = Sprites(2) }).ToArray();
            choose.stepGroupTypeRess = Enum.GetValues(typeof(WordCardType)).Cast<WordCardType>()
                .Select(t => new StepGroupTypeRes { stepGroupType = t, title = t.ToString(), iconSprite = Sprites(1)[0] }).ToArray();
        });
    }
}
