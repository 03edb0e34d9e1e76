/// <summary>
/// The word-card type of a text, as an extension of string.
/// </summary>
public static class WordCardTypeExtension
{
    /// <summary>
    /// Letter, word card or sentence, as Util.GetWordCardType tells from the text.
    /// </summary>
    public static WordCardType GetWordCardType(this string wordCard)
    {
        return Util.GetWordCardType(wordCard);
    }
}
