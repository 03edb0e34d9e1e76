/*
 * Holds the signed-in player's profile and game progress, and moves it between three forms: a
 * server JSON reply, an encoded JSON string kept in local cache, and the object's fields. The
 * string constructor decodes the cache through CmdRequestData and fills fields via InitByJson.
 * ToJson writes the same layout back. UpdateByServerData applies a server reply, then hands the
 * player id and last steps to ArchiveManager and, outside the login flow, requests the record save
 * time. LastLoginInfo keeps the last login as one pipe-separated string in PlayerPrefs, and
 * TitleUpgradeInfo carries a pair of level ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityFramework;


public class UserAccountInfo
{
    /// <summary>
    /// Never returns empty: a null or empty stored name yields the fallback nickname. ToJson
    /// therefore writes that fallback, and a reload keeps it as the real name.
    /// </summary>
    public string UserName
    {
        get
        {
            if (string.IsNullOrEmpty(_userName))
            {
                return "小宝贝";
            }
            return _userName;
        }
        set
        {
            _userName = value;
        }
    }

	/// <summary>
	/// Passed to GetRecordSaveTime. It is filled only from the local cache under the pauth key,
	/// because UpdateByServerData does not read it.
	/// </summary>
	public string PAuth;
	string _userName = "";
	[Obsolete("是否购买过课程用CheckSectionPayed")]
	public bool Payed;
	public string Id;//UID
	/// <summary>
	/// GetAvailableNickName compares this with "1", and the parameterless constructor sets "0".
	/// </summary>
	public string NameCheckStatus;//昵称审核通过与否状态
	public string UserNamepreset;
	public int UserSex;
	string userIconId;

	public string Birthday;
	public string LastLoginType;
	public string PhoneNumber;//记忆登陆
	public string PhoneNumberUI;//显示绑定，用做判断
	// （登录没绑定有默认手机号，显示却为空）
	public string QQNumber;
	public string WechatName;//微信昵称
	/// <summary>
	/// Every assignment broadcasts UpdatePlayerProfile, even when the value is unchanged. This
	/// includes the constructor's default "1" and every load or server update.
	/// </summary>
	public string UserIconId//头像Id
	{

		get
		{
			return userIconId;
		}
		set
		{
			userIconId = value;
			BroadcastManager.Broadcast(BroadcastType.UpdatePlayerProfile);
		}
	}
	/// <summary>
	/// Replaced by a fresh instance on each load that has a gameinfo section, so fields not set
	/// there keep the GameInfo defaults.
	/// </summary>
	public GameInfo GameInfo;
	/// <summary>
	/// 构造函数
	/// </summary>
	public UserAccountInfo()
	{
		PAuth = "";
		Id = "";
		UserName = "";
		UserNamepreset = "";
        NameCheckStatus = "0";
		UserSex = 1;
		UserIconId = "1";
        Birthday = "";
		LastLoginType = "";
		PhoneNumber = "";
		PhoneNumberUI = "";
		QQNumber = "";
		WechatName = "";
		Payed = false;
		GameInfo = new GameInfo();
	}
	/// <summary>
	/// 从本地缓存中加载用户数据
	/// </summary>
	/// <param name="data">本地缓存数据</param>
	public UserAccountInfo(string data)
	{
		// Cached text is stored encoded and must be decoded before MiniJSON can parse it.
		data = CmdRequestData.Decode(data);
		Debug.Log("本地用户数据初始化：" + data);
		Hashtable jsonData = MiniJSON.jsonDecode(data) as Hashtable;
        
		InitByJson(jsonData);
	}
	/// <summary>
	/// 根据json的hashtable做初始化
	/// </summary>
	/// <param name="data"></param>
	void InitByJson(Hashtable data)
	{
        Debug.Log("解析↓" + data.toJson());
	    // Each section is optional. A missing section leaves those fields unset (null or zero),
	    // because this constructor does not run the defaults of the parameterless one.
	    if (data.ContainsKey("commondata"))
	    {
            Hashtable commondata = data["commondata"] as Hashtable;
	        PAuth = commondata["pauth"] as string;
	        Id = commondata["uid"] as string;
	        UserName = commondata["nick"] as string;
	        UserSex = System.Convert.ToInt32(commondata["sex"]);
	        NameCheckStatus = commondata["status_nick"] as string;
	        UserNamepreset = commondata["preset_nick"] as string;
	        Birthday = commondata["birthday"] as string;
	        UserIconId = commondata["usericon"] as string;
	        LastLoginType = commondata["lastlogintype"] as string;
	        PhoneNumber = commondata["phonenumber"] as string;
	        PhoneNumberUI = commondata["bind_mobile"] as string;
	        QQNumber = commondata["qqnumber"] as string;
	        WechatName = commondata["wechatname"] as string;
	        
	    }
		if (data.ContainsKey("gameinfo"))
		{
			Hashtable gameinfotable = data["gameinfo"] as Hashtable;
			GameInfo = new GameInfo();
            // ToJson saved each list as JSON text nested inside the JSON, so each list is decoded
            // again here. For example, CourseId ["a","b"] is stored as the string [\"a\",\"b\"],
            // and DataConvert turns it back into a two-item list.
            GameInfo.PayProduct = DataConvert<string>((string)gameinfotable["pay_product"]).ToList() ;
			// Counts are saved as strings; Convert.ToInt32 parses them and would also accept a
			// boxed number.
			GameInfo.CoinTotal = System.Convert.ToInt32(gameinfotable["coin_total"]);
			GameInfo.Status = System.Convert.ToInt32(gameinfotable["status"]);
			GameInfo.StarTotal = System.Convert.ToSingle(gameinfotable["star_total"]);
			GameInfo.LastTimeSteps = (string)gameinfotable["last_time_steps"];
			GameInfo.LastTimeChapter = (string)gameinfotable["last_time_chapter"];
		    GameInfo.LastThemeStep = (string)gameinfotable["last_theme_step"];
		    GameInfo.LastNaturalStep = (string)gameinfotable["last_natural_step"];
            GameInfo.CourseId = DataConvert<string>((string)gameinfotable["course_id"]).ToList();
            GameInfo.TopicId = DataConvert<string>((string)gameinfotable["topic_id"]).ToList();
            int headDressData = 0;
			// A value that does not parse leaves HeadDress at the default of the new GameInfo
			// instead of failing the load; HouseDress below works the same way.
			if (int.TryParse((string)gameinfotable["head_dress"], out headDressData))
			{
				GameInfo.HeadDress = headDressData;
			}
			int houseDressData = 0;
			if (int.TryParse((string)gameinfotable["house_dress"], out houseDressData))
			{
				GameInfo.HouseDress = houseDressData;
			}
		    GameInfo.HaveHeadDress = DataConvert<string>((string) gameinfotable["have_head_dress"]).ToList();
			GameInfo.HaveHouseDress = DataConvert<string>((string)gameinfotable["have_house_dress"]).ToList();
			GameInfo.LearnDaysNumber = System.Convert.ToInt32(gameinfotable["play_days"]);
		    // A missing privacy key means push is allowed. ToJson writes the flag as "1" or "0",
		    // so only "1" reads back as true.
		    if (gameinfotable.ContainsKey("privacy"))
		    {
		        GameInfo.PrivacyPush = System.Convert.ToInt32(gameinfotable["privacy"]) == 1;
		    }
		    else
		    {
		        GameInfo.PrivacyPush = true;
		    }

		    // -1 marks no due date. ToJson writes the int itself, so the value is read through
		    // ToString to accept either a number or a numeric string.
		    GameInfo.ExperienceDueDate = -1;
		    if (gameinfotable.Contains("experience_due_date"))
		    {
		        int dueDate = -1;
		        if (int.TryParse(gameinfotable["experience_due_date"].ToString(), out dueDate))
		        {
		            GameInfo.ExperienceDueDate = dueDate;
		        }
		    }
            
		    GameInfo.IsInExperienceDate = false;
		    if (gameinfotable.Contains("is_in_experiencedate"))
		    {
		        bool val = false;
		        // ToJson stores a bool, whose text True or False bool.TryParse accepts; any other
		        // value leaves false.
		        if (bool.TryParse(gameinfotable["is_in_experiencedate"].ToString(), out val))
		        {
		            GameInfo.IsInExperienceDate = val;
		        }
		    }
		    
			
		}
	}
	/// <summary>
	/// 收到服务器请求数据的时候调用
	/// </summary>
	/// <param name="data">json.hashtable</param>
    public bool UpdateByServerData(Hashtable data)
    {
        // Unlike InitByJson, list fields here arrive as JSON arrays (ArrayList) rather than
        // encoded strings, so they are cast directly.
        if (data.ContainsKey("commondata"))
        {
            Hashtable commondata = data["commondata"] as Hashtable;
            Id = commondata["uid"] as string;
            UserName = commondata["nick"] as string;
            UserSex = System.Convert.ToInt32(commondata["sex"]);
            NameCheckStatus = commondata["status_nick"] as string;
            UserNamepreset = commondata["preset_nick"] as string;
            Birthday = commondata["birthday"] as string;
            UserIconId = commondata["usericon"] as string;
            LastLoginType = commondata["lastlogintype"] as string;
            PhoneNumber = commondata["phonenumber"] as string;
            PhoneNumberUI = commondata["bind_mobile"] as string;
            QQNumber = commondata["qqnumber"] as string;
            WechatName = commondata["wechatname"] as string;
        }
        if (data.ContainsKey("gameinfo"))
        {
            Hashtable gameinfotable = data["gameinfo"] as Hashtable;
            GameInfo = new GameInfo();
            // These keys must be present as arrays; a null value throws when ToArray is called.
            GameInfo.PayProduct = ((string[]) ((ArrayList) gameinfotable["pay_product"]).ToArray(typeof (string)))
                .ToList();
            GameInfo.CoinTotal = System.Convert.ToInt32(gameinfotable["coin_total"]);
            GameInfo.Status = System.Convert.ToInt32(gameinfotable["status"]);
            GameInfo.StarTotal = System.Convert.ToSingle(gameinfotable["star_total"]);
            GameInfo.LastTimeSteps = (string) gameinfotable["last_time_steps"];
            GameInfo.LastTimeChapter = (string) gameinfotable["last_time_chapter"];
            GameInfo.LastThemeStep = (string) gameinfotable["last_theme_step"];
            GameInfo.LastNaturalStep = (string) gameinfotable["last_natural_step"];
            GameInfo.CourseId = ((string[]) ((ArrayList) gameinfotable["course_id"]).ToArray(typeof (string))).ToList();
            GameInfo.TopicId = ((string[]) ((ArrayList) gameinfotable["topic_id"]).ToArray(typeof (string))).ToList();
            int headDressData = 0;
            if (int.TryParse((string) gameinfotable["head_dress"], out headDressData))
            {
                GameInfo.HeadDress = headDressData;
            }
            int houseDressData = 0;
            if (int.TryParse((string) gameinfotable["house_dress"], out houseDressData))
            {
                GameInfo.HouseDress = houseDressData;
            }
            //绘本坂修改从服务器读取Have的值
            GameInfo.HaveHeadDress = ((string[]) ((ArrayList) gameinfotable["have_head_dress"]).ToArray(typeof (string)))
                .ToList();
            GameInfo.HaveHouseDress = ((string[]) ((ArrayList) gameinfotable["have_house_dress"]).ToArray(typeof (string)))
                .ToList();
            GameInfo.LearnDaysNumber = System.Convert.ToInt32(gameinfotable["play_days"]);

            if (gameinfotable.ContainsKey("privacy"))
            {
                GameInfo.PrivacyPush = System.Convert.ToInt32(gameinfotable["privacy"]) == 1;
            }
            else
            {
                GameInfo.PrivacyPush = true;
            }

            GameInfo.ExperienceDueDate = -1;
            if (gameinfotable.Contains("experience_due_date"))
            {
                int dueDate = -1;
                if (int.TryParse(gameinfotable["experience_due_date"].ToString(), out dueDate))
                {
                    GameInfo.ExperienceDueDate = dueDate;
                }
            }

            GameInfo.IsInExperienceDate = false;
            if (gameinfotable.Contains("is_in_experiencedate"))
            {
                bool val = false;
                if (bool.TryParse(gameinfotable["is_in_experiencedate"].ToString(), out val))
                {
                    GameInfo.IsInExperienceDate = val;
                }
            }
        }

        // Runs after both sections are applied, so the archive sees the new Id and GameInfo. If
        // the reply had no gameinfo section, the previous GameInfo's steps are passed.
        ArchiveManager.Instance.SwitchPlayer(Id);
        ArchiveManager.Instance.OnGetServerPlayerDataDone(GameInfo.LastTimeSteps, GameInfo.LastThemeStep,
            GameInfo.LastNaturalStep);

        bool needConfirm = false;
        // This sync step is skipped during the login flow. Otherwise, with no network an alert
        // offers a retry, and with network the save time is requested at once.
        if (!LoginManager.Instance.IsDoingLogin)
        {
            if (DeviceManager.Instance.NetworkState == ENETWORKTYPE.None)
            {
                Alert.Show("检测到网络异常，无法进行数据同步\n请检查网络是否正常连接",
                    "", new List<AlertBtnInfo>()
                    {
                        new AlertBtnInfo("重试",
                            new Callback(()=>
                            {
                                // The retry button checks the stored login result. On success it
                                // retries only if the network is back, otherwise it keeps the
                                // alert open and shows a toast. On any other code it closes the
                                // alert and lets LoginManager handle that code.
                                if (ProxyPlayer.Instance.LoginExceptionCode == GetUserInfoResultCode.Success)
                                {
                                    if (DeviceManager.Instance.NetworkState != ENETWORKTYPE.None)
                                    {
                                        ProxyNetData.Instance.GetRecordSaveTime(ProxyPlayer.Instance.UserAccountInfo.PAuth);
                                        UIManager.Instance.CloseUI(EUITYPE.Alert);
                                    }
                                    else
                                    {
                                        Toast.Show("网络连接失败，请重试");
                                    }
                                }
                                else
                                {
                                    UIManager.Instance.CloseUI(EUITYPE.Alert);
                                    LoginManager.Instance.DealLoginException(ProxyPlayer.Instance.LoginExceptionCode);
                                }
                                
                            }), false)
                    });
            }
            else
            {
                ProxyNetData.Instance.GetRecordSaveTime(ProxyPlayer.Instance.UserAccountInfo.PAuth);
            }
        }
        
		return needConfirm;
	}
    /// <summary>
    /// 转换为json数据装进保存类中
    /// </summary>
    /// <returns>json</returns>
    public string ToJson()
	{
		// Builds the layout InitByJson expects: scalars as strings, lists as JSON-encoded strings
		// nested inside, and the experience fields as a raw int and bool.
		Hashtable jsonData = new Hashtable();
		Hashtable commondata = new Hashtable();
		Hashtable gameinfo = new Hashtable();

		commondata.Add("pauth", PAuth);
		commondata.Add("uid", Id);
		commondata.Add("nick", UserName);
        commondata.Add("status_nick", NameCheckStatus);
        commondata.Add("preset_nick", UserNamepreset);
		commondata.Add("sex", UserSex.ToString());
		commondata.Add("usericon",UserIconId);
		commondata.Add("birthday", Birthday);
		commondata.Add("lastlogintype",LastLoginType);
		commondata.Add("phonenumber", PhoneNumber);
		commondata.Add("bind_mobile", PhoneNumberUI);
		commondata.Add("qqnumber", QQNumber);
		commondata.Add("wechatname", WechatName);

        // Encoding each list to text here is why InitByJson must decode it again with DataConvert.
        gameinfo.Add("pay_product",MiniJSON.jsonEncode(GameInfo.PayProduct.ToArray()));
		gameinfo.Add("coin_total", GameInfo.CoinTotal.ToString());
		gameinfo.Add("status", GameInfo.Status.ToString());
		gameinfo.Add("star_total", GameInfo.StarTotal.ToString());
		gameinfo.Add("last_time_steps", GameInfo.LastTimeSteps);
		gameinfo.Add("last_time_chapter", GameInfo.LastTimeChapter);
        gameinfo.Add("last_theme_step", GameInfo.LastThemeStep);
        gameinfo.Add("last_natural_step", GameInfo.LastNaturalStep);

        gameinfo.Add("course_id", MiniJSON.jsonEncode(GameInfo.CourseId.ToArray()));
        gameinfo.Add("topic_id", MiniJSON.jsonEncode(GameInfo.TopicId.ToArray()));
        gameinfo.Add("head_dress", GameInfo.HeadDress.ToString());
		gameinfo.Add("house_dress", GameInfo.HouseDress.ToString());
        gameinfo.Add("have_head_dress", MiniJSON.jsonEncode(GameInfo.HaveHeadDress.ToArray()));
        gameinfo.Add("have_house_dress", MiniJSON.jsonEncode(GameInfo.HaveHouseDress.ToArray()));
		gameinfo.Add("play_days", GameInfo.LearnDaysNumber.ToString());
		// Convert.ToInt32 turns true into 1 and false into 0, matching the == 1 test on load.
		gameinfo.Add("privacy", Convert.ToInt32(GameInfo.PrivacyPush).ToString());
        gameinfo.Add("experience_due_date", GameInfo.ExperienceDueDate);
	    gameinfo.Add("is_in_experiencedate", GameInfo.IsInExperienceDate);

        jsonData.Add("commondata", commondata);
		jsonData.Add("gameinfo", gameinfo);
		return jsonData.toJson();
	}
    /// <summary>
    /// 仅调用更改数据内容时返回外部数据
    /// </summary>
    /// <returns></returns>
    public string GetCommonDataJsonStr()
    {
        // Holds only the editable profile fields; ids, auth, contact data and game data are left
        // out.
        Hashtable commondata = new Hashtable();
        commondata.Add("nick", UserName);
        commondata.Add("preset_nick", UserNamepreset);
        commondata.Add("sex", UserSex.ToString());
        commondata.Add("usericon", UserIconId);
        commondata.Add("birthday", Birthday);
        return commondata.toJson();
    }
    /// <summary>
    /// 获取可以调用的昵称
    /// </summary>
    /// <returns></returns>
    public string GetAvailableNickName()
    {
        string name = "宝宝没取名";
        // The real name is used only when its review status is "1". With status "0", for example,
        // the placeholder name is returned instead.
        if (!string.IsNullOrEmpty(UserName) && NameCheckStatus.Equals("1"))
        {
            name = UserName;
        }
        return name;
    }

    T[] DataConvert<T>(string str)
    {
        // The string must decode to a JSON array whose items are all T, or the ArrayList cast or
        // ToArray throws.
        return (T[])((System.Collections.ArrayList)MiniJSON.jsonDecode(str)).ToArray(typeof(T));
    }
}
/// <summary>
/// Last login state, saved as one string under a fixed PlayerPrefs key.
/// </summary>
public class LastLoginInfo
{
    public bool IsLogined;
    public string Id;
    public int LoginType;
    public string LoginAccountName;

    public LastLoginInfo()
    {
        IsLogined = false;
        Id = "";
        // The enum value is stored as an int so it fits into the pipe-separated save string.
        LoginType = (int) LoginManager.LoginType.Null;
        LoginAccountName = "";
    }

    public LastLoginInfo(string localSaveStr)
    {
        InitWithStr(localSaveStr);
    }

    private void InitWithStr(string localSaveStr)
    {
        // Expects at least four '|' parts in the order SaveInfo writes them: flag, Id, LoginType
        // number, account name, e.g. "1|abc|2|name". Fewer parts throw, and a non-numeric type
        // throws in int.Parse. Parts past the fourth are dropped, so an account name containing
        // '|' comes back cut short.
        var arr = localSaveStr.Split('|');
        IsLogined = arr[0].Equals("1");
        Id = arr[1];
        LoginType = int.Parse(arr[2]);
        LoginAccountName = arr[3];
    }

    private const string _lastLoginInfoKey = "LastLoginInfo";
    /// <summary>
    /// 读取
    /// </summary>
    /// <returns></returns>
    public LastLoginInfo LoadInfo()
    {
        // With no saved key the current values stay, so a new instance keeps its defaults. The
        // method returns this so it can be chained on construction.
        if (PlayerPrefs.HasKey(_lastLoginInfoKey))
        {
            var str = PlayerPrefs.GetString(_lastLoginInfoKey);
            InitWithStr(str);
        }
        return this;
    }
    /// <summary>
    /// 保存
    /// </summary>
    public void SaveInfo()
    {
        PlayerPrefs.SetString(_lastLoginInfoKey,
            (IsLogined ? "1" : "0") + "|" + Id + "|" + LoginType + "|" + LoginAccountName);
        // PlayerPrefs.Save writes to disk now instead of waiting for the app to quit.
        PlayerPrefs.Save();
    }
}

public class TitleUpgradeInfo
{
    public int FromLevelId;
    public int ToLevelId;
}
