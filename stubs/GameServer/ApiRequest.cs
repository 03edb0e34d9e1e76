// Stands in for the game's server: one request as the game's HttpHandle sends it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// The game puts r, m, ac, v and client in the query ("xyyApp/?&amp;r=api&amp;m=info&amp;ac=...")
    /// and posts "key=value&amp;..." with each value escaped byte by byte ("%41%42"), most of them
    /// AES-encrypted first. Values are unescaped here; Secret also decrypts.
    /// </summary>
    public class ApiRequest
    {
        public string Path;
        public string Host;
        public string AppVersion;
        public Dictionary<string, string> Query;
        public Dictionary<string, string> Form;

        /// <summary>"m/ac" for an api request, else the path.</summary>
        public string Name
        {
            get { return Query.ContainsKey("ac") ? Query.GetValueOrDefault("m") + "/" + Query["ac"] : Path; }
        }

        public static ApiRequest Read(HttpListenerRequest http)
        {
            ApiRequest request = new ApiRequest();
            request.Path = http.Url.AbsolutePath;
            request.Host = http.Url.Authority;
            request.AppVersion = http.Headers["App-Version"];
            request.Query = Split(http.Url.Query.TrimStart('?'));
            using (StreamReader reader = new StreamReader(http.InputStream, Encoding.UTF8))
            {
                request.Form = Split(reader.ReadToEnd());
            }
            return request;
        }

        /// <summary>
        /// Values are unescaped without turning '+' into a space, since the game never escapes
        /// its raw values (a base64 '+' arrives as "%2b").
        /// </summary>
        private static Dictionary<string, string> Split(string text)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                values[key] = Uri.UnescapeDataString(value);
            }
            return values;
        }

        /// <summary>A value sent with CmdRequestData.Encode only (login), or raw; "" when absent.</summary>
        public string Plain(string key)
        {
            return Form.GetValueOrDefault(key, "");
        }

        /// <summary>A value sent with AESEncryptAndEncode; "" when absent or empty.</summary>
        public string Secret(string key)
        {
            return RequestCipher.Decrypt(Plain(key));
        }
    }
}
