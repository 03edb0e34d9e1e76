/*
 * Builds one multiple-choice question. The constructor puts the correct WordData in a random slot,
 * SendWrongOption fills the other slots with distractors, and PrepareQuestionResource then loads
 * each option's audio and texture, waiting 0.1 s between options. Every slot must be filled before
 * the coroutine runs, because it calls into each option.
 */
using UnityEngine;
using System.Collections;

public class QuestionData
{
    public WordData[] Options { get; private set; }

    public WordData CorrectAnswer { get; private set; }

    public int CorrectIndex { get; private set; }

    public string KnowledgePoint;

    public EARCHIVE_KNOWLEDGE_TYPE BelongType;

    public EARCHIVE_KNOWLEDGE_TYPE BelongSubType;

    public QuestionData(WordData correct, int optionCount)
    {
        Options = new WordData[optionCount];
        // Random.Range with int arguments excludes the upper bound, so for optionCount 4 the index
        // is 0 to 3.
        CorrectIndex = Random.Range(0, optionCount);
        CorrectAnswer = correct;
        Options[CorrectIndex] = correct;
    }

    public void SendWrongOption(WordData option)
    {
        for (int i = 0; i < Options.Length; i++)
        {
            if (i != CorrectIndex && Options[i] == null)
            {
                Options[i] = option;
                return;
            }
        }

        // Reached only when every non-correct slot is already filled. The extra option then
        // overwrites the first non-correct slot, which is slot 0 unless CorrectIndex is 0.
        for (int i = 0; i < Options.Length; i++)
        {
            if (i != CorrectIndex)
            {
                Options[i] = option;
                return;
            }
        }
    }

    public void SendWrongOption(WordData[] option)
    {
        for (int i = 0; i < option.Length; i++)
        {
            SendWrongOption(option[i]);
        }
    }

    public IEnumerator PrepareQuestionResource()
    {
        var wait = new WaitForSeconds(0.1f);
        for (int i = 0; i < Options.Length; i++)
        {
            var op = Options[i];
            op.LoadAudio();
            op.LoadTexture();
            yield return wait;
        }
    }

    private WordCardType GetWordCardType(string word)
    {
        var cardType = WordCardType.WordCard;
        // A trailing period, exclamation mark or question mark makes the text a sentence; anything
        // else is a word card.
        if (word.EndsWith(".") || word.EndsWith("!") || word.EndsWith("?"))
        {
            cardType = WordCardType.Sentence;
        }
        return cardType;
    }
}
