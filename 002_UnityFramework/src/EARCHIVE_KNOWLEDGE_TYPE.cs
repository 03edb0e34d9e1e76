/// <summary>
/// 知识点类型：听、说、读、写。The number is the ":n" suffix of a word in a step's word list and
/// what the server stores for an answer.
/// </summary>
public enum EARCHIVE_KNOWLEDGE_TYPE
{
    None = 0,
    Listen = 1,
    Speak = 2,
    Read = 3,
    Write = 4,
}
