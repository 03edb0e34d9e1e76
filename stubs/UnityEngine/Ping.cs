// Stand-in for the Unity engine: Ping, a real ICMP echo through .NET on a background task. As in
// Unity, isDone turns true when a reply arrives (time is then the round trip in ms); an
// unanswered ping stays not done.
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class Ping
    {
        private volatile bool _done;
        private volatile int _time = -1;

        public string ip { get; private set; }
        public bool isDone { get { return _done; } }
        public int time { get { return _time; } }

        public Ping(string address)
        {
            ip = address;
            Task.Run(async () =>
            {
                try
                {
                    using (System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping())
                    {
                        PingReply reply = await ping.SendPingAsync(address, 5000);
                        if (reply.Status == IPStatus.Success)
                        {
                            _time = (int)reply.RoundtripTime;
                            _done = true;
                        }
                    }
                }
                catch (PingException)
                {
                }
            });
        }

        public void DestroyPing() { }
    }
}
