/*
 * Builds the question set for one topic step from its word cards and attaches randomly picked
 * distractor words for steps that offer choices. Callers fill the distractor pool with
 * SetWrongOption and then call CreateQuestion, which stores its result in Questions. After that
 * they may run PrepareQuestionResource as a coroutine. Clear releases the options, nulls Questions
 * and clears the shared WordDataManager, so CreateQuestion must run again before the other two are
 * used. For the listening step of main courses the questions are also shuffled, grouped by
 * knowledge point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;


public class QuestionForStep
{
    public const int DEFAULT_WRONGNUM = 2;

    public QuestionData[] Questions;
    /// <summary>
    /// Number of distractors per question. A step type without choices resets it to zero, and only
    /// the constructor sets it back to the default, so later calls on the same instance also get no
    /// distractors.
    /// </summary>
    public int WrongOptionNum { get; private set; }

    /// <summary>
    /// Distractor pool. SetWrongOption appends to it without removing duplicates, and only
    /// ClearWrongOption empties it.
    /// </summary>
    private List<WordCardData> _wrongOptions;

    public QuestionForStep()
    {
        WrongOptionNum = DEFAULT_WRONGNUM;
        _wrongOptions = new List<WordCardData>();
    }


    public void SetWrongOption(WordCardData[] values)
    {
        _wrongOptions.AddRange(values);
    }

    public QuestionData[] CreateQuestion(TopicStepData stepData)
    {
        // 从步骤中创建问题
        // 找到对应的单词，组装选项进行
        WordCardData[] contains = stepData.ContainWords;
        ETOPICSTEP_TYPE stepType = stepData.Type;
        ECOURSES_TYPE currntType = stepData.BelongTopic.GetBelongCoursesData().CoursesType;
        QuestionData[] questions = new QuestionData[contains.Length];

        for (int i = 0; i < questions.Length; i++)
        {
            WordData cOption = WordDataManager.Instance.GetWordData(contains[i]);
            WordData[] wOptions = new WordData[0];

            if (stepType == ETOPICSTEP_TYPE.ReviewStep || stepType == ETOPICSTEP_TYPE.PlayWithMe || stepType == ETOPICSTEP_TYPE.PracticeStep)
            {
                // Only these three step types get distractors, drawn from the pool after it has
                // been filtered against the correct word.
                wOptions = CreateWrongOption(_wrongOptions, cOption, stepType, WrongOptionNum);
            }
            else
            {
                //其他步骤没有干扰项
                WrongOptionNum = 0;
            }

            // The option count is the distractors plus the correct word, e.g. 3 with the default
            // of 2.
            QuestionData question = new QuestionData(cOption, WrongOptionNum + 1);
            question.KnowledgePoint = contains[i].KnowledgePoint;
            if (wOptions.Length > 0)
            {
                question.SendWrongOption(wOptions);
            }


            // Other step types leave BelongType at whatever QuestionData sets by default.
            switch (stepType)
            {
                case ETOPICSTEP_TYPE.PlayWithMe:
                    question.BelongType = EARCHIVE_KNOWLEDGE_TYPE.Listen;
                    break;
                case ETOPICSTEP_TYPE.SayWithMe:
                    question.BelongType = EARCHIVE_KNOWLEDGE_TYPE.Speak;
                    break;
                case ETOPICSTEP_TYPE.WriteWithMe:
                    question.BelongType = EARCHIVE_KNOWLEDGE_TYPE.Write;
                    break;
            }

            // strContainWords is split on '|', and entry i is paired with ContainWords[i]. An
            // entry such as "word:3" sets BelongSubType to enum value 3, while an entry without a
            // colon or with a non-numeric part gives None.
            string[] subArr = stepData.strContainWords.Split('|');

            string subK = string.Empty;

            if (subArr[i].Split(':').Length > 1)
            {
                subK = subArr[i].Split(':')[1];
            }

            int subKValue;
            if (!string.IsNullOrEmpty(subK) && int.TryParse(subK,out subKValue))
            {
                question.BelongSubType = (EARCHIVE_KNOWLEDGE_TYPE)subKValue;
            }
            else
            {
                question.BelongSubType = EARCHIVE_KNOWLEDGE_TYPE.None;
            }
            
            questions[i] = question;
        }

        //主线课程第一步听的尾音问题打乱顺序
        if (currntType == ECOURSES_TYPE.Main && stepType == ETOPICSTEP_TYPE.PlayWithMe)
        {
            bool isNeedShake = false;
            int knowledgePointNum = 0;
            // Counts the questions that share the first question's knowledge point. The first
            // always matches itself, so any non-empty list takes the grouped branch.
            for (int i = 0; i < questions.Length; i++)
            {
                if (questions[0].KnowledgePoint == questions[i].KnowledgePoint)
                {
                    knowledgePointNum++;
                    isNeedShake = true;
                }
            }

            if (isNeedShake)
            {
                List<List<QuestionData>> questionDatas = new List<List<QuestionData>>();
                // Questions are treated as consecutive blocks of equal size. With 6 questions and
                // 2 sharing the first's point, questionType is 3, so blocks 0-2 and 3-5 are
                // shuffled separately and appended in their original block order.
                int questionType = questions.Length / knowledgePointNum;
                for (int i = 0; i < knowledgePointNum; i++)
                {
                    questionDatas.Add(SplitArray(questions, i * questionType, i * questionType + questionType - 1).ToList());
                }

                List<QuestionData> RandedQuestions = new List<QuestionData>();

                for (int i = 0; i < questionDatas.Count; i++)
                {
                    RandedQuestions.AddRange(RandomSortList(questionDatas[i]));
                }

                Questions = RandedQuestions.ToArray();
            }
            else
            {
                Questions = RandomSortList(questions.ToList()).ToArray();
            }
        }
        else
        {
            Questions = questions;
        }

        return Questions;
    }

    /// <summary>
    /// Copies Source[StartIndex..EndIndex], inclusive, into a new array; EndIndex must be below
    /// Source.Length.
    /// </summary>
    private QuestionData[] SplitArray(QuestionData[] Source, int StartIndex, int EndIndex)
    {
        QuestionData[] Iobjects = new QuestionData[EndIndex - StartIndex + 1];
        for (int i = 0; i <= EndIndex - StartIndex; i++)
        {
            Iobjects[i] = Source[i + StartIndex];
        }
        return Iobjects;
    }

    /// <summary>
    /// 随机打乱列表顺序
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="listT"></param>
    /// <returns></returns>
    private List<T> RandomSortList<T>(List<T> listT)
    {
        // Builds a new list by drawing a random index and moving that item across. Every drawn
        // item is removed from listT, so the list passed in ends up empty.
        List<T> templist = new List<T>();
        int ListLength = listT.Count;
        while (templist.Count < ListLength)
        {
            int value = UnityEngine.Random.Range(0, listT.Count - 1);
            if (!templist.Contains(listT[value]))
            {
                templist.Add(listT[value]);
                listT.Remove(listT[value]);
            }
        }
        return templist;
    }

    /// <summary>
    /// Coroutine that waits for each question's resources in turn. Questions must have been set by
    /// CreateQuestion first.
    /// </summary>
    public IEnumerator PrepareQuestionResource()
    {
        for (int i = 0; i < Questions.Length; i++)
        {
            yield return Questions[i].PrepareQuestionResource();
        }
    }

    public void ClearWrongOption()
    {
        _wrongOptions.Clear();
    }

    public void Clear()
    {
        // Releases every non-null option and nulls its slot before the array is dropped.
        for (int i = 0; i < Questions.Length; i++)
        {
            for (int j = 0; j < Questions[i].Options.Length; j++)
            {
                Questions[i].CorrectAnswer.Clear();
                if (Questions[i].Options[j] != null)
                {
                    Questions[i].Options[j].Clear();
                    Questions[i].Options[j] = null;
                }
            }
        }

        Questions = null;

        // Also clears the shared WordDataManager singleton, which affects every other user of it.
        WordDataManager.Instance.Clear();
    }

    /// <summary>
    /// 创建干扰项
    /// </summary>
    /// <param name="wOptions"></param>
    /// <param name="cOption"></param>
    /// <param name="stepType"></param>
    /// <param name="num">干扰项数量</param>
    /// <returns></returns>
    private WordData[] CreateWrongOption(List<WordCardData> wOptions, WordData cOption, ETOPICSTEP_TYPE stepType, int num = DEFAULT_WRONGNUM)
    {
        // Works on a copy so the shared pool stays intact. Iterating backwards keeps the indexes
        // valid after each removal.
        List<WordCardData> temp = new List<WordCardData>(wOptions);
        for (int i = temp.Count - 1; i >= 0; i--)
        {
            // Drops the correct word itself.
            if (temp[i].Id == cOption.Data.Id)
            {
                temp.Remove(temp[i]);
                continue;
            }

            // In practice and review steps, a candidate that contains the correct word's key
            // letter, compared case-insensitively, is dropped.
            if (stepType == ETOPICSTEP_TYPE.PracticeStep || stepType == ETOPICSTEP_TYPE.ReviewStep)
            {
                if (cOption.Data.KeyLetter.Length != 0)
                {
                    string keyLetter = cOption.Data.KeyLetter[cOption.Data.KeyLetterIndex];
                    if (temp[i].WordCard.ToLower().Contains(keyLetter.ToLower()))
                    {
                        temp.Remove(temp[i]);
                        continue;
                    }
                }

            }

            // Drops candidates whose word or knowledge point contains the correct word's, or is
            // contained in it, ignoring case, e.g. "cat" against "cats".
            if (temp[i].WordCard.ToLower().Contains(cOption.Data.WordCard.ToLower()) || cOption.Data.WordCard.ToLower().Contains(temp[i].WordCard.ToLower()) ||
                temp[i].KnowledgePoint.ToLower().Contains(cOption.Data.KnowledgePoint.ToLower()) || cOption.Data.KnowledgePoint.ToLower().Contains(temp[i].KnowledgePoint.ToLower()))
            {
                temp.Remove(temp[i]);
                continue;
            }
        }

        // 剩余干扰项不足时，追加一个备用干扰项
        if (temp.Count <= 2)
        {
            // Integer Range excludes its upper bound, so this picks index 0 or 1 of the two
            // fallback ids.
            int random = UnityEngine.Random.Range(0, 2);
            string wordId = new string[2] { "disturbance_term_1", "disturbance_term_2" }[random];
            if (ProxyLesson.Instance.wordsDic.ContainsKey(wordId))
            {
                temp.Add(ProxyLesson.Instance.wordsDic[wordId]);
            }
            else
            {
                XMDebug.LogError("找不到干扰项", wordId);
            }
        }
        WordData[] os = new WordData[num];
        for (int i = 0; i < num; i++)
        {
            // With nothing left to pick, the slot is filled with the correct word itself.
            if (temp.Count == 0)
            {
                WordData wdata = WordDataManager.Instance.GetWordData(cOption.Data);
                os[i] = wdata;
            }
            else
            {
                int r = UnityEngine.Random.Range(0, temp.Count);
                WordData wdata = WordDataManager.Instance.GetWordData(temp[r]);
                if (i != 0)
                {
                    // Redraws while the pick has the same knowledge point as the previous slot, so
                    // neighbouring distractors differ in knowledge point.
                    while (wdata.Data.KnowledgePoint.ToLower() == os[i - 1].Data.KnowledgePoint.ToLower())
                    {
                        r = UnityEngine.Random.Range(0, temp.Count);
                        wdata = WordDataManager.Instance.GetWordData(temp[r]);
                    }

                }
                os[i] = wdata;
                // The last remaining candidate is kept rather than removed, so it can fill every
                // later slot.
                if (temp.Count > 1)
                {
                    temp.RemoveAt(r);
                }

            }
        }
        return os;
    }
}
