// Stand-in for the Unity engine: QualitySettings, plain values.
namespace UnityEngine
{
    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
    }
}
