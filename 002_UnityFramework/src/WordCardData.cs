/// <summary>
/// 词卡数据：一个单词、句子或字母，以及它的资源名和拼读、书写用到的拆分
/// </summary>
public class WordCardData
{
    public string Id;
    /// <summary>
    /// The card text; an underscore stands for a space (WordData shows it as one).
    /// </summary>
    public string WordCard;
    public string KnowledgePoint;
    /// <summary>
    /// Bundle and asset stem of the card's picture and sounds ("wordcard/" + name).
    /// </summary>
    public string ABResourceName;
    /// <summary>
    /// The card's letters; KeyLetterIndex picks the one a single-letter spelling asks for.
    /// </summary>
    public string[] KeyLetter;
    public int KeyLetterIndex;
    /// <summary>
    /// Prefab of the letter to trace in Write with me.
    /// </summary>
    public string LetterPrefab;
    /// <summary>
    /// Letter groups picked one by one when spelling a word.
    /// </summary>
    public string[] LetterSplit;
    /// <summary>
    /// Words picked one by one when spelling a sentence.
    /// </summary>
    public string[] WordSplit;
    public EWORDCARD_PATTERN_TYPE PatternType;
}
