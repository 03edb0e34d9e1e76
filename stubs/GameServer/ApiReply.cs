// Stands in for the game's server: the body written back for one request.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameServer
{
    /// <summary>
    /// Replies are plain JSON {"status", "msg", "data"}: the game reads them with MiniJSON after
    /// CmdRequestData.Decode has turned "\uXXXX" into characters, so quotes must be escaped as \"
    /// (the relaxed encoder) and never as \u0022.
    /// </summary>
    public class ApiReply
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public int Status = 200;
        public byte[] Body;
        public string ContentType;
        public string Summary;

        public static ApiReply Ok(object data)
        {
            return Json(new { status = 1, msg = "ok", data = data }, "ok");
        }

        /// <summary>The failure every parser handles: status 0, and a data object with a code.</summary>
        public static ApiReply Fail(string msg)
        {
            return Json(new { status = 0, msg = msg, data = new { code = "fail" } }, "fail: " + msg);
        }

        public static ApiReply Json(object value, string summary)
        {
            return new ApiReply { Body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value, Options)), ContentType = "application/json; charset=utf-8", Summary = summary };
        }

        /// <summary>A file the server doesn't hold: no body a download could keep.</summary>
        public static ApiReply NotFound(string path)
        {
            return new ApiReply { Status = 404, Body = new byte[0], ContentType = "text/plain", Summary = "not found: " + path };
        }

        public static ApiReply Bytes(byte[] body, string contentType)
        {
            return new ApiReply { Body = body, ContentType = contentType, Summary = body.Length + " bytes" };
        }
    }
}
