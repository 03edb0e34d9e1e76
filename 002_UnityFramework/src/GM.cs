/*
 * Lazily created singleton that holds a debug flag, which isDirectIntoStep returns as well, and
 * opens the GM screen through UIManager in Show.
 */
using UnityEngine;
using UnityFramework;
public class GM:ISingleton
{
    public bool isDebug = false;

    public bool isDirectIntoStep
    {
        get
        {
            return isDebug;
        }
    }

    private static GM _instance;
    public static GM Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GM();
                _instance.OnSingletonInit();
            }
            return _instance;
        }
    }
    public void OnSingletonInit()
    {

    }
    private UIGM uigm;
    public void Show()
    {
        UIManager.Instance.OpenUI(EUITYPE.GM);
    }
}
