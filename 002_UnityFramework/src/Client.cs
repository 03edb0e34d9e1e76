using System.Collections;
using UnityEngine;
using UnityFramework;

/// <summary>
/// The scene's one script: holds the client mode and starts the managers in the order the game
/// needs them (config first, since the device manager reads its ping address), then GameManager.
/// </summary>
public class Client : MonoBehaviour
{
    public enum ClientMode
    {
        Production,
        Release,
    }

    public static Client Instance { get; private set; }
    public ClientMode mode = ClientMode.Release;

    private void Awake()
    {
        Instance = this;
    }

    private IEnumerator Start()
    {
        yield return ConfigManager.Instance.Init();
        DeviceManager.Instance.CheckNetworkState();
        yield return GameManager.Instance.Init();
    }
}
