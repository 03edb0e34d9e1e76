using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Reads the XML content at start: the word cards, then the courses with their topics and steps,
/// which go to ProxyLesson, then the parent lock's shapes. A file that is missing or malformed is
/// logged and its content left empty.
/// </summary>
public class XmlManager
{
    private static XmlManager _instance;
    public static XmlManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new XmlManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// &lt;words&gt; of &lt;word id wordCard knowledgePoint resource keyLetter keyLetterIndex
    /// letterPrefab letterSplit wordSplit/&gt;; lists are joined with '|'.
    /// </summary>
    private const string WORD_FILE = "data/word.xml";
    /// <summary>
    /// &lt;lesson&gt; of &lt;course id type title&gt; of &lt;topic id stepType title mainTitle
    /// subTitle developing&gt; of &lt;step id type bundle prefab resources words partSubjectNum
    /// remarks/&gt;, in play order.
    /// </summary>
    private const string LESSON_FILE = "data/lesson.xml";

    /// <summary>
    /// 家长锁的图形题库，读自 Resources 的 data/shape
    /// </summary>
    public ShapeXToData ShapeData { get; private set; }

    /// <summary>
    /// progress gets the part done, from 0 to 1, after each file.
    /// </summary>
    public IEnumerator WaitParseXml(Callback<float> progress)
    {
        ProxyLesson.Instance.wordsDic = new Dictionary<string, WordCardData>();
        yield return LoadXml(WORD_FILE, ParseWords);
        progress?.Invoke(1 / 3f);

        yield return LoadXml(LESSON_FILE, ParseLesson);
        progress?.Invoke(2 / 3f);

        ShapeData = new ShapeXToData();
        progress?.Invoke(1f);
    }

    /// <summary>
    /// Streaming assets may sit inside the package, so they are read through UnityWebRequest as
    /// ConfigManager does.
    /// </summary>
    private IEnumerator LoadXml(string fileName, Callback<XmlDocument> parse)
    {
        UnityWebRequest request = UnityWebRequest.Get(Application.streamingAssetsPath + "/" + fileName);
        yield return request.SendWebRequest();
        if (!string.IsNullOrEmpty(request.error))
        {
            Debug.LogError("读取配置失败 " + fileName + " : " + request.error);
            yield break;
        }
        try
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(request.downloadHandler.text);
            parse(xml);
        }
        catch (Exception e)
        {
            Debug.LogError("解析配置失败 " + fileName + " : " + e);
        }
    }

    private void ParseWords(XmlDocument xml)
    {
        Dictionary<string, WordCardData> words = new Dictionary<string, WordCardData>();
        foreach (XmlElement node in xml.DocumentElement.SelectNodes("word"))
        {
            WordCardData word = new WordCardData();
            word.Id = node.GetAttribute("id");
            word.WordCard = node.GetAttribute("wordCard");
            word.KnowledgePoint = node.GetAttribute("knowledgePoint");
            word.ABResourceName = node.GetAttribute("resource");
            word.KeyLetter = Split(node.GetAttribute("keyLetter"));
            word.KeyLetterIndex = node.HasAttribute("keyLetterIndex") ? int.Parse(node.GetAttribute("keyLetterIndex")) : 0;
            word.LetterPrefab = node.GetAttribute("letterPrefab");
            word.LetterSplit = Split(node.GetAttribute("letterSplit"));
            word.WordSplit = Split(node.GetAttribute("wordSplit"));
            word.PatternType = ProxyLesson.CheckWordPatternType(word.WordCard);
            words.Add(word.Id, word);
        }
        ProxyLesson.Instance.wordsDic = words;
    }

    private void ParseLesson(XmlDocument xml)
    {
        List<CoursesData> courses = new List<CoursesData>();
        List<TopicData> topics = new List<TopicData>();
        List<TopicStepData> steps = new List<TopicStepData>();
        foreach (XmlElement courseNode in xml.DocumentElement.SelectNodes("course"))
        {
            CoursesData course = new CoursesData();
            course.Id = courseNode.GetAttribute("id");
            course.Title = courseNode.GetAttribute("title");
            course.CoursesType = (ECOURSES_TYPE)Enum.Parse(typeof(ECOURSES_TYPE), courseNode.GetAttribute("type"));
            List<string> topicIds = new List<string>();
            foreach (XmlElement topicNode in courseNode.SelectNodes("topic"))
            {
                TopicData topic = new TopicData();
                topic.Id = topicNode.GetAttribute("id");
                topic.StepType = (STEP_TYPE)Enum.Parse(typeof(STEP_TYPE), topicNode.GetAttribute("stepType"));
                topic.Title = topicNode.GetAttribute("title");
                topic.MainTitle = topicNode.GetAttribute("mainTitle");
                topic.SubTitle = topicNode.GetAttribute("subTitle");
                topic.Developing = topicNode.GetAttribute("developing") == "true";
                List<string> stepIds = new List<string>();
                foreach (XmlElement stepNode in topicNode.SelectNodes("step"))
                {
                    TopicStepData step = new TopicStepData();
                    step.Id = stepNode.GetAttribute("id");
                    step.Type = (ETOPICSTEP_TYPE)Enum.Parse(typeof(ETOPICSTEP_TYPE), stepNode.GetAttribute("type"));
                    step.BelongTopicId = topic.Id;
                    step.BelongCourseId = course.Id;
                    step.AssetBundleName = stepNode.GetAttribute("bundle");
                    step.PrefabName = stepNode.GetAttribute("prefab");
                    step.ResourceNames = Split(stepNode.GetAttribute("resources"));
                    step.strContainWords = stepNode.GetAttribute("words");
                    step.PartSubjectNum = Array.ConvertAll(Split(stepNode.GetAttribute("partSubjectNum")), int.Parse);
                    step.Remarks = stepNode.GetAttribute("remarks");
                    stepIds.Add(step.Id);
                    steps.Add(step);
                }
                topic.IncludeStepIds = stepIds.ToArray();
                topicIds.Add(topic.Id);
                topics.Add(topic);
            }
            course.IncludeTopicIds = topicIds.ToArray();
            courses.Add(course);
        }
        ProxyLesson.Instance.InitCoureseTopic(courses, topics, steps);
    }

    private static string[] Split(string value)
    {
        if (string.IsNullOrEmpty(value))
            return new string[0];
        return value.Split('|');
    }
}
