// Stands in for the Unity prefabs that the repository doesn't hold: the steps and their parts.
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;

public static partial class PrefabContent
{
    /// <summary>
    /// The steps' root, a canvas as big as the config's build size; the steps' scene scripts and
    /// serialized values, the write step's skin and letters.
    /// </summary>
    private static void Steps()
    {
        PlayerLoop.SetPrefabContent("GameController", prefab =>
            ((RectTransform)prefab.transform).sizeDelta = new Vector2(ConfigManager.Instance.BuildWidth, ConfigManager.Instance.BuildHeight));
        // Play with me (the Practice rows use its prefab too): the step's type loads the tip that
        // asks for a card; its three cards are picked by a tap.
        PlayerLoop.SetPrefabContent("PlayWithMeStep", prefab =>
        {
            PlayWithMeStep play = prefab.AddComponent<PlayWithMeStep>();
            play.luaScript = Lua("PlayWithMeStep");
            play.optionType = OptionType.Choose;
            play.optionButtons = Options(prefab, OptionType.ClickAndSound);
        });
        PlayerLoop.SetPrefabContent("SayWithMeStep", prefab => prefab.AddComponent<SayWithMeStep>().luaScript = Lua("SayWithMeStep"));
        // Spelling one letter: three letters, each taken by a tap.
        PlayerLoop.SetPrefabContent("SpellWithMeStep", prefab =>
        {
            SpellWithMeStep spell = prefab.AddComponent<SpellWithMeStep>();
            spell.luaScript = Lua("SpellWithMeStep");
            spell.optionButtons = Options(prefab, OptionType.Click);
        });
        // Spelling a sentence: four blocks take its words in order, four options show them out of
        // order; a tapped word goes to the first empty block.
        PlayerLoop.SetPrefabContent("SpellWithMeSentenceStep", prefab =>
        {
            SpellWithMeStep spell = prefab.AddComponent<SpellWithMeStep>();
            spell.luaScript = Lua("SpellWithMeSentenceStep");
            spell.spellType = SpellType.SentenceSpell;
            spell.letterBlocks = Enumerable.Range(0, 4).Select(i => prefab.transform.Find("Block" + i).gameObject.AddComponent<LetterBlock>()).ToArray();
            spell.optionButtons = Options(prefab, OptionType.Click, 4);
        });
        PlayerLoop.SetPrefabContent("ReStudyStep", prefab =>
        {
            // Its type is serialized: the step's Start sets it only after the base has read it.
            ReStudyStep reStudy = prefab.AddComponent<ReStudyStep>();
            reStudy.gameType = ETOPICSTEP_TYPE.ReStudy;
            reStudy.luaScript = Lua("ReStudyStep");
        });
        // Writing: the skin's guide, and each letter's strokes as curves in the step's space
        // (c: one; d: the bowl, then the stem).
        PlayerLoop.SetPrefabContent("writeskin_a1", prefab => prefab.AddComponent<WriteSkinAsset>().guideClip = Clips(1)[0]);
        PlayerLoop.SetPrefabContent("letter_c", prefab => Letter(prefab, new Vector3(2, 2), new Vector3(-3, 4), new Vector3(-3, -4), new Vector3(2, -2)));
        PlayerLoop.SetPrefabContent("letter_d", prefab => Letter(prefab, new Vector3(1, 1), new Vector3(-3, 2), new Vector3(-3, -2), new Vector3(1, -1),
            new Vector3(1, 3), new Vector3(1, 1), new Vector3(1, -1), new Vector3(1, -3)));
        // Review: its part shows a picture and says three options, each answered by a tap.
        PlayerLoop.SetPrefabContent("ReviewStep", prefab =>
        {
            Picture2SoundPart part = prefab.transform.Find("Part").gameObject.AddComponent<Picture2SoundPart>();
            part.luaScript = Lua("ReviewPart");
            part.optionType = OptionType.ClickAndSound;
            part.optionButtons = Options(part.gameObject, OptionType.ClickAndSound);
        });
    }

    /// <summary>A scene script, shipped beside this content (Lua/name.lua), after what the scripts share (Lua/Step.lua).</summary>
    private static TextAsset Lua(string name)
    {
        return new TextAsset(LuaFile("Step") + "\n" + LuaFile(name)) { name = name };
    }

    private static string LuaFile(string name)
    {
        using (StreamReader reader = new StreamReader(typeof(PrefabContent).Assembly.GetManifestResourceStream("Lua." + name + ".lua")))
        {
            return reader.ReadToEnd();
        }
    }

    /// <summary>A step's option cards, Option0, Option1, … (three unless given), each a button to tap.</summary>
    private static OptionButton[] Options(GameObject owner, OptionType type, int count = 3)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            GameObject card = owner.transform.Find("Option" + i).gameObject;
            card.AddComponent<Button>();
            OptionButton option = card.AddComponent<OptionButton>();
            option.optionType = type;
            return option;
        }).ToArray();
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
