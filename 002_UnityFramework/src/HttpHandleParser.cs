using System.Collections;
using System.Text;
using System.Text.RegularExpressions;

public class HttpHandleParser
{
    /// <summary>
    /// The cast to object selects the object overload instead of recursing into this one. It can
    /// return true with hash null when data is not a Hashtable.
    /// </summary>
    public static bool TryGetResult(string sourceData, out Hashtable hash)
    {
        object valueObj = null;
        hash = null;
        var temp = TryGetResult((object)sourceData, out valueObj);
        if (temp)
        {
            hash = valueObj as Hashtable;
        }
        return temp;
    }

    public static bool TryGetResult(object sourceData, out ArrayList list)
    {
        object valueObj = null;
        list = null;
        var temp = TryGetResult(sourceData, out valueObj);
        if (temp)
        {
            list = valueObj as ArrayList;
        }
        return temp;
    }

    /// <summary>
    /// Success needs status == 1 and a "data" key. Any other status logs the code and msg and
    /// returns false. A top level that is not a Hashtable returns false without logging. Any
    /// exception, such as a non-string sourceData or a non-numeric status, is logged and gives
    /// false.
    /// </summary>
    public static bool TryGetResult(object sourceData, out object data)
    {
        bool isSucc = false;
        data = null;
        try
        {
            var hash = MiniJSON.jsonDecode(Decode((string)sourceData)) as Hashtable;
            if (hash != null)
            {
                int status = System.Convert.ToInt32(hash["status"]);
                string msg = hash["msg"] as string;
                if (status == 1)
                {
                    if (hash.ContainsKey("data"))
                    {
                        isSucc = true;
                        data = hash["data"];
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("error code: " + status + " " + msg);
                }
            }

            return isSucc;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError(e.Message);
            isSucc = false;
            return isSucc;
        }
    }

    public static string Decode(string s)
    {
        if(s != null)
        {
            string temp = Regex.Replace(s, "(\\\\u|\\\\\\\\u)([0-9a-f]{4})", new MatchEvaluator(m => ((char)System.Convert.ToInt32(m.Groups[2].Value, 16)).ToString()));
            System.Console.WriteLine(temp);
            return temp;
        }

        return s;
    }

    public static string Encode(string s)
    {
        // Every UTF-8 byte, ASCII letters included, becomes a lowercase %xx, so "A" becomes "%41".
        StringBuilder stringBuilder = new StringBuilder();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
        for (int i = 0; i < bytes.Length; i++)
        {
            stringBuilder.Append("%" + bytes[i].ToString("x2"));
        }
        return stringBuilder.ToString();
    }

    public static string AESEncryptAndEncode(string s)
    {
        // Null or empty input returns "" without calling the encryptor.
        if(string.IsNullOrEmpty(s))
        {
            return "";
        }
        string es = CustomEncryption.AESEncryptor.AESEncrypt_net(s);
        return Encode(es);
    }


}
