using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheGameStartsThroughPrivacyAndGuestLoginToTheMainMenu()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener server = GameServer.Program.Start(port, null);
        try
        {
            // The copy under persistent data wins over the shipped config: it names the test's port.
            string dir = Path.Combine(Application.persistentDataPath, Define_Path.Platform);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, Define_Path.config_name),
                "{\"buildWidth\":\"1920\",\"buildHeight\":\"1080\",\"HttpURLHead\":\"http://127.0.0.1:" + port + "/xyyApp/?\",\"pingIPAddress\":\"127.0.0.1\"}");

            new GameObject("Client").AddComponent<Client>();
            bool agreed = false;
            bool launched = RunUntil(() =>
            {
                GameObject agree = agreed ? null : GameObject.Find("AgreeBtn");
                if (agree != null)
                {
                    agree.GetComponent<Button>().onClick.Invoke();
                    agreed = true;
                }
                return Log.Exists(line => line.Contains("启动流程完毕"));
            }, 120);

            Assert.True(launched, "the start did not finish: " + string.Join(" | ", Log));
            Assert.True(agreed);
            Assert.Contains("隐私协议弹窗流程结束", Log);
            Assert.Contains("登录页流程结束", Log);
            Assert.True(UIManager.Instance.IsOpen(EUITYPE.MainMenu));
            Assert.Empty(Errors);
        }
        finally
        {
            server.Stop();
        }
    }
}
