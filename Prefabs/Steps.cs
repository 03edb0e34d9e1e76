// Stands in for the Unity prefabs that the repository doesn't hold: the steps and their parts.
using System.Linq;
using UnityEngine;

public static partial class PrefabContent
{
    /// <summary>The steps' scene scripts and serialized values, the write step's skin and letters.</summary>
    private static void Steps()
    {
        // The say-with-me prefab's scene script: the guide of each card opens the recorder, and a
        // graded card moves on.
        PlayerLoop.SetPrefabContent("SayWithMeStep", prefab => prefab.AddComponent<SayWithMeStep>().luaScript =
            new TextAsset("function IntoScene() self:OpenGuideTip(true) end\nfunction Grade(grade) self:SwitchReady() end"));
        // Spelling moves on once a word is spelt; re-study's songs end at once.
        PlayerLoop.SetPrefabContent("SpellWithMeStep", prefab => prefab.AddComponent<SpellWithMeStep>().luaScript =
            new TextAsset("function WordResult(right) self:SwitchReady() end"));
        PlayerLoop.SetPrefabContent("ReStudyStep", prefab =>
        {
            // Its type is serialized: the step's Start sets it only after the base has read it.
            ReStudyStep reStudy = prefab.AddComponent<ReStudyStep>();
            reStudy.gameType = ETOPICSTEP_TYPE.ReStudy;
            reStudy.luaScript = new TextAsset("function Init() self:Finish() end");
        });
        // Writing: the skin's guide, and each letter's strokes as curves in the step's space
        // (c: one; d: the bowl, then the stem).
        PlayerLoop.SetPrefabContent("writeskin_a1", prefab => prefab.AddComponent<WriteSkinAsset>().guideClip = Clips(1)[0]);
        PlayerLoop.SetPrefabContent("letter_c", prefab => Letter(prefab, new Vector3(2, 2), new Vector3(-3, 4), new Vector3(-3, -4), new Vector3(2, -2)));
        PlayerLoop.SetPrefabContent("letter_d", prefab => Letter(prefab, new Vector3(1, 1), new Vector3(-3, 2), new Vector3(-3, -2), new Vector3(1, -1),
            new Vector3(1, 3), new Vector3(1, 1), new Vector3(1, -1), new Vector3(1, -3)));
        PlayerLoop.SetPrefabContent("ReviewStep", prefab =>
            prefab.transform.Find("Part").gameObject.AddComponent<Picture2SoundPart>().optionType = OptionType.ClickAndSound);
    }

    /// <summary>A letter prefab: a stroke (one Bezier curve) for each four control points.</summary>
    private static void Letter(GameObject prefab, params Vector3[] points)
    {
        WriteLetterItem letter = prefab.AddComponent<WriteLetterItem>();
        letter.strokeItems = Enumerable.Range(0, points.Length / 4).Select(i =>
        {
            WriteLetterStrokeItem stroke = prefab.transform.Find("stroke" + i).gameObject.AddComponent<WriteLetterStrokeItem>();
            stroke.curveCount = 1;
            stroke.posArray = points.Skip(4 * i).Take(4).ToArray();
            return stroke;
        }).ToArray();
    }
}
