// Stands in for the game's server: one stored account, guest or signed in.
using System.Collections.Generic;

namespace GameServer
{
    /// <summary>
    /// Records are kept as the game sent them: a step record under its step id with the fields of
    /// info/setRecord, a topic record under its topic id with the fields of info/setTopicRecord.
    /// There is no paid flag: nothing here can make an account paid.
    /// </summary>
    public class Account
    {
        public string Uid;
        public bool Guest;
        public string DeviceId = "";
        public string LoginMode = "";
        public string LoginName = "";
        public string PAuth = "";
        public string Nick = "";
        public string Birthday = "";
        public string Sex = "1";
        public string UserIcon = "1";
        /// <summary>The mobile number bound by a text message's code ("" none).</summary>
        public string Mobile = "";
        /// <summary>The number, code and send time (UTC ticks) of the last text message's code not used up ("13800000000:123456:639…").</summary>
        public string SentCode = "";
        public string HeadDress = "1";
        public int Privacy = 1;
        public int Coins;
        public int WordNum;
        public int SentenceNum;
        public bool FirstShareBonusGot;
        /// <summary>Head wear owned: bought with coins or given with a level.</summary>
        public List<string> HaveHeadDress = new List<string>();
        /// <summary>The day the daily tasks below were done and claimed on ("yyyy-MM-dd").</summary>
        public string TaskDay = "";
        /// <summary>A task's type for each report that does it.</summary>
        public List<string> TasksDone = new List<string>();
        public List<string> TasksClaimed = new List<string>();
        public List<int> LevelsClaimed = new List<int>();
        public List<string> BonusTopics = new List<string>();
        public Dictionary<string, Dictionary<string, string>> Steps = new Dictionary<string, Dictionary<string, string>>();
        public Dictionary<string, Dictionary<string, string>> Topics = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>Uploaded answer recordings, base64 by file name.</summary>
        public Dictionary<string, string> Audio = new Dictionary<string, string>();
    }
}
