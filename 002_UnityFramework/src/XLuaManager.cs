/*
 * Owns the game's xLua environment, which is created when the singleton initializes and given
 * CustomLoader for require. StartGame requires the Main module and then calls Main.Start. Update
 * ticks the environment every frame and runs a full Lua GC every 100th frame, and OnDestroy calls
 * Main.Destroy and clears the reference. Outside Release mode, the loader reads Lua source from
 * the project's Lua folder and caches its text in a static dictionary that GetLuaTxt reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using XLua;
using UnityFramework;

[Hotfix(HotfixFlag.Stateless), LuaCallCSharp(GenFlag.No)]
public class XLuaManager : MonoSingleton<XLuaManager>
{
    private LuaEnv luaEnv;
    private const string luaScriptsFolder = "Lua";
    private const string gameMainScriptName = "Main";

    // key lua文件名 value lua文件内容
    static Dictionary<string, string> luaTxtDic = new Dictionary<string, string>();

    public override void OnSingletonInit()
    {
        base.OnSingletonInit();
        InitLuaEnv();
    }

    public LuaEnv GetLuaEnv()
    {
        return luaEnv;
    }

    private void InitLuaEnv()
    {
        luaEnv = new LuaEnv();
        if (luaEnv == null)
        {
            Debug.LogError("InitLuaEnv null!!!");
            return;
        }

        // lua文件自动搜索加载函数
        luaEnv.AddLoader(CustomLoader);

    }

    /// <summary>
    /// Does nothing before InitLuaEnv has run; Main.Start() relies on the require having defined a
    /// global Main.
    /// </summary>
    public void StartGame()
    {
        if (luaEnv != null)
        {
            LoadScript(gameMainScriptName);

            SafeDoString("Main.Start()");
        }
    }

    private void LoadScript(string scriptName)
    {
        SafeDoString(string.Format("require('{0}')", scriptName));
    }
    /// <summary>
    /// Lua errors are logged with their stack trace instead of being thrown, so callers carry on
    /// after a failed chunk.
    /// </summary>
    public void SafeDoString(string scriptContent)
    {
        if (luaEnv != null)
        {
            try
            {
                luaEnv.DoString(scriptContent);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("xLua exception : {0}\n {1}", ex.Message, ex.StackTrace), null);
            }
        }
    }

    public static byte[] CustomLoader(ref string filepath)
    {
        // Example: module "ui.Login" becomes "ui/Login.lua.txt" and is read from
        // dataPath/Lua/ui/Login.lua.txt; the rewritten path goes back to xLua through ref.
        filepath = filepath.Replace(".", "/") + ".lua.txt";
        string realPath = Path.Combine(Path.Combine(Application.dataPath, luaScriptsFolder), filepath);

        // In Release mode this loader returns null and supplies no script.
        if(Client.Instance.mode != Client.ClientMode.Release)
        {
            return SafeReadAllBytes(realPath);
        }

        return null;
    }

    // 安全地读取文件内容，防止文件路径错误导致程序崩溃
    public static byte[] SafeReadAllBytes(string inFile)
    {
        try
        {
            if (string.IsNullOrEmpty(inFile))
            {
                return null;
            }
            if (!File.Exists(inFile))
            {
                return null;
            }
            // Resets the file attributes, clearing read-only, before reading.
            File.SetAttributes(inFile, FileAttributes.Normal);
            byte[] data;
            data = File.ReadAllBytes(inFile);
            string lowerInFile = MidStrEx(inFile, "Lua\\", ".lua").ToLower();
            string szStr = (System.Text.Encoding.Default).GetString(data);
            luaTxtDic[lowerInFile] = szStr;
            return data;
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format("SafeReadAllBytes failed! path = {0} with err = {1}", inFile, ex.Message));
            return null;
        }
    }

    /// <summary>
    /// Lowercases and trims the name to match the cache keys; an uncached name logs an error and
    /// returns an empty string.
    /// </summary>
    public string GetLuaTxt(string luapath)
    {
        string szStr = string.Empty;
        string lowerName = luapath.ToLower().Trim();
        if (luaTxtDic.ContainsKey(lowerName))
        {
            szStr = luaTxtDic[lowerName];
        }
        else
            Debug.LogError("GetLuaTxt failed! Can't find lua path = " + luapath);

        return szStr;
    }

    /// <summary>
    /// Returns the text between the first startstr and the next endstr after it, or an empty string
    /// when either marker is missing. For "a\Lua\x.lua.txt" with "Lua\" and ".lua", it gives "x".
    /// </summary>
    public static string MidStrEx(string sourse, string startstr, string endstr)
    {
        string result = string.Empty;
        try
        {
            int startindex, endindex;
            startindex = sourse.IndexOf(startstr);
            if (startindex == -1)
                return result;
            string tmpstr = sourse.Substring(startindex + startstr.Length);
            endindex = tmpstr.IndexOf(endstr);
            if (endindex == -1)
                return result;
            result = tmpstr.Remove(endindex);
        }
        catch (System.Exception ex)
        {
            Debug.LogError("MidStrEx Err:" + ex.Message);
        }

        return result;
    }

    // 每帧更新
    void Update()
    {
        if (luaEnv != null)
        {
            luaEnv.Tick();

            // The full collection runs only on frames whose count is a multiple of 100.
            if (Time.frameCount % 100 == 0)
            {
                luaEnv.FullGc();
            }
        }
    }
    
    void OnDestroy()
    {
        if (luaEnv != null)
        {
            try
            {
                // SafeDoString catches and logs Lua errors itself, so the reference is cleared
                // even when Main.Destroy fails.
                SafeDoString("Main.Destroy()");
                luaEnv = null;
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("xLua exception : {0}\n {1}", ex.Message, ex.StackTrace), null);
            }
        }
    }
}
