// Stands in for the Unity prefabs that the repository doesn't hold: the lessons' screens.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>
    /// The lesson screens' lists of clips and stars (each flying star with its star, the player's
    /// head and grade pictures), each course's topic list and trial list with its topic item and
    /// step chooser with its step item and styles.
    /// </summary>
    private static void Lessons()
    {
        PlayerLoop.SetPrefabContent("UIModeLoading", prefab => SetField(prefab.AddComponent<UIModeLoading>(), "audioClip", Clips(8)));
        PlayerLoop.SetPrefabContent("UIGameOver", prefab =>
        {
            UIGameover ui = prefab.AddComponent<UIGameover>();
            SetField(ui, "animClips", Enumerable.Range(0, 5).Select(i => ui.transform.Find("Star" + i).gameObject.AddComponent<AnimClip>()).ToList());
            SetField(ui, "animClipsFly", Enumerable.Range(0, 5).Select(i => ui.transform.Find("FlyStar" + i + "/Star").parent.gameObject.AddComponent<AnimClip>()).ToList());
            SetField(ui, "headSprites", Sprites(8));
            SetField(ui, "gradeSprites", Sprites(4));
        });
        PlayerLoop.SetPrefabContent("UISayWithMe", prefab => SetField(prefab.AddComponent<UISayWithMe>(), "ScoreMeAudioClips",
            Enumerable.Range(0, 3).Select(i => new SayWithMeScoreAudioClip { ScoreAudioClip = Clips(2) }).ToArray()));
        // The courses' lists: a topic item for each kind of topic.
        PlayerLoop.SetPrefabContent("MainTopicItem", prefab => prefab.AddComponent<MainTopicItem>());
        PlayerLoop.SetPrefabContent("SpellTopicItem", prefab => prefab.AddComponent<SpellTopicItem>());
        PlayerLoop.SetPrefabContent("UITopicLessonChoose", prefab => CourseList(prefab, ECOURSES_TYPE.Main, "MainTopicItem"));
        PlayerLoop.SetPrefabContent("UISpellLessonChoose", prefab => CourseList(prefab, ECOURSES_TYPE.Spell, "SpellTopicItem"));
        PlayerLoop.SetPrefabContent("UITopicExperienceChoose", prefab =>
            prefab.AddComponent<FreeLessonChoose>().normalClassPfb = new[] { Resources.Load<GameObject>("prefabs/MainTopicItem") });
        PlayerLoop.SetPrefabContent("UISpellExperienceChoose", prefab =>
            prefab.AddComponent<FreeLessonChoose>().normalClassPfb = new[] { Resources.Load<GameObject>("prefabs/SpellTopicItem") });
        PlayerLoop.SetPrefabContent("MainStepItem", prefab => prefab.AddComponent<MainStepItem>());
        PlayerLoop.SetPrefabContent("SpellStepItem2", prefab => prefab.AddComponent<SpellStepItem2>());
        PlayerLoop.SetPrefabContent("UITopicStepChoose", prefab => StepChoose(prefab, "MainStepItem"));
        PlayerLoop.SetPrefabContent("UISpellStepChoose", prefab => StepChoose(prefab, "SpellStepItem2"));
    }

    /// <summary>A course's topic list: its course and the topic item for every kind of topic (InitList indexes types 1 to 5).</summary>
    private static void CourseList(GameObject prefab, ECOURSES_TYPE course, string topicItem)
    {
        LessonTopicChoose choose = prefab.AddComponent<LessonTopicChoose>();
        GameObject item = Resources.Load<GameObject>("prefabs/" + topicItem);
        choose.courseType = course;
        choose.experienceClassPfb = choose.reviewClassPfb = choose.developingPlatePfb = item;
        choose.normalClassPfb = new[] { item, item, item, item, item };
    }

    /// <summary>
    /// A course's step chooser: its step item, the list's scroll, the topic styles and each step
    /// type's and word card type's title and icons.
    /// </summary>
    private static void StepChoose(GameObject prefab, string stepItem)
    {
        LessonStepChoose choose = prefab.AddComponent<LessonStepChoose>();
        choose.stepItemPfb = Resources.Load<GameObject>("prefabs/" + stepItem);
        choose.scrollContent.AddComponent<ScrollRect>();
        choose.uiElementReses = Enumerable.Range(0, 6).Select(i => new UIElementRes()).ToArray();
        choose.topicStepRess = Enum.GetValues(typeof(ETOPICSTEP_TYPE)).Cast<ETOPICSTEP_TYPE>()
            .Select(t => new StepTypeRes { stepType = t, title = t.ToString(), iconSprite = Sprites(2) }).ToArray();
        choose.stepGroupTypeRess = Enum.GetValues(typeof(WordCardType)).Cast<WordCardType>()
            .Select(t => new StepGroupTypeRes { stepGroupType = t, title = t.ToString(), iconSprite = Sprites(1)[0] }).ToArray();
    }
}
