/// <summary>
/// 题目部分类型
/// </summary>
public enum PART_TYPE
{
    Say,
    Play,
    Picture2Sound,
    Sound2Picture,
    SoundLaw2PicturePart,
}
