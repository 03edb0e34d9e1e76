/*
 * Keeps a topic and a set of its steps, keyed by step id. The constructor hooks ReleaseCallback
 * into the topic through GetCurrentArchive, so disposing the topic empties this holder.
 */
using System.Collections.Generic;



public class TopicUpLoadFailCatch
{

    public string TopicId;

    public ArchiveTopic archiveTopic;

    public Dictionary<string, ArchiveTopicStep> stepDic;

    public TopicUpLoadFailCatch(ArchiveTopic topic,List<ArchiveTopicStep> steps)
    {

        // A null topic leaves every field null.
        if(topic == null) return ;

        TopicId = topic.TopicId;

        archiveTopic = topic.GetCurrentArchive(ReleaseCallback);

        stepDic = new Dictionary<string, ArchiveTopicStep>();

        if (steps != null)
        {
            for (int i = 0; i < steps.Count; i++)
            {
                if (steps[i] != null)
                {
                    // Dictionary.Add throws ArgumentException if two steps share an Id.
                    stepDic.Add(steps[i].Id, steps[i]);
                }
            }
        }

    }

    private void ReleaseCallback()
    {

        TopicId = "";

        archiveTopic = null;

        stepDic.Clear();

    }


}
