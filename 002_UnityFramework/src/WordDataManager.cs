using System.Collections.Generic;

/// <summary>
/// Keeps one WordData per word card, so the questions of a step share a word's loaded picture and
/// sounds.
/// </summary>
public class WordDataManager
{
    private static WordDataManager _instance;
    public static WordDataManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new WordDataManager();
            }
            return _instance;
        }
    }

    private Dictionary<string, WordData> _wordDatas = new Dictionary<string, WordData>();

    public WordData GetWordData(WordCardData data)
    {
        WordData wordData;
        if (!_wordDatas.TryGetValue(data.Id, out wordData))
        {
            wordData = new WordData(data);
            _wordDatas.Add(data.Id, wordData);
        }
        return wordData;
    }

    /// <summary>
    /// Releases every word's assets and forgets them.
    /// </summary>
    public void Clear()
    {
        foreach (var pair in _wordDatas)
        {
            pair.Value.Dispose();
        }
        _wordDatas.Clear();
    }
}
