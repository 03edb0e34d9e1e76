/// <summary>
/// 课程类型：主题课、自然拼读
/// </summary>
public enum ECOURSES_TYPE
{
    Main,
    Spell,
}

/// <summary>
/// 单元类型：普通课、体验课、复习课。The lesson data names Normal, Experience or Review; the other
/// names are the same values under the names some screens and steps use.
/// </summary>
public enum STEP_TYPE
{
    Normal = 0,
    Experience = 1,
    Review = 2,

    MainLesson = Normal,
    Study = Normal,
    Adventure = Normal,
    Common = Normal,
}

/// <summary>
/// 单元里环节的类型。The number is what the server stores for a step (ArchiveDAO, TaskData).
/// </summary>
public enum ETOPICSTEP_TYPE
{
    FunAnimation = 0,
    Classroom = 1,
    SayWithMe = 2,
    PlayWithMe = 3,
    WriteWithMe = 4,
    SpellWithMe = 5,
    PracticeStep = 6,
    ReStudy = 7,
    ReviewStep = 8,
    Expand = 9,
}
