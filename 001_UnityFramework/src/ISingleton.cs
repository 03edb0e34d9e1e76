namespace UnityFramework
{
    /// <summary>
    /// A singleton that is set up once, right after it is created.
    /// </summary>
    public interface ISingleton
    {
        void OnSingletonInit();
    }
}
