// Stands in for the game's server: answers each request the game makes, in the shapes its
// parsers read (CmdRequestData, HttpHandleParser, ProxyPlayer, PaymentManager, ADVSystem, ...).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    /// <summary>
    /// Requests are told apart by "m/ac" from the query. Payment and entitlement always answer
    /// unpaid: accounts have no paid product, orders are stored unpaid and every payment check
    /// answers "unpaid", whatever the client sends.
    /// </summary>
    public class Api
    {
        /// <summary>Coins for a topic's bonus and for the first share, once each.</summary>
        private const int BonusCoins = 20;

        private readonly Store _store;
        private readonly Dictionary<string, Func<ApiRequest, ApiReply>> _handlers;

        public Api(Store store)
        {
            _store = store;
            _handlers = new Dictionary<string, Func<ApiRequest, ApiReply>>
            {
                ["init/getPrivacy"] = GetPrivacy,
                // No ad is configured: the game reads data null as "no ad" and goes on.
                ["page/Start_ads"] = r => ApiReply.Ok(null),
                ["page/Home_pop_ads"] = r => ApiReply.Ok(null),
                ["page/leadBuyAd"] = r => ApiReply.Ok(null),
                ["page/expLeadBuyAd"] = r => ApiReply.Ok(null),
                ["page/versionUpdate"] = GetVersion,
                ["page/NavigationSwitch"] = GetNavigation,
                ["page/Discovery"] = r => ApiReply.Ok(new { ad = new object[0], recent = new object[0], recommend = new object[0] }),
                ["page/DiscoveryList"] = r => ApiReply.Ok(new object[0]),
                ["page/ParentCenter2"] = r => ApiReply.Ok(new { }),
                ["page/ParentCenterShare"] = r => ApiReply.Ok(new { title = "", url = "", pic = "", desp = "" }),
                ["page/AppRecommendPopup"] = r => ApiReply.Ok(new { subtitle = "", daily_show_number = "0", app = new object[0] }),
                ["info/setdevice"] = r => ApiReply.Ok(new { code = "ok" }),
                ["info/getTempUserInfo"] = GetGuestInfo,
                ["user/Login"] = Login,
                ["info/getUserInfo"] = r => WithAccount(r, a => ApiReply.Ok(new { code = "ok", userinfo = UserInfo(a) })),
                ["info/setUserInfo"] = SetUserInfo,
                ["info/setUserGameInfo"] = SetUserGameInfo,
                ["info/updatePrivacy"] = SetPrivacy,
                ["order/interface1"] = r => ApiReply.Ok(new { result = new { pay_type = new[] { 2, 3 } } }),
                ["order/getProductInfo"] = r => ApiReply.Ok(Products()),
                ["order/IsPayThisSection"] = r => WithAccount(r, a => NotBought()),
                ["order/TempUserIsPayThisSection"] = r => NotBought(),
                ["order/interface2"] = CreateOrder,
                ["order/interface3"] = CreateOrder,
                ["order/interface4"] = CreateOrder,
                ["order/interface6"] = CreateOrder,
                ["order/interface7"] = CreateOrder,
                ["order/interface11"] = CreateOrder,
                ["order/interface13"] = CreateOrder,
                ["order/ApplePay"] = CreateOrder,
                ["order/OrderHasBeenPaid"] = CheckOrder,
                ["order/ApplePayValidate"] = CheckOrder,
                ["order/interface12"] = CheckOrder,
                // No coupon is ever issued by this server.
                ["coupon/getCouponList"] = r => ApiReply.Ok(new object[0]),
                ["info/setRecord"] = SetStepRecord,
                ["info/getRecord"] = GetStepRecords,
                ["info/setTopicRecord"] = SetTopicRecord,
                ["info/getTopicRecord"] = GetTopicRecord,
                ["info/getRecordSaveTime"] = GetSaveTimes,
                ["info/commitAudioFile"] = SetAudio,
                ["info/getCourseBonus"] = GetCourseBonus,
                ["info/getFirstShareBonus"] = GetFirstShareBonus,
                ["exchange/index"] = r => WithAccount(r, a => ApiReply.Ok(new { uid = a.Uid, coin_total = a.Coins, head_dress = a.HeadDress, head_ad = new object[0], list = new object[0] })),
                // No picture book is held: an empty theme list and empty book lists.
                ["pictureBook/getTheme"] = r => ApiReply.Ok(new object[0]),
                ["pictureBook/list"] = r => ApiReply.Ok(new { theme = new { id = ToInt(r.Secret("theme_id")) }, list = new object[0] }),
            };
        }

        public ApiReply Handle(ApiRequest r)
        {
            if (r.Path.EndsWith("/privacy") || r.Path.EndsWith("/protocol"))
            {
                return ApiReply.Bytes(Encoding.UTF8.GetBytes("本地测试服务器：不收集任何信息。\nLocal test server: nothing is collected."), "text/plain; charset=utf-8");
            }
            if (r.Path.Contains("/audio/"))
            {
                return GetAudio(r);
            }
            Func<ApiRequest, ApiReply> handler;
            if (_handlers.TryGetValue(r.Name, out handler))
            {
                return handler(r);
            }
            return ApiReply.Fail("unknown request " + r.Name);
        }

        /// <summary>
        /// A missing pauth answers "not_logged", an unknown one "pauth_error", the codes the
        /// game's login-exception handling reads.
        /// </summary>
        private ApiReply WithAccount(ApiRequest r, Func<Account, ApiReply> answer)
        {
            string pauth = r.Secret("pauth");
            Account account = _store.ByPAuth(pauth);
            if (account == null)
            {
                return ApiReply.Ok(new { code = string.IsNullOrEmpty(pauth) ? "not_logged" : "pauth_error" });
            }
            return answer(account);
        }

        private static int ToInt(string value)
        {
            int number;
            int.TryParse(value, out number);
            return number;
        }

        #region start data

        private ApiReply GetPrivacy(ApiRequest r)
        {
            string head = "http://" + r.Host + "/xyyApp/";
            return ApiReply.Ok(new { is_popup = 1, privacy_url = head + "privacy", protocol_url = head + "protocol", version = "1" });
        }

        /// <summary>The version the client reports is the current one, so no update is offered.</summary>
        private ApiReply GetVersion(ApiRequest r)
        {
            return ApiReply.Ok(new { url = "", version = r.AppVersion ?? "", force = 0, desp = "" });
        }

        /// <summary>
        /// Every switch off, so the start goes straight on as a guest (visitorLogin 0 skips the
        /// login page) and the coupon list is asked for (couponCheckShow 0).
        /// </summary>
        private ApiReply GetNavigation(ApiRequest r)
        {
            object off = new { @switch = 0 };
            return ApiReply.Ok(new Dictionary<string, object>
            {
                ["indexCartoon"] = off,
                ["indexActivity"] = off,
                ["indexBuy"] = new { @switch = 0, link = "" },
                ["studyShare"] = off,
                ["parkGameLink"] = off,
                ["parkCartoonLink"] = off,
                ["parentShareRecord"] = off,
                ["parentShareFriends"] = new { @switch = 0, title = "" },
                ["iosGoodEnter"] = off,
                ["parentMore"] = off,
                ["visitorLogin"] = off,
                ["couponCheckShow"] = off,
            });
        }

        #endregion

        #region accounts

        private ApiReply GetGuestInfo(ApiRequest r)
        {
            string deviceId = r.Secret("device_id");
            Account account = _store.GuestByDevice(deviceId);
            if (account == null)
            {
                account = _store.NewAccount(true);
                account.DeviceId = deviceId;
            }
            return ApiReply.Ok(new { uid = account.Uid, status = 0, pay_product = new string[0] });
        }

        /// <summary>
        /// The sign-in SDK's answer (qq openid, weixin code, or a mobile number) names the account;
        /// an account is made on first sign-in and keeps its pauth. Its values are only
        /// percent-escaped, not encrypted.
        /// </summary>
        private ApiReply Login(ApiRequest r)
        {
            string mode = r.Plain("login_mode");
            string name = mode == "qq" ? r.Plain("openid") : mode == "weixin" ? r.Plain("code") : r.Plain("mobile");
            if (name == "")
            {
                return ApiReply.Ok(new { code = "login_error" });
            }
            Account account = _store.ByLogin(mode, name);
            if (account == null)
            {
                account = _store.NewAccount(false);
                account.LoginMode = mode;
                account.LoginName = name;
                account.PAuth = Guid.NewGuid().ToString("N");
            }
            account.DeviceId = r.Plain("device_id");
            return ApiReply.Ok(new { code = "ok", pauth = account.PAuth, uid = account.Uid, userinfo = UserInfo(account) });
        }

        private ApiReply SetUserInfo(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                a.Nick = r.Form.ContainsKey("nick") ? r.Secret("nick") : a.Nick;
                a.Birthday = r.Form.ContainsKey("birth") ? r.Secret("birth") : a.Birthday;
                a.Sex = r.Form.ContainsKey("sex") ? r.Secret("sex") : a.Sex;
                a.UserIcon = r.Form.ContainsKey("usericon") ? r.Secret("usericon") : a.UserIcon;
                return ApiReply.Ok(new { code = "ok" });
            });
        }

        private ApiReply SetUserGameInfo(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                a.WordNum = r.Form.ContainsKey("word_num") ? ToInt(r.Secret("word_num")) : a.WordNum;
                a.SentenceNum = r.Form.ContainsKey("sentence_num") ? ToInt(r.Secret("sentence_num")) : a.SentenceNum;
                return ApiReply.Ok(new { code = "ok" });
            });
        }

        private ApiReply SetPrivacy(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                a.Privacy = ToInt(r.Secret("privacy"));
                return ApiReply.Ok(new { code = "ok", privacy = a.Privacy });
            });
        }

        /// <summary>
        /// The "userinfo" table UserAccountInfo.UpdateByServerData reads. String fields are JSON
        /// strings where the game casts with (string), lists are lists of strings. The last steps
        /// come from the newest step record on each track ('A' theme, 'B' natural), else the
        /// game's own starting steps.
        /// </summary>
        private static object UserInfo(Account a)
        {
            List<Dictionary<string, string>> steps = a.Steps.Values.OrderBy(s => ToInt(s.GetValueOrDefault("save_time"))).ToList();
            string lastStep = steps.Count > 0 ? steps[steps.Count - 1]["id"] : "A1-1-1";
            string lastTheme = steps.LastOrDefault(s => s["id"].StartsWith("A"))?["id"] ?? "A1-1-1";
            string lastNatural = steps.LastOrDefault(s => s["id"].StartsWith("B"))?["id"] ?? "B1-1-1";
            int playDays = steps.Select(s => DateTimeOffset.FromUnixTimeSeconds(ToInt(s.GetValueOrDefault("save_time"))).LocalDateTime.Date).Distinct().Count();
            return new
            {
                commondata = new
                {
                    uid = a.Uid,
                    id = a.Uid,
                    nick = a.Nick,
                    preset_nick = a.Nick,
                    status_nick = "1",
                    sex = a.Sex,
                    usericon = a.UserIcon,
                    birthday = a.Birthday,
                    lastlogintype = a.LoginMode,
                    phonenumber = "",
                    bind_mobile = "",
                    qqnumber = "",
                    wechatname = "",
                },
                gameinfo = new
                {
                    pay_product = new string[0],
                    coin_total = a.Coins,
                    status = 0,
                    star_total = steps.Sum(s => ToInt(s.GetValueOrDefault("history_star_score"))),
                    last_time_steps = lastStep,
                    last_time_chapter = lastStep.Split('-')[0],
                    last_theme_step = lastTheme,
                    last_natural_step = lastNatural,
                    course_id = new string[0],
                    topic_id = a.Topics.Keys.ToArray(),
                    head_dress = a.HeadDress,
                    house_dress = "1",
                    have_head_dress = new string[0],
                    have_house_dress = new string[0],
                    play_days = playDays,
                    privacy = a.Privacy,
                    experience_due_date = -1,
                    is_in_experiencedate = false,
                },
            };
        }

        #endregion

        #region products and payment (always unpaid)

        private static object[] Products()
        {
            return new object[]
            {
                Product(1, "A", 1),
                Product(2, "B", 2),
            };
        }

        private static object Product(int id, string title, int section)
        {
            return new
            {
                productid = id,
                title = title,
                sections = new[] { section },
                discount = 1,
                price = 99,
                present_price = 99,
                price_label = "¥99",
                discount_label = "",
                price_label1 = "",
                price_label2 = "",
                desc1 = "",
                desc2 = "",
                desc3 = "",
                is_buy = false,
                permission_buy = true,
                is_coupon = false,
            };
        }

        private static ApiReply NotBought()
        {
            return ApiReply.Ok(new { code = "not_buy", experience = new { is_in_experiencedate = false, experience_due_date = -1 } });
        }

        /// <summary>
        /// The order is stored unpaid and answered in the shape of its channel's reply handler in
        /// PaymentManager; paying it is the payment SDK's part, and the check below never passes.
        /// </summary>
        private ApiReply CreateOrder(ApiRequest r)
        {
            string pauth = r.Secret("pauth");
            Account account = _store.ByPAuth(pauth);
            if (pauth != "" && account == null)
            {
                return ApiReply.Ok(new { code = "pauth_error" });
            }
            string productId = r.Secret("productid");
            if (productId != "1" && productId != "2")
            {
                return ApiReply.Ok(new { code = "product_error" });
            }
            Order order = new Order
            {
                OrderId = "S" + (_store.NextOrder++).ToString("D8"),
                Uid = account?.Uid,
                DeviceId = r.Secret("device_id"),
                ProductId = productId,
                Method = r.Query["ac"],
                Channel = r.Secret("channel"),
                CouponId = r.Secret("couponid"),
            };
            _store.Orders.Add(order);
            var info = new { orderid = order.OrderId, productid = productId, price = 99 };
            switch (order.Method)
            {
                case "interface3":
                    // Signed as MD5Translation.EncodeWXCodeInterUrl checks it: MD5 of the code
                    // URL followed by the signing key, in lowercase hex.
                    string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(order.OrderId + "xmWxCodeInterSignKey")));
                    return ApiReply.Ok(new { code = "ok", orderid = order.OrderId, code_url = order.OrderId, sign = sign, price = 99 });
                case "interface4":
                case "interface6":
                    return ApiReply.Ok(new { code = "ok", orderid = order.OrderId, payinfo = "orderid=" + order.OrderId });
                case "interface11":
                    return ApiReply.Ok(new { code = "success", result = new { orderinfo = info } });
                case "interface13":
                    return ApiReply.Ok(new { code = "success", result = new { orderid = order.OrderId, payinfo = info } });
                case "ApplePay":
                    return ApiReply.Ok(new { code = "ok", orderinfo = info });
                default:
                    return ApiReply.Ok(new { code = "ok", orderid = order.OrderId, payinfo = info });
            }
        }

        /// <summary>Every payment check answers unpaid ("succuss" and "already_buy" never come).</summary>
        private ApiReply CheckOrder(ApiRequest r)
        {
            return ApiReply.Ok(new { code = "unpaid", orderid = r.Secret("orderid") });
        }

        #endregion

        #region archive: learn records, topic records, recordings

        private static readonly string[] StepInts = { "history_star_score", "index", "save_time", "step_score", "type" };
        private static readonly string[] StepBools = { "need_save", "passed" };
        private static readonly string[] TopicInts = { "rate", "isGetBonus", "listenScore", "readScore", "saveData", "speakScore", "writeScore" };

        /// <summary>Stored strings back as JSON numbers and booleans where the game's values are ones.</summary>
        private static Dictionary<string, object> Typed(Dictionary<string, string> fields, string[] ints, string[] bools)
        {
            Dictionary<string, object> typed = new Dictionary<string, object>();
            foreach (KeyValuePair<string, string> field in fields)
            {
                bool flag;
                typed[field.Key] = ints.Contains(field.Key) ? ToInt(field.Value)
                    : bools.Contains(field.Key) ? (bool.TryParse(field.Value, out flag) && flag)
                    : field.Value;
            }
            return typed;
        }

        private static Dictionary<string, string> Fields(ApiRequest r, params string[] keys)
        {
            return keys.ToDictionary(k => k, k => r.Secret(k));
        }

        private ApiReply SetStepRecord(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                Dictionary<string, string> step = Fields(r, "id", "archive_answers", "history_star_score", "index", "need_save", "passed", "save_time", "step_score", "type");
                a.Steps[step["id"]] = step;
                return ApiReply.Ok(new { id = step["id"] });
            });
        }

        /// <summary>
        /// number_id is a topic id (its saved steps) or a step id (that step); the list is empty
        /// when neither is stored.
        /// </summary>
        private ApiReply GetStepRecords(ApiRequest r)
        {
            Account a = _store.ByPAuth(r.Secret("pauth"));
            if (a == null)
            {
                return ApiReply.Fail("not logged in");
            }
            string id = r.Secret("number_id");
            IEnumerable<string> stepIds = a.Topics.ContainsKey(id) ? a.Topics[id]["savedStepId"].Split(',') : new[] { id };
            return ApiReply.Ok(stepIds.Where(a.Steps.ContainsKey).Select(s => Typed(a.Steps[s], StepInts, StepBools)).ToArray());
        }

        private ApiReply SetTopicRecord(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                Dictionary<string, string> topic = Fields(r, "topicId", "title", "rate", "isGetBonus", "listenScore", "readScore", "saveData", "savedStepId", "speakScore", "writeScore");
                a.Topics[topic["topicId"]] = topic;
                return ApiReply.Ok(new { topicId = topic["topicId"] });
            });
        }

        /// <summary>A topic not stored answers an empty table, which the game takes as "no record".</summary>
        private ApiReply GetTopicRecord(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                Dictionary<string, string> topic;
                if (a.Topics.TryGetValue(r.Secret("topicId"), out topic))
                {
                    return ApiReply.Ok(Typed(topic, TopicInts, new string[0]));
                }
                return ApiReply.Ok(new { });
            });
        }

        /// <summary>The save times ArchiveRecordSave reads: per topic, and per step of the topic.</summary>
        private ApiReply GetSaveTimes(ApiRequest r)
        {
            Account a = _store.ByPAuth(r.Secret("pauth"));
            if (a == null)
            {
                return ApiReply.Fail("not logged in");
            }
            return ApiReply.Ok(a.Topics.Values.Select(t => new
            {
                topicid = t["topicId"],
                savetime = ToInt(t["saveData"]),
                steps = t["savedStepId"].Split(',').Where(a.Steps.ContainsKey)
                    .Select(s => new { stepid = s, savetime = ToInt(a.Steps[s]["save_time"]) }).ToArray(),
            }).ToArray());
        }

        /// <summary>A recording arrives as base64 and is served back from the "file_path" returned.</summary>
        private ApiReply SetAudio(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                string name = r.Secret("file_name");
                a.Audio[name] = r.Secret("file_content");
                return ApiReply.Ok(new { title = name, file_path = "http://" + r.Host + "/xyyApp/audio/" + a.Uid + "/" + name });
            });
        }

        private ApiReply GetAudio(ApiRequest r)
        {
            string[] parts = r.Path.Split('/');
            Account account = _store.Accounts.Find(a => a.Uid == parts[parts.Length - 2]);
            string audio;
            if (account != null && account.Audio.TryGetValue(parts[parts.Length - 1], out audio))
            {
                return ApiReply.Bytes(Convert.FromBase64String(audio), "audio/mpeg");
            }
            return ApiReply.Fail("no recording " + r.Path);
        }

        #endregion

        #region coins

        private ApiReply GetCourseBonus(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                string topicId = r.Secret("topicId");
                int coins = a.BonusTopics.Contains(topicId) ? 0 : BonusCoins;
                if (coins > 0)
                {
                    a.BonusTopics.Add(topicId);
                    a.Coins += coins;
                }
                return ApiReply.Ok(new { topicId = topicId, get_coin = coins, coin_total = a.Coins });
            });
        }

        /// <summary>ProxyPlayer.SetFirstShareBonus reads a "status" inside data: 1 the first time only.</summary>
        private ApiReply GetFirstShareBonus(ApiRequest r)
        {
            return WithAccount(r, a =>
            {
                int coins = a.FirstShareBonusGot ? 0 : BonusCoins;
                a.FirstShareBonusGot = true;
                a.Coins += coins;
                return ApiReply.Ok(new { status = coins > 0 ? 1 : 0, uid = a.Uid, coin_total = a.Coins, get_coin = coins });
            });
        }

        #endregion
    }
}
