/*
 * Tracks the latest save time for each topic and for each step inside it, keyed by topic id. This
 * tree is converted to and from ArrayLists of Hashtables through TopicSaveRecord. The update
 * methods only raise a stored time, never lower it, and topics unknown to ProxyLesson are dropped
 * on load.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class ArchiveRecordSave
{

	public Dictionary<string,TopicSaveRecord> topicSaveDic{ get; private set;}

	public ArchiveRecordSave()
	{

		topicSaveDic = new Dictionary<string, TopicSaveRecord> ();

	}

	public ArchiveRecordSave(ArrayList arrayList)
	{

		topicSaveDic = new Dictionary<string, TopicSaveRecord> ();

		SetArchive (arrayList);

	}

	public ArrayList GetArchive()
	{

		TopicSaveRecord[] topicRecordArr = topicSaveDic.Values.ToArray();

		ArrayList arrayList = new ArrayList ();

		for (int i = 0; i < topicRecordArr.Length; i++) {

			arrayList.Add (topicRecordArr [i].GetArchive());

		}

		return arrayList;

	}

	public void SetArchive(ArrayList arrayList)
	{

		if (arrayList == null)
			return;

		// A null list returned early above and keeps the old entries. Otherwise all entries are
		// replaced, and a repeated topic id keeps the later record.
		topicSaveDic.Clear ();

		for (int i = 0; i < arrayList.Count; i++) {

			TopicSaveRecord record = new TopicSaveRecord (arrayList [i] as Hashtable);

			if (ProxyLesson.Instance.GetTopicById (record.Id) != null) {

				topicSaveDic[record.Id] = record;

			}
			
		}

	}

	public void SetArchiveTopicSaveTime(ArchiveTopic topic)
	{

		if (topic == null)
			return;

		TopicSaveRecord topicRecord = null;

		topicSaveDic.TryGetValue (topic.TopicId, out topicRecord);

		if (topicRecord != null) {

			// Keeps the larger value: a stored 120 against an incoming 100 stays 120.
			if(topic.SaveDate > topicRecord.SaveTime)
				topicRecord.SaveTime = topic.SaveDate;

		} else {

			topicRecord = new TopicSaveRecord (topic.TopicId, topic.SaveDate);

			topicSaveDic[topic.TopicId] = topicRecord;

		}

	}

	public void SetArchiveStepSaveTime(ArchiveTopicStep step)
	{

		if (step == null)
			return;

		// The step's topic comes from lesson data; steps unknown there are ignored.
		TopicStepData stepData = ProxyLesson.Instance.GetStepById (step.Id);

		if (stepData == null)
			return;
		
		string topicId = stepData.BelongTopicId;

		TopicSaveRecord topicRecord = null;

		topicSaveDic.TryGetValue (topicId, out topicRecord);

		if (topicRecord == null) {

			// A topic first seen through one of its steps starts with save time 0.
			topicRecord = new TopicSaveRecord (topicId, 0);

			topicSaveDic [topicId] = topicRecord;

		}

		StepSaveRecord stepRecord = null;

		topicRecord.StepsDic.TryGetValue (step.Id, out stepRecord);

		if (stepRecord != null) {

			if(step.SaveDate > stepRecord.SaveTime)
				stepRecord.SaveTime = step.SaveDate;

		} else 
		{

			stepRecord = new StepSaveRecord (step.Id, step.SaveDate);

			topicRecord.StepsDic [step.Id] = stepRecord;

		}

	}

}
