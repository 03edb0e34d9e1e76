/*
 * Holds one step's id and save time and converts them to and from a Hashtable with the keys stepid
 * and savetime; a null Hashtable leaves Id null and SaveTime 0.
 */
using System.Collections;


public class StepSaveRecord
{

	public string Id{ get ; private set;}

	public int SaveTime;

	public StepSaveRecord()
	{



	}

	public StepSaveRecord(Hashtable hashtable)
	{

		SetArchive (hashtable);

	}

	public StepSaveRecord(string id,int saveTime)
	{

		Id = id;

		SaveTime = saveTime;

	}

	public void SetArchive(Hashtable hashtable)
	{

		if (hashtable == null)
			return;

		Id = HashtableUnity.GetSafeStringValue (hashtable, "stepid", "");

		SaveTime = HashtableUnity.GetSafeIntValue (hashtable, "savetime", 0);

	}

	public Hashtable GetArchive()
	{

		Hashtable hashtable = new Hashtable ();

		hashtable.Add ("stepid", Id);

		hashtable.Add ("savetime", SaveTime);

		return hashtable;

	}

}
