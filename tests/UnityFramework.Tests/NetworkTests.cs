/*
 * Checks that a request handed to the network manager ends in its callback. A one-shot local
 * listener answers with a body that echoes the request path. A port with no listener should give a
 * failed handle.
 */
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityFramework;
using Xunit;

public class NetworkTests : GameTest
{
    private HttpHandle Request(string url)
    {
        // Only the callback sets this, so RunUntil waits for it and the test fails with "no
        // callback" if it stays null.
        HttpHandle received = null;
        HttpHandle handle = NetworkManager.HttpStrAction(url, h => received = h);
        NetworkManager.Instance.HttpAction(handle);
        Assert.True(RunUntil(() => received != null, 20), "no callback");
        return received;
    }

    [Fact]
    public void ARequestReachesItsCallbackWithTheBody()
    {
        int port = FreePort();
        using HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(() =>
        {
            // GetContext blocks until the first request arrives, so this listener serves exactly
            // one request.
            HttpListenerContext context = listener.GetContext();
            // AbsolutePath drops the query, so a request for /api/?a=1 is answered with path
            // /api/.
            byte[] body = Encoding.UTF8.GetBytes("{\"status\":1,\"path\":\"" + context.Request.Url.AbsolutePath + "\"}");
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        });

        HttpHandle handle = Request("http://127.0.0.1:" + port + "/api/?a=1");

        Assert.Equal(EHTTPHANDLESTATE.success, handle.State);
        Assert.Equal("{\"status\":1,\"path\":\"/api/\"}", handle.Result);
    }

    [Fact]
    public void ARefusedConnectionReachesTheCallbackAsFailed()
    {
        // No listener is started on this port, so the connection is refused.
        HttpHandle handle = Request("http://127.0.0.1:" + FreePort() + "/api/");

        Assert.Equal(EHTTPHANDLESTATE.fail, handle.State);
    }
}
