/*
 * Keeps learning progress as one shared in-memory Hashtable that maps topic ids to step ids and
 * course ids to topic ids. The table is loaded lazily from a JSON string in PlayerPrefs on the
 * first get or set. Changes persist only when SaveLearnRecordPrefs runs. Because topic and course
 * entries share one table, a course id equal to a topic id refers to the same entry.
 */
using UnityEngine;

public class LocalLearningRecord
{
    private static LocalLearningRecord _instance = null;
    public static LocalLearningRecord Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LocalLearningRecord();
            }
            return _instance;
        }
    }

    private System.Collections.Hashtable _localLearnRecord = null;

    /// <summary>
    /// Returns the stored value as a string, or an empty string when the id has no entry.
    /// </summary>
    public string GetTopicRecord(string topicId)
    {
        string result = string.Empty;
        if (_localLearnRecord == null)
        {
            _localLearnRecord = GetLearnRecordPrefs();
        }
        if (_localLearnRecord.ContainsKey(topicId))
        {
            result = _localLearnRecord[topicId].ToString();
        }
        return result;
    }

    public string GetCourseRecord(string courseId)
    {
        string result = string.Empty;
        if (_localLearnRecord == null)
        {
            _localLearnRecord = GetLearnRecordPrefs();
        }
        if (_localLearnRecord.ContainsKey(courseId))
        {
            result = _localLearnRecord[courseId].ToString();
        }
        return result;
    }

    /// <summary>
    /// Changes only the in-memory table; nothing is written until SaveLearnRecordPrefs is called.
    /// </summary>
    public void SetTopicRecord(string topicId, string stepId)
    {
        if (_localLearnRecord == null)
        {
            _localLearnRecord = GetLearnRecordPrefs();
        }
        if (_localLearnRecord.ContainsKey(topicId))
        {
            _localLearnRecord[topicId] = stepId;
        }
        else
        {
            _localLearnRecord.Add(topicId, stepId);
        }
    }

    public void SetCourseRecord(string courseId, string topicId)
    {
        if (_localLearnRecord == null)
        {
            _localLearnRecord = GetLearnRecordPrefs();
        }
        if (_localLearnRecord.ContainsKey(courseId))
        {
            _localLearnRecord[courseId] = topicId;
        }
        else
        {
            _localLearnRecord.Add(courseId, topicId);
        }
    }

    /// <summary>
    /// A missing key, an empty string, or JSON that does not decode to a Hashtable all give an
    /// empty table, so callers never get null.
    /// </summary>
    private System.Collections.Hashtable GetLearnRecordPrefs()
    {
        string jsonStr = string.Empty;
        if (PlayerPrefs.HasKey("local_learn_record"))
        {
            jsonStr = PlayerPrefs.GetString("local_learn_record");
        }
        System.Collections.Hashtable hashTable = null;
        if (!string.IsNullOrEmpty(jsonStr))
        {
            hashTable = MiniJSON.jsonDecode(jsonStr) as System.Collections.Hashtable;
        }
        if (hashTable == null)
        {
            hashTable = new System.Collections.Hashtable();
        }
        return hashTable;
    }

    //保存本地存储
    public void SaveLearnRecordPrefs()
    {
        // If nothing was ever read or set, the table was never loaded, and the stored record is
        // left untouched.
        if(_localLearnRecord == null)
        {
            return;
        }
        PlayerPrefs.SetString("local_learn_record", MiniJSON.jsonEncode(_localLearnRecord));
        PlayerPrefs.Save();
    }

    void OnDestroy()
    {
        //退出游戏
        SaveLearnRecordPrefs();
    }
    
}
