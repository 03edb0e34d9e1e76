/*
 * Maps topic ids to card sprites and moves one shared highlight object between topic items. Awake
 * builds the map from the names of the sprites assigned in allCardSprites.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class LessonChooseRes: MonoBehaviour
{
    private Dictionary<string, Sprite> _topicId2Sprite;
    
    public Sprite[] allCardSprites;
    
    public GameObject highLightAnim;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// The key is the first two dash-separated parts of the sprite name, so "C1-T3-big" becomes
    /// "C1-T3". Names with no dash are skipped, and when two sprites share a key the first one
    /// wins.
    /// </summary>
    void Init()
    {
        _topicId2Sprite = new Dictionary<string, Sprite>();
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < allCardSprites.Length; i++)
        {
            string[] strs = allCardSprites[i].name.Split('-');
            if (strs.Length >= 2)
            {
                sb.Clear();
                sb.Append(strs[0]).Append("-").Append(strs[1]);
                if (!_topicId2Sprite.ContainsKey(sb.ToString()))
                {
                    _topicId2Sprite.Add(sb.ToString(), allCardSprites[i]);
                }
            }
        }
    }

    /// <summary>
    /// Returns null when no sprite has that topic id.
    /// </summary>
    public Sprite GetCardSprite(string topicId)
    {
        if (_topicId2Sprite.ContainsKey(topicId))
        {
            return _topicId2Sprite[topicId];
        }

        return null;
    }
    
    /// <summary>
    /// A single highlight instance is reparented under the given item, which takes it away from any
    /// item highlighted before.
    /// </summary>
    public void HighLightTopic(TopicItem item)
    {
        highLightAnim.transform.SetParent(item.transform);
        highLightAnim.transform.position = item.intoBtn.transform.position;
        highLightAnim.SetActive(true);
    }
    
    public void HideHighLight()
    {
        highLightAnim.SetActive(false);
    }
}
