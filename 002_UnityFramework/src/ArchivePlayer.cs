/*
 * Keeps one player's archive: the last chosen step ids (overall and per lesson family), a list of
 * saved topic ids, and per-topic save times in an ArchiveRecordSave. The constructor sets defaults
 * and subscribes to SET_LESSON broadcasts, so each lesson choice updates the step ids through
 * SetLastChooseLesson. State round-trips through ToJson and InitFromJson, which share key names.
 * LoadFromLocalPath reads a PlayerId-named .sav file into InitFromJson, while saving goes through
 * ArchiveDAO and server values arrive through InitFromServer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityFramework;



public class ArchivePlayer
{
    public string PlayerId;
    public List<string> SavedTopicId { get; private set; }
    public ArchiveRecordSave RecordSave { get; private set; }
    public string LastStepId { get; private set; }
    public string LastThemeStepId { get; private set; }
    public string LastNaturalStepId { get; private set; }
    /// <summary>
    /// Set from the constructor argument; LoadFromLocalPath uses its own path argument instead of
    /// this value.
    /// </summary>
    public string _localSavePath { get; private set; }

    public ArchivePlayer(string id, string path)
    {
        PlayerId = id;
        _localSavePath = path;

        LastStepId = "A1-1-1";
        LastThemeStepId = "A1-1-1";
        LastNaturalStepId = "B1-1-1";

        SavedTopicId = new List<string>();

        RecordSave = new ArchiveRecordSave();

        // Registered here and removed in the finalizer; while registered, each SET_LESSON
        // broadcast with a string payload reaches SetLastChooseLesson.
        BroadcastManager.AddListener<string>(EventId.SET_LESSON, SetLastChooseLesson);
    }

    ~ArchivePlayer()
    {
        BroadcastManager.RemoveListener<string>(EventId.SET_LESSON, SetLastChooseLesson);
    }

    #region decode & encode

    public void InitFromJson(string jsonValue)
    {

        if (!string.IsNullOrEmpty(jsonValue))
        {
            // The input is encoded text and is decoded before MiniJSON parses it. Missing keys
            // become empty strings, replacing the defaults set in the constructor.
            jsonValue = CmdRequestData.Decode(jsonValue);

            Hashtable archiveHashtable = MiniJSON.jsonDecode(jsonValue) as Hashtable;

            PlayerId = HashtableUnity.GetSafeStringValue(archiveHashtable, "PlayerId", "");

            LastStepId = HashtableUnity.GetSafeStringValue(archiveHashtable, "LastStepId", "");

            LastThemeStepId = HashtableUnity.GetSafeStringValue(archiveHashtable, "LastThemeStepId", "");

            LastNaturalStepId = HashtableUnity.GetSafeStringValue(archiveHashtable, "LastNaturalStepId", "");

            ArrayList recordList = HashtableUnity.GetSafeArrayListValue(archiveHashtable, "RecordSave", null);

            // SetArchive ignores a null list, so a missing RecordSave key keeps the records
            // already held.
            RecordSave.SetArchive(recordList);

            string topicsStr = HashtableUnity.GetSafeStringValue(archiveHashtable, "_savedTopicId", "");

            // Topic ids are stored as one '|' separated string, matching ToJson; an empty value
            // keeps the current list.
            if (!string.IsNullOrEmpty(topicsStr))
                SavedTopicId = new List<string>(topicsStr.Split('|'));
        }
    }

    public string ToJson()
    {
        Hashtable archiveHashtable = new Hashtable();

        archiveHashtable.Add("PlayerId", PlayerId);
        archiveHashtable.Add("LastStepId", LastStepId);
        archiveHashtable.Add("LastThemeStepId", LastThemeStepId);
        archiveHashtable.Add("LastNaturalStepId", LastNaturalStepId);

        archiveHashtable.Add("RecordSave", RecordSave.GetArchive());


        archiveHashtable.Add("_savedTopicId", string.Join("|", SavedTopicId));

        string temp = MiniJsonExtensions.toJson(archiveHashtable);

        return temp;
    }

    #endregion

    public bool LoadFromLocalPath(string path)
    {

        // Reads the file named PlayerId plus ".sav" under path; a missing or empty file returns
        // false and leaves state unchanged.
        string jsonPath = FileTool.LoadTxtFile(path,PlayerId + ".sav");

        if (!string.IsNullOrEmpty(jsonPath))
        {

            InitFromJson(jsonPath);

            return true;

        }
        else
            return false;
    }

    public void SaveToLocal()
    {

        ArchiveDAO.SaveArchivePlayerToLocal(this);

    }

    public void AddSaveTopicId(string topicId)
    {

        // Duplicates are skipped, so each topic id appears once.
        if (!SavedTopicId.Contains(topicId))
            SavedTopicId.Add(topicId);

    }

    private void SetLastChooseLesson(string stepId)
    {
        // Null or empty ids fall back to the constructor's default. The first character picks the
        // family: "B2-1-1" sets LastStepId and LastNaturalStepId, while an id starting with any
        // letter other than A or B sets only LastStepId.
        if (string.IsNullOrEmpty(stepId))
        {
            stepId = "A1-1-1";
        }
        LastStepId = stepId;
        switch (stepId[0])
        {
            case 'A':
                LastThemeStepId = stepId;
                break;
            case 'B':
                LastNaturalStepId = stepId;
                break;
            default:
                break;
        }
    }

    public void InitFromServer(string lastStep,string lastThemeStep, string lastNaturalStep)
    {

        // Each empty argument leaves its current value, so the server can update only some of the
        // ids.
        if (!string.IsNullOrEmpty(lastStep))
            LastStepId = lastStep;

        if (!string.IsNullOrEmpty(lastThemeStep))
            LastThemeStepId = lastThemeStep;
        if (!string.IsNullOrEmpty(lastNaturalStep))
            LastNaturalStepId = lastNaturalStep;

    }

    public void SetArchiveTopicSaveTime(ArchiveTopic topic)
    {

        RecordSave.SetArchiveTopicSaveTime(topic);

    }


    public void SetArchiveStepSaveTime(ArchiveTopicStep step)
    {

        RecordSave.SetArchiveStepSaveTime(step);
    }
}
