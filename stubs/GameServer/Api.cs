// Stands in for the game's server: answers each request the game makes, in the shapes its
// parsers read (CmdRequestData, HttpHandleParser, ProxyPlayer, PaymentManager, ADVSystem, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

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
        /// <summary>The operator's catalog as read for the request being answered.</summary>
        private Catalog _catalog;
        private readonly Dictionary<string, Func<ApiRequest, ApiReply>> _handlers;

        public Api(Store store)
        {
            _store = store;
            _handlers = new Dictionary<string, Func<ApiRequest, ApiReply>>
            {
                ["init/getPrivacy"] = GetPrivacy,
                ["page/Start_ads"] = Page,
                ["page/Home_pop_ads"] = Page,
                ["page/leadBuyAd"] = Page,
                ["page/expLeadBuyAd"] = Page,
                ["page/versionUpdate"] = GetVersion,
                ["page/NavigationSwitch"] = Page,
                ["page/Discovery"] = Page,
                ["page/DiscoveryList"] = Page,
                ["page/ParentCenter2"] = Page,
                ["page/ParentCenterShare"] = Page,
                ["page/AppRecommendPopup"] = Page,
                ["info/setdevice"] = r => ApiReply.Ok(new { code = "ok" }),
                ["info/getTempUserInfo"] = GetGuestInfo,
                ["user/Login"] = Login,
                ["info/getUserInfo"] = r => WithAccount(r, a => ApiReply.Ok(new { code = "ok", userinfo = UserInfo(a) })),
                ["info/setUserInfo"] = SetUserInfo,
                ["info/setUserGameInfo"] = SetUserGameInfo,
                ["info/updatePrivacy"] = SetPrivacy,
                // Alipay, WeChat in the app and WeChat by QR code (UIPaySetting's codes 2, 3, 4).
                ["order/interface1"] = r => ApiReply.Ok(new { result = new { pay_type = new[] { 2, 3, 4 } } }),
                // Whatever the catalog says, no product is bought.
                ["order/getProductInfo"] = r => ApiReply.Ok(_catalog.Products.Select(p => Catalog.With(p, new Dictionary<string, object> { ["is_buy"] = false })).ToArray()),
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
                ["coupon/getCouponList"] = r => WithAccount(r, a => ApiReply.Ok(Coupons(a, r.Secret("productid")))),
                ["info/setRecord"] = SetStepRecord,
                ["info/getRecord"] = GetStepRecords,
                ["info/setTopicRecord"] = SetTopicRecord,
                ["info/getTopicRecord"] = GetTopicRecord,
                ["info/getRecordSaveTime"] = GetSaveTimes,
                ["info/commitAudioFile"] = SetAudio,
                ["info/getCourseBonus"] = GetCourseBonus,
                ["info/getFirstShareBonus"] = GetFirstShareBonus,
                ["exchange/index"] = r => WithAccount(r, a => ApiReply.Ok(new { uid = a.Uid, coin_total = a.Coins, head_dress = a.HeadDress, head_ad = new object[0], list = StoreList(a) })),
                ["exchange/getHeadDress"] = r => WithAccount(r, a => ExchangeHeadDress(a, r.Secret("head_dress"))),
                ["exchange/useHeadDress"] = r => WithAccount(r, a => UseHeadDress(a, r.Secret("head_dress"))),
                ["task/index"] = r => WithAccount(r, a => ApiReply.Ok(TaskBoard(a, _catalog.Tasks))),
                ["task/completeTask"] = r => WithAccount(r, a => CompleteTask(a, r.Secret("type"))),
                // Closing a picture book's page and the word castle's task report do the reading
                // and the word task (TaskItem's types 5 and 6).
                ["pictureBook/pictureTask"] = r => WithAccount(r, a => CompleteTask(a, "5")),
                ["word/wordTask"] = r => WithAccount(r, a => CompleteTask(a, "6")),
                ["task/getReward"] = r => WithAccount(r, a => ClaimTask(a, r.Secret("type"))),
                ["task/levelReward"] = r => WithAccount(r, a => ApiReply.Ok(LevelRewards(a))),
                ["task/getLevelReward"] = r => WithAccount(r, a => ClaimLevel(a, ToInt(r.Secret("level")))),
                ["SMS/SendBindCode"] = r => WithAccount(r, a => SendCode(a, r.Secret("mobile"))),
                ["user/BindMobile"] = r => WithAccount(r, a => BindMobile(a, r.Secret("mobile"), r.Secret("mobile_code"), true)),
                ["user/UnbindMobile"] = r => WithAccount(r, a => BindMobile(a, r.Secret("mobile"), r.Secret("mobile_code"), false)),
                // No invite code is known.
                ["invite/use_invite_code"] = r => ApiReply.Ok(new { code = false, msg = "邀请码无效" }),
                ["pictureBook/getTheme"] = r => ApiReply.Ok(_catalog.PictureBookThemes),
                ["pictureBook/list"] = PictureBooks,
                ["pictureBook/getDetail"] = PictureBook,
                ["pictureBook/incPictureView"] = CountView,
                ["pictureBook/getShare"] = r => ApiReply.Ok(_catalog.PictureBookShare),
                ["word/themeList"] = r => ApiReply.Ok(new { list = _catalog.WordThemes }),
                ["word/wordList"] = r => ApiReply.Ok(new { list = Catalog.Where(_catalog.Words, "theme_id", r.Secret("theme_id")) }),
            };
        }

        public ApiReply Handle(ApiRequest r)
        {
            _catalog = _store.ReadCatalog(r.Host);
            if (r.Path.EndsWith("/privacy") || r.Path.EndsWith("/protocol"))
            {
                return ApiReply.Bytes(Encoding.UTF8.GetBytes("本地测试服务器：不收集任何信息。\nLocal test server: nothing is collected."), "text/plain; charset=utf-8");
            }
            if (r.Path.Contains("/audio/"))
            {
                return GetAudio(r);
            }
            if (r.Path.Contains("/pic/"))
            {
                return ApiReply.Bytes(Picture, "image/png");
            }
            if (r.Path.Contains("/words/"))
            {
                byte[] file = _store.DataFile("words/" + Path.GetFileName(r.Path));
                return file == null ? ApiReply.NotFound(r.Path) : ApiReply.Bytes(file, r.Path.EndsWith(".wav") ? "audio/wav" : "audio/mpeg");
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

        /// <summary>
        /// The version the catalog offers (with its page), forced or not as the catalog says, else
        /// the one the client reports, so no update is offered.
        /// </summary>
        private ApiReply GetVersion(ApiRequest r)
        {
            if (_catalog.AppVersion != "")
            {
                return ApiReply.Ok(new { url = "http://" + r.Host + "/xyyApp/apk", version = _catalog.AppVersion, force = _catalog.ForceUpdate, desp = "新版本" });
            }
            return ApiReply.Ok(new { url = "", version = r.AppVersion ?? "", force = 0, desp = "" });
        }

        /// <summary>
        /// The one picture the server holds, a blank (white) PNG of the screen's size, 1920 x 1080
        /// (blank.png beside this file), as wide as the start ad and the home page's pop-up ad need:
        /// the ads, the share pictures and the book covers.
        /// </summary>
        private static readonly byte[] Picture = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "blank.png"));

        /// <summary>
        /// The page module's data as the operator set it; a page not in the catalog answers data
        /// null, which the game reads as "no ad" and goes on.
        /// </summary>
        private ApiReply Page(ApiRequest r)
        {
            JsonElement data;
            return ApiReply.Ok(_catalog.Pages.TryGetValue(r.Query["ac"], out data) ? (object)data : null);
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
            // LoginManager reads pauth, uid, nick and how the guest's purchases went to the
            // account: a guest never has any, so there is never anything to move ("no_need").
            return ApiReply.Ok(new { code = "ok", pauth = account.PAuth, uid = account.Uid, nick = account.Nick, permission_sync = "no_need", userinfo = UserInfo(account) });
        }

        /// <summary>
        /// The text-message service's stand-in is the server's log: a code for the number is
        /// printed there as the message, and kept for binding or unbinding that number. A code is
        /// good for the 30 minutes the message names: asked again within them, the same code is
        /// sent again.
        /// </summary>
        private static ApiReply SendCode(Account a, string mobile)
        {
            string code = GoodCode(a, mobile);
            if (code == null)
            {
                code = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                a.SentCode = mobile + ":" + code + ":" + DateTime.UtcNow.Ticks;
            }
            Console.WriteLine("text message to " + mobile + ": 验证码 " + code + "，30分钟内有效");
            return ApiReply.Ok(new { code = "success", codetext = "" });
        }

        /// <summary>The code sent to that number while it is good, else null.</summary>
        private static string GoodCode(Account a, string mobile)
        {
            string[] sent = a.SentCode.Split(':');
            return sent.Length == 3 && sent[0] == mobile && DateTime.UtcNow < new DateTime(long.Parse(sent[2]), DateTimeKind.Utc).AddMinutes(30) ? sent[1] : null;
        }

        /// <summary>
        /// The code last sent to that number, while good, binds it to the account, or unbinds it if
        /// it is the bound one, and is used up; anything else is refused.
        /// </summary>
        private static ApiReply BindMobile(Account a, string mobile, string code, bool bind)
        {
            if (code == null || GoodCode(a, mobile) != code || !bind && mobile != a.Mobile)
            {
                return ApiReply.Ok(new { code = "fail", codetext = "验证码错误" });
            }
            a.SentCode = "";
            a.Mobile = bind ? mobile : "";
            return ApiReply.Ok(new { code = "success", codetext = bind ? "绑定成功" : "解绑成功" });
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
                    bind_mobile = a.Mobile,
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
                    have_head_dress = a.HaveHeadDress.ToArray(),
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
            Dictionary<string, JsonElement> product = _catalog.Products.Find(p => Catalog.Text(p, "productid") == productId);
            if (product == null)
            {
                return ApiReply.Ok(new { code = "product_error" });
            }
            // In cents (UIPaySetting shows 9900 as ¥99), the product's price in yuan, less a
            // coupon the account may use on it.
            decimal price = decimal.Parse(Catalog.Text(product, "present_price"));
            Dictionary<string, JsonElement> coupon = account == null ? null
                : AccountCoupons(account).FirstOrDefault(c => Catalog.Text(c, "coupon_id") == r.Secret("couponid") && Usable(c, productId));
            if (coupon != null)
            {
                price = Math.Max(0, price - decimal.Parse(Catalog.Text(coupon, "coupon_value")));
            }
            Order order = new Order
            {
                OrderId = "S" + (_store.NextOrder++).ToString("D8"),
                Uid = account?.Uid,
                DeviceId = r.Secret("device_id"),
                ProductId = productId,
                Method = r.Query["ac"],
                Channel = r.Secret("channel"),
                CouponId = coupon == null ? "" : Catalog.Text(coupon, "coupon_id"),
                Price = (int)(price * 100),
            };
            _store.Orders.Add(order);
            var info = new { orderid = order.OrderId, productid = productId, price = order.Price };
            switch (order.Method)
            {
                case "interface3":
                    // Signed as MD5Translation.EncodeWXCodeInterUrl checks it: MD5 of the code
                    // URL followed by the signing key, in lowercase hex.
                    string sign = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(order.OrderId + "xmWxCodeInterSignKey")));
                    return ApiReply.Ok(new { code = "ok", orderid = order.OrderId, code_url = order.OrderId, sign = sign, price = order.Price });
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

        #region coupons

        /// <summary>The coupons issued to the account ("uid") or to every account ("uid" "").</summary>
        private IEnumerable<Dictionary<string, JsonElement>> AccountCoupons(Account a)
        {
            return _catalog.Coupons.Where(c => Catalog.Text(c, "uid") == "" || Catalog.Text(c, "uid") == a.Uid);
        }

        /// <summary>
        /// Usable from its "start" day to its "end" day ("yyyy-MM-dd"), on the product asked about
        /// if its "products" name it or name none. No order is ever paid, so none is used up.
        /// </summary>
        private static bool Usable(Dictionary<string, JsonElement> coupon, string productId)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            JsonElement products;
            bool forProduct = productId == "" || !coupon.TryGetValue("products", out products)
                || products.GetArrayLength() == 0 || products.EnumerateArray().Any(p => p.ToString() == productId);
            return forProduct && string.CompareOrdinal(Catalog.Text(coupon, "start"), today) <= 0 && string.CompareOrdinal(today, Catalog.Text(coupon, "end")) <= 0;
        }

        /// <summary>The list CouponInfo reads: "type" 1 usable, 0 not (CouponStatusType), and the days it holds.</summary>
        private object[] Coupons(Account a, string productId)
        {
            return AccountCoupons(a).Select(c => (object)Catalog.With(c, new Dictionary<string, object>
            {
                ["type"] = Usable(c, productId) ? 1 : 0,
                ["time_str"] = Catalog.Text(c, "start") + " 至 " + Catalog.Text(c, "end"),
            })).ToArray();
        }

        #endregion

        #region picture books

        /// <summary>
        /// The books of the theme asked for; theme 0, the one the game puts first as "推荐", holds
        /// the books marked "recommend". Every list is one page.
        /// </summary>
        private ApiReply PictureBooks(ApiRequest r)
        {
            string themeId = r.Secret("theme_id");
            Dictionary<string, JsonElement>[] books = themeId == "0"
                ? Catalog.Where(_catalog.PictureBooks, "recommend", "1")
                : Catalog.Where(_catalog.PictureBooks, "theme_id", themeId);
            return ApiReply.Ok(new { theme = new { id = ToInt(themeId) }, list = books });
        }

        /// <summary>One book with how often it was viewed; its type is "免费" for a free book (ProxyPictureBook.DecodePictureBookDetails).</summary>
        private ApiReply PictureBook(ApiRequest r)
        {
            string id = r.Secret("id");
            Dictionary<string, JsonElement> book = _catalog.PictureBooks.Find(b => Catalog.Text(b, "id") == id);
            if (book == null)
            {
                return ApiReply.Fail("no picture book " + id);
            }
            return ApiReply.Ok(Catalog.With(book, new Dictionary<string, object>
            {
                ["view"] = _store.BookViews.GetValueOrDefault(id),
                ["type"] = Catalog.Text(book, "free") == "1" ? "免费" : Catalog.Text(book, "type"),
            }));
        }

        private ApiReply CountView(ApiRequest r)
        {
            string id = r.Secret("id");
            _store.BookViews[id] = _store.BookViews.GetValueOrDefault(id) + 1;
            return ApiReply.Ok(new { id = id, view = _store.BookViews[id] });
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

        #region head wear, daily tasks and levels

        /// <summary>Head wear sold for coins, as StreamingAssets/data/headwear.json prices it; the other ids come with levels.</summary>
        private static readonly Dictionary<string, int> HeadDressCoins = new Dictionary<string, int> { ["5"] = 50, ["6"] = 80, ["7"] = 120 };

        /// <summary>The game's levels (StreamingAssets/data/level.json): id, name, stars needed, coin reward, head wear reward.</summary>
        private static readonly (int Id, string Name, int Star, int Coin, int HeadDress)[] Levels =
        {
            (1, "见习骑士", 0, 0, 0),
            (2, "初级骑士", 10, 0, 2),
            (3, "初级骑士二阶", 20, 20, 0),
            (4, "中级骑士", 40, 0, 3),
            (5, "中级骑士二阶", 60, 30, 0),
            (6, "高级骑士", 90, 0, 4),
        };

        private static object[] StoreList(Account a)
        {
            return HeadDressCoins.Select(p => (object)new { dress = ToInt(p.Key), status = a.HaveHeadDress.Contains(p.Key) ? 1 : 0, coin = p.Value }).ToArray();
        }

        /// <summary>The reply's "coin" is the price paid; unknown, owned or unaffordable head wear fails.</summary>
        private ApiReply ExchangeHeadDress(Account a, string id)
        {
            int coin;
            if (!HeadDressCoins.TryGetValue(id, out coin) || a.HaveHeadDress.Contains(id) || a.Coins < coin)
            {
                return ApiReply.Fail("head dress " + id + " cannot be exchanged");
            }
            a.Coins -= coin;
            a.HaveHeadDress.Insert(0, id);
            return ApiReply.Ok(new { uid = a.Uid, head_dress = ToInt(id), coin = coin, coin_total = a.Coins });
        }

        private ApiReply UseHeadDress(Account a, string id)
        {
            if (id != "1" && !a.HaveHeadDress.Contains(id))
            {
                return ApiReply.Fail("head dress " + id + " not owned");
            }
            a.HeadDress = id;
            return ApiReply.Ok(new { uid = a.Uid, head_dress = ToInt(id) });
        }

        private static int Stars(Account a)
        {
            return a.Steps.Values.Sum(s => ToInt(s.GetValueOrDefault("history_star_score")));
        }

        /// <summary>0 not reached, 1 reached and not claimed, 2 claimed (TaskLevelBonusItemData.RewardStatus).</summary>
        private static int LevelStatus(Account a, (int Id, string Name, int Star, int Coin, int HeadDress) level)
        {
            return a.LevelsClaimed.Contains(level.Id) ? 2 : Stars(a) >= level.Star ? 1 : 0;
        }

        /// <summary>The tasks done and claimed are kept for one day.</summary>
        private static void NewDay(Account a)
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            if (a.TaskDay != today)
            {
                a.TaskDay = today;
                a.TasksDone.Clear();
                a.TasksClaimed.Clear();
            }
        }

        /// <summary>
        /// A daily task with a "course" (A or B) is done by a step of that course saved today, the
        /// others by the game's report (task/completeTask, pictureBook/pictureTask, word/wordTask).
        /// </summary>
        private static bool TaskDone(Account a, Dictionary<string, JsonElement> task)
        {
            string course = Catalog.Text(task, "course");
            if (course == "")
            {
                // "times": the reports that do it (the word task's words learned); one if not given.
                return a.TasksDone.Count(t => t == Catalog.Text(task, "type")) >= Math.Max(1, ToInt(Catalog.Text(task, "times")));
            }
            return a.Steps.Values.Any(s => s["id"].StartsWith(course)
                && DateTimeOffset.FromUnixTimeSeconds(ToInt(s.GetValueOrDefault("save_time"))).LocalDateTime.Date == DateTime.Today);
        }

        /// <summary>The board TaskData.ParseFromJson reads; task status 0 to do, 1 to claim, 2 claimed.</summary>
        private static object TaskBoard(Account a, List<Dictionary<string, JsonElement>> tasks)
        {
            NewDay(a);
            int stars = Stars(a);
            var level = Levels.Last(l => stars >= l.Star);
            var next = Levels.FirstOrDefault(l => l.Star > stars);
            return new
            {
                uid = a.Uid,
                nick = a.Nick,
                sex = a.Sex,
                usericon = a.UserIcon,
                coin_total = a.Coins,
                star_total = stars,
                level = level.Id,
                level_title = level.Name,
                next_star = next.Id == 0 ? level.Star : next.Star,
                reward_num = Levels.Count(l => (l.Coin > 0 || l.HeadDress > 0) && LevelStatus(a, l) == 1),
                task_list = tasks.Select(t => Catalog.With(t, new Dictionary<string, object>
                {
                    ["topic"] = Catalog.Text(t, "course") == "" ? "" : Catalog.Text(t, "course") + "1",
                    ["step_id"] = Catalog.Text(t, "course") == "" ? "" : Catalog.Text(t, "course") + "1-1",
                    ["step_type"] = 0,
                    ["status"] = a.TasksClaimed.Contains(Catalog.Text(t, "type")) ? 2 : TaskDone(a, t) ? 1 : 0,
                    ["progress"] = TaskDone(a, t) ? 1 : 0,
                    ["complete"] = 1,
                })).ToArray(),
            };
        }

        private ApiReply CompleteTask(Account a, string type)
        {
            NewDay(a);
            a.TasksDone.Add(type);
            return ApiReply.Ok(new { type = ToInt(type) });
        }

        /// <summary>A task not done, or claimed already, fails; the reply's "coin" is the reward.</summary>
        private ApiReply ClaimTask(Account a, string type)
        {
            NewDay(a);
            Dictionary<string, JsonElement> task = _catalog.Tasks.Find(t => Catalog.Text(t, "type") == type);
            if (task == null || a.TasksClaimed.Contains(type) || !TaskDone(a, task))
            {
                return ApiReply.Fail("task " + type + " cannot be claimed");
            }
            a.TasksClaimed.Add(type);
            int coin = ToInt(Catalog.Text(task, "coin"));
            a.Coins += coin;
            return ApiReply.Ok(new { type = ToInt(type), coin = coin, coin_total = a.Coins });
        }

        /// <summary>The levels with a reward, as TaskLevelBonusItemData reads them ("reward": 1 or 2 coins, 3 head wear).</summary>
        private static object[] LevelRewards(Account a)
        {
            return Levels.Where(l => l.Coin > 0 || l.HeadDress > 0).Select(l => (object)new
            {
                level = l.Id,
                title = l.Name,
                status = LevelStatus(a, l),
                reward = l.Coin >= 30 ? 2 : l.Coin > 0 ? 1 : 3,
                coin = l.Coin,
                reward_id = l.HeadDress,
            }).ToArray();
        }

        /// <summary>A level reached and not claimed gives its coins or head wear; anything else fails.</summary>
        private ApiReply ClaimLevel(Account a, int id)
        {
            var level = Levels.FirstOrDefault(l => l.Id == id);
            if (level.Id == 0 || (level.Coin == 0 && level.HeadDress == 0) || LevelStatus(a, level) != 1)
            {
                return ApiReply.Fail("level " + id + " reward cannot be claimed");
            }
            a.LevelsClaimed.Add(id);
            a.Coins += level.Coin;
            if (level.HeadDress > 0 && !a.HaveHeadDress.Contains(level.HeadDress.ToString()))
            {
                a.HaveHeadDress.Insert(0, level.HeadDress.ToString());
            }
            int stars = Stars(a);
            return ApiReply.Ok(new { uid = a.Uid, get_level = id, level = Levels.Last(l => stars >= l.Star).Id });
        }

        #endregion
    }
}
