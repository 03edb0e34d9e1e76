namespace UnityFramework
{
    /// <summary>
    /// State of an HttpHandle: wait (queued, set by HttpAction and the constructor), prepare
    /// (started on its thread), loading (response arriving), then success or fail.
    /// </summary>
    public enum EHTTPHANDLESTATE
    {
        wait,
        prepare,
        loading,
        success,
        fail,

        Succeed = success,
        Error = fail,
    }

    /// <summary>
    /// What NetworkManager does with an HttpHandle: read the reply as a string, post form values,
    /// or download into Path/FileName.
    /// </summary>
    public enum EHTTPACTIONHANDLETYPE
    {
        GetStringValue,
        Post,
        LoadFile,

        POST = Post,
        DOWNLOAD = LoadFile,
    }
}
