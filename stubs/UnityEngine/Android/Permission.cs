// Stand-in for the Unity engine: UnityEngine.Android.Permission, Android's runtime permissions.
// The devices here are stand-ins, so every permission counts as granted and a request asks nothing.
namespace UnityEngine.Android
{
    public struct Permission
    {
        public static bool HasUserAuthorizedPermission(string permission)
        {
            return true;
        }

        public static void RequestUserPermission(string permission)
        {
        }
    }
}
