namespace UnityFramework
{
    /// <summary>
    /// Stage of an AssetItem as ResourcesManager sets it: NONE until loading starts, LOAD while it
    /// runs, then LOAD_DONE (the objects are in AssetObjectDic) or LOAD_FAIL (the bundle could not
    /// be opened). The finish callbacks run at LOAD_DONE or LOAD_FAIL.
    /// </summary>
    public enum EASSETSTAGE
    {
        NONE,
        LOAD,
        LOAD_DONE,
        LOAD_FAIL,

        LOADED = LOAD_DONE,
        DONE = LOAD_DONE,
    }
}
