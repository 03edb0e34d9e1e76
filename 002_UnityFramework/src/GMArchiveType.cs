/// <summary>
/// GM 存档面板里一行的层级：课程、单元、环节
/// </summary>
public enum GMArchiveType
{
    Course,
    Topic,
    Step,
}

/// <summary>
/// GM 存档面板里一行的进度：未通过、部分通过、通过
/// </summary>
public enum GMArchiveProcess
{
    NoPass,
    PartPass,
    Pass,
}
