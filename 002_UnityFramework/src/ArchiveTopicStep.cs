/*
 * Represents one topic step's archive record and its list of ArchiveAnswer entries. It is
 * serialized as a JSON object whose archive_answers field is itself a JSON string of the answers'
 * Hashtables. InitFromJson passes the text through CmdRequestData.Decode and MiniJSON, rebuilding
 * every answer with the step's save path, while ToJson builds the JSON without that decode step.
 * Loading reads _localSavePath + Id + ".sav", and saving, uploading and deleting are delegated to
 * ArchiveDAO.
 */
using System.Collections;
using System.Collections.Generic;

public class ArchiveTopicStep
{
    /// <summary>
    /// guid
    /// </summary>
    public string Id;

    /// <summary>
    /// 通过状态
    /// </summary>
    public bool Passed;
    public bool NeedSave;
    public int StepScore;
    public int HistoryStarScore;
    public int SaveDate;
    /// <summary>
    /// Created in the constructor. InitFromJson clears it only when given non-empty input.
    /// </summary>
    public List<ArchiveAnswer> ArchiveAnswerList { get; private set; }
    /// <summary>
    /// Path prefix passed to every ArchiveAnswer this step creates, and used to build the .sav file
    /// name.
    /// </summary>
    public string _localSavePath { get; private set; }

    public ArchiveTopicStep(string id, string savePath)
    {
        Id = id;
        Passed = false;
        NeedSave = false;
        StepScore = -1;
        HistoryStarScore = 0;
        SaveDate = 0;
        _localSavePath = savePath;
        ArchiveAnswerList = new List<ArchiveAnswer>();
    }

    public void InitFromJson(string jsonValue)
    {
        // Empty input leaves the step unchanged, including its answer list.
        if (!string.IsNullOrEmpty(jsonValue))
        {
            ArchiveAnswerList.Clear();
            // The raw string goes through CmdRequestData.Decode before JSON parsing.
            jsonValue = CmdRequestData.Decode(jsonValue);
            Hashtable stepHashtable = MiniJSON.jsonDecode(jsonValue) as Hashtable;
            Id = stepHashtable.GetSafeStringValue("id");
            Passed = stepHashtable.GetSafeBoolValue("passed");
            NeedSave = stepHashtable.GetSafeBoolValue("need_save");
            StepScore = stepHashtable.GetSafeIntValue("step_score");
            HistoryStarScore = stepHashtable.GetSafeIntValue("history_star_score");
            SaveDate = stepHashtable.GetSafeIntValue("save_time");
            // archive_answers is read as a string and parsed a second time, because AnswersJson
            // stores the list as nested JSON text. If that text is not a JSON array, the list
            // stays empty.
            ArrayList answerArrayList = MiniJSON.jsonDecode(stepHashtable.GetSafeStringValue("archive_answers")) as ArrayList;
            if (answerArrayList != null)
            {
                for (int i = 0; i < answerArrayList.Count; i++)
                {
                    // An entry that is not a Hashtable yields null, which SetArchive ignores, so
                    // that answer keeps its constructor defaults.
                    Hashtable answerHashtable = answerArrayList[i] as Hashtable;
                    ArchiveAnswer archiveAnswer = new ArchiveAnswer(_localSavePath);
                    archiveAnswer.SetArchive(answerHashtable);
                    ArchiveAnswerList.Add(archiveAnswer);
                }
            }
        }
    }

    public string ToJson()
    {
        Hashtable stepHashtable = new Hashtable();
        stepHashtable.Add("id", Id);
        stepHashtable.Add("passed", Passed);
        // The two scores are written as strings, while the other fields keep their native types.
        stepHashtable.Add("step_score", StepScore.ToString());
        stepHashtable.Add("need_save", NeedSave);
        stepHashtable.Add("history_star_score", HistoryStarScore.ToString());
        stepHashtable.Add("save_time", SaveDate);
        stepHashtable.Add("archive_answers", AnswersJson());
        return stepHashtable.toJson();
    }

    /// <summary>
    /// 从本地加载存档
    /// </summary>
    public bool LoadFromLocalPath()
    {
        // The path is the save prefix, the step Id and ".sav"; for example, prefix "/data/" and Id
        // "abc" give "/data/abc.sav".
        string archiveJson = UnityFramework.FileTool.LoadTxtFile(_localSavePath + Id + ".sav");
        if (!string.IsNullOrEmpty(archiveJson))
        {
            InitFromJson(archiveJson);
            return true;
        }

        // Returns false when LoadTxtFile returns null or empty text, and the step then keeps its
        // current state.
        return false;
    }

    /// <summary>
    /// 保存
    /// </summary>
    public void SaveToLocal()
    {
        ArchiveDAO.SaveArchiveTopicStepToLocal(this);
    }

    /// <summary>
    /// 上传
    /// </summary>
    public void UpLoad()
    {
        ArchiveDAO.UpLoadArchiveTopicStep(this);
    }

    /// <summary>
    /// 删除
    /// </summary>
    public void DeleteStepFromLocal()
    {
        XMDebug.Log("删除旧存档" + Id);
        ArchiveDAO.DeleteArchiveTopicStepFromLocal(this);
    }

    /// <summary>
    /// Null answers are dropped without notice. Duplicates are not checked.
    /// </summary>
    public void SetAnswer(ArchiveAnswer answer)
    {
        if (answer == null)
        {
            return;
        }
        ArchiveAnswerList.Add(answer);
    }

    /// <summary>
    /// 获取所有答案记录的分数
    /// </summary>
    public int[] GetArchiveAnswersScore()
    {
        // Scores follow list order. An answer whose score was never set contributes its default of
        // -1.
        int[] answersScore = new int[ArchiveAnswerList.Count];
        for (int i = 0; i < ArchiveAnswerList.Count; i++)
        {
            answersScore[i] = ArchiveAnswerList[i].AnswerScore;
        }
        return answersScore;
    }

    public string AnswersJson()
    {
        ArrayList answerArr = new ArrayList();
        if (ArchiveAnswerList != null)
        {
            for (int j = 0; j < ArchiveAnswerList.Count; j++)
            {
                answerArr.Add(ArchiveAnswerList[j].GetArchive());
            }
        }
        return answerArr.toJson();
    }
}
