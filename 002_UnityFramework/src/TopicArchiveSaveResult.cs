/*
 * Plain holder that pairs a topic archive and its step list with separate flags for the local and
 * server save outcomes, both false until set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 专辑存档保存返回的结果数据结构
/// </summary>
public class TopicArchiveSaveResult
{
    public ArchiveTopic archiveTopic;
    public List<ArchiveTopicStep> archiveStepList;
    public bool localResult;
    public bool serverResult;

    public TopicArchiveSaveResult(ArchiveTopic topic, List<ArchiveTopicStep> stepList)
    {
        archiveTopic = topic;
        archiveStepList = stepList;
    }
}
