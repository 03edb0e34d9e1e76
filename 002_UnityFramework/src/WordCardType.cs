/// <summary>
/// 词卡类型：字母、单词、句子（Util.GetWordCardType 判断）。Word is WordCard under the name two
/// parts use.
/// </summary>
public enum WordCardType
{
    WordCard,
    Sentence,
    Letter,

    Word = WordCard,
}

/// <summary>
/// 词卡内容的句型：单词或句子（ProxyLesson.CheckWordPatternType 判断）
/// </summary>
public enum EWORDCARD_PATTERN_TYPE
{
    Word,
    Sentence,
}

/// <summary>
/// 拼读方式：单个字母、拼单词、拼句子
/// </summary>
public enum SpellType
{
    SingleSpell,
    WordSpell,
    SentenceSpell,
}
