/*
 * Holds one topic's id, its save time, and its step records keyed by step id. It converts them to
 * and from a Hashtable with the keys topicid, savetime and steps, where steps is an ArrayList of
 * StepSaveRecord Hashtables.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class TopicSaveRecord
{
	public string Id{ get ; set;}

	public int SaveTime;

	public Dictionary<string,StepSaveRecord> StepsDic;

	public TopicSaveRecord(Hashtable hashtable)
	{

		// Created before SetArchive, which writes into it.
		StepsDic = new Dictionary<string, StepSaveRecord> ();

		SetArchive (hashtable);

	}

	public TopicSaveRecord(string id,int saveTime)
	{

		Id = id;

		SaveTime = saveTime;

		StepsDic = new Dictionary<string, StepSaveRecord> ();

	}

	public Hashtable GetArchive()
	{

		Hashtable hashtable = new Hashtable ();

		hashtable.Add ("topicid", Id);

		hashtable.Add ("savetime", SaveTime);

		ArrayList stepsArrayList = new ArrayList ();

		if (StepsDic != null && StepsDic.Count > 0) {

			StepSaveRecord[] stepRecords = StepsDic.Values.ToArray ();

			for (int i = 0; i < stepRecords.Length; i++) {

				Hashtable ht = stepRecords [i].GetArchive ();

				stepsArrayList.Add (ht);

			}


		}

		hashtable.Add ("steps", stepsArrayList);

		return hashtable;

	}

	public void SetArchive(Hashtable hashtable)
	{

		if (hashtable == null)
			return;

		Id = HashtableUnity.GetSafeStringValue (hashtable, "topicid", "");

		SaveTime = HashtableUnity.GetSafeIntValue (hashtable, "savetime", 0);

		ArrayList stepList = HashtableUnity.GetSafeArrayListValue (hashtable, "steps", null);

		// Loaded steps are merged into StepsDic without clearing it, and a repeated step id keeps
		// the later record.
		if (stepList != null) {

			for (int i = 0; i < stepList.Count; i++) {

				StepSaveRecord record = new StepSaveRecord (stepList [i] as Hashtable);

				StepsDic [record.Id] = record;

			}

		}

	}


}
