using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

public class ShopTests : GameTest
{
    private static PaymentOrder CurrentOrder
    {
        get { return Field<PaymentOrder>(PaymentManager.Instance, "_currentEvent"); }
    }

    [Fact]
    public void BuyingByQRCodeShowsTheCodeAndTheOrderStaysUnpaid()
    {
        StartToMainMenu();
        SignIn("wx-pay");
        Click(Current, "upgradeBtn");
        AnswerParentLock(true);
        // The device's web view shows the buy page; choosing the first product answers back.
        Assert.True(RunUntil(() => Activity.WebView != null, 1));
        Assert.True(Activity.Buy("1"));
        UIPaySetting pay = Opened<UIPaySetting>(EUITYPE.PaySetting, 10);
        // The coupons issued to every account come: the best usable one is taken off the price.
        Assert.True(RunUntil(() => Field<Text>(pay, "couponSome").text == "¥ -20", 10));
        Assert.True(Field<Text>(pay, "couponSome").gameObject.activeSelf);

        // WeChat in the app needs the app, which no device here has.
        Click(pay, "wxInterPayBtn");
        Assert.Null(CurrentOrder);

        Click(pay, "wxInterSweepBtn");
        Assert.True(RunUntil(() => Field<GameObject>(pay, "wxInterSweepPanel").activeSelf, 10));
        Texture2D code = (Texture2D)Field<RawImage>(pay, "wxInterSweepImg").texture;
        Assert.Equal(256, code.width);
        Assert.NotEqual(new Texture2D(256, 256).EncodeToPNG(), code.EncodeToPNG());
        Assert.EndsWith("¥</color>79", Field<Text>(pay, "moneyTxt").text);

        // The server is asked every 3 seconds and answers unpaid: the order keeps waiting.
        Assert.True(RunUntil(() => Log.Count(l => l.StartsWith("验证订单回调") && l.Contains("\"unpaid\"")) >= 2, 15));
        Assert.Equal(EPAYMENTORDER_STATE.PaymentServerCheck_Wait, CurrentOrder.State);
        Assert.Equal(UserProductPermissionType.None, ProxyPlayer.Instance.ProductPermission);

        Click(pay, "wxInterSweepCloseBtn");
        Assert.False(Field<GameObject>(pay, "wxInterSweepPanel").activeSelf);
        Assert.Null(CurrentOrder);
        Assert.False(PayUIControler.Instance.IsPaying);
        Assert.Empty(Errors);
    }

    [Fact]
    public void AFailedPaymentEndsTheOrderFailedAndSaysSo()
    {
        StartToMainMenu();
        SignIn("wx-fail");
        var results = new List<string>();
        Callback<EPAYMENT_RESULT, PaymentOrder> handle = (result, order) =>
        {
            results.Add(result + "/" + order?.State);
            PayUIControler.Instance.PaymentResultHandle(result, order);
        };

        PaymentManager.Instance.RequestPaymentToServer(PaymentManager.Instance.GetProductInfoByID("1"), null, EPAYMENT_CHANNEL.WXInter, handle);
        Assert.Equal(new[] { "ServerOrderInitSuccess/ServerRequest_Wait" }, results);
        // The server made the order: WeChat is asked to pay it.
        Assert.True(RunUntil(() => CurrentOrder.State == EPAYMENTORDER_STATE.WaitPaymentRequest, 10));
        Assert.StartsWith("S", CurrentOrder.PlatformPaymentId);
        // WeChat answers that the payment failed.
        BroadcastManager.Broadcast<string>(9, "{\"msg_type\":\"pay\",\"channel\":\"interface2\",\"resultStatus\":\"-1\"}");
        Assert.Equal("ClientPayFail/ClientPay_Fail", results.Last());
        Assert.Equal("支付失败||确 定", AlertText());
        ClickAlert("确 定");
        Assert.Null(CurrentOrder);

        // A product the server doesn't sell: the order fails at the server.
        PaymentManager.Instance.RequestPaymentToServer(new PaymentProductInfo(3), null, EPAYMENT_CHANNEL.WXInter, handle);
        Assert.True(RunUntil(() => results.Last() == "ServerOrderErr/ServerRequest_Fail", 10));
        Assert.Equal("支付失败||确 定", AlertText());
        Assert.Equal(UserProductPermissionType.None, ProxyPlayer.Instance.ProductPermission);
    }

    [Fact]
    public void ALockedLessonStaysLockedForAnUnpaidAccount()
    {
        StartToMainMenu();
        SignIn("wx-lock");
        Assert.Equal(UserProductPermissionType.None, ProxyPlayer.Instance.ProductPermission);
        Assert.False(ProxyPlayer.Instance.CheckSectionPayed("A1"));
        Click(Current, "topicCourseBtn");
        LessonTopicChoose lessons = Opened<LessonTopicChoose>(EUITYPE.TopicLessonChoose);
        MainTopicItem first = lessons.GetComponentsInChildren<MainTopicItem>().Single(t => t.listIndex == 1);
        Assert.Equal(ItemState.Lock, Field<ItemState>(first, "CurTopicState"));

        // The server is asked whether the course is bought: it is not, so the upgrade dialog
        // opens instead of the lesson.
        first.intoBtn.onClick.Invoke();
        Assert.Equal(EPAYMENTENTERWAY.BuyLessonChoose_Upgrade, Opened<UIUpgradeDialog>(EUITYPE.UpgradeDialog, 10).ENTERWAY);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TopicStepChoose));
        Assert.Equal(UserProductPermissionType.None, ProxyPlayer.Instance.ProductPermission);
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheCouponListShowsTheCouponsIssuedToTheAccount()
    {
        StartServer(Path.Combine(Root, "server"));
        StartToMainMenu();
        UISetting parentCenter = OpenSettings(0);
        SignIn("wx-coupon");
        // The operator issues a coupon to this account in the server's catalog.
        string file = Path.Combine(Root, "server", "catalog.json");
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(file));
        catalog["Coupons"].AsArray().Add(new JsonObject
        {
            ["coupon_id"] = "9", ["uid"] = ProxyPlayer.Instance.UserAccountInfo.Id, ["start"] = "2020-01-01", ["end"] = "2099-12-31",
            ["title"] = "生日优惠券", ["coupon_value"] = "30", ["desc"] = "",
        });
        File.WriteAllText(file, catalog.ToJsonString());

        Click(parentCenter.GetComponentInChildren<MyAccountDisplayPage>(), "_yhqBtn");
        UICouponListPage coupons = Opened<UICouponListPage>(EUITYPE.CouponListPage);
        Assert.True(RunUntil(() => Field<List<UICouponItem>>(coupons, "_couponItemList") != null, 10));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LoadingSimple));
        Assert.False(Field<GameObject>(coupons, "_noneImg").activeSelf);
        // Two for every account (one out of date) and the one issued; the best starts selected.
        List<UICouponItem> items = Field<List<UICouponItem>>(coupons, "_couponItemList");
        Assert.Equal(new[] { "新用户优惠券:Usable", "限时优惠券:Unavailable", "生日优惠券:Usable" }, items.Select(i => i.coupon.Name + ":" + i.coupon.status));
        Assert.True(items[2].GetComponent<Toggle>().isOn);
        Click(coupons, "_backBtn");
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.CouponListPage));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ClaimingADailyTaskRewardAddsItsCoins()
    {
        StartToMainMenu();
        SignIn("wx-task");
        // Entering the games room reports that task done.
        ProxyTask.Instance.CompleteGamesRoomTask();
        Wait(0.3);
        Click(Current, "userInfoBarBtn");
        UITask board = Opened<UITask>(EUITYPE.Task);
        UIWarpContent list = Field<UIWarpContent>(board, "_taskListView");
        Assert.True(RunUntil(() => Field<ScrollRect>(list, "scrollRect").content.childCount == 6, 10));
        // Signed in, the board shows its six tasks and no login button.
        TaskItem[] rows = board.GetComponentsInChildren<TaskItem>();
        Assert.Equal(6, rows.Length);
        Assert.False(Field<Button>(board, "_loginBtn").gameObject.activeInHierarchy);
        TaskItem[] claimable = rows.Where(r => Field<Button>(r, "_finishBtn").gameObject.activeSelf).ToArray();
        Assert.Equal("玩1次益智游戏", Field<Text>(Assert.Single(claimable), "_descLabel").text);
        // The rows hook their buttons in Start, on their first frame.
        Wait(0.1);

        Click(claimable[0], "_finishBtn");
        Assert.True(RunUntil(() => UIManager.Instance.IsOpen(EUITYPE.CoinGet), 10));
        Assert.Equal(5, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);
        // The board comes back with the task claimed; claiming again gets nothing.
        Assert.True(RunUntil(() => Field<Image>(claimable[0], "_haveFinishedIcon").gameObject.activeSelf, 10));
        ProxyTask.Instance.GetTaskReward("7");
        Wait(0.5);
        Assert.Equal(5, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);
        Assert.Empty(Errors);
    }

    /// <summary>The task board's row of that task, once the board has come.</summary>
    private static TaskItem TaskRow(UITask board, string desc)
    {
        ScrollRect rows = Field<ScrollRect>(Field<UIWarpContent>(board, "_taskListView"), "scrollRect");
        TaskItem row = null;
        Assert.True(RunUntil(() => (row = Array.Find(rows.content.GetComponentsInChildren<TaskItem>(), r => Field<Text>(r, "_descLabel").text == desc)) != null, 10));
        // The rows hook their buttons in Start, on their first frame.
        Wait(0.1);
        return row;
    }

    [Fact]
    public void ReadingAPictureBookFromTheTaskBoardDoesTheReadingTask()
    {
        StartToMainMenu();
        SignIn("wx-read");
        Click(Current, "userInfoBarBtn");
        Click(TaskRow(Opened<UITask>(EUITYPE.Task), "阅读1本绘本"), "_goBtn");
        UIPictureBookChoose books = Opened<UIPictureBookChoose>(EUITYPE.PictureBookChoose, 10);
        Assert.Equal(new[] { "推荐", "动物", "生活" }, Field<List<Toggle>>(books, "_toggleList").ConvertAll(toggle => toggle.name));

        // A free book opens in the device's web view; closing it reports the reading to the server.
        PictureBookListItem cat = Array.Find(books.GetComponentsInChildren<PictureBookListItem>(), item => item.GetInfo().Title == "The Cat");
        cat.GetComponent<Button>().onClick.Invoke();
        Assert.NotNull(Activity.WebView);
        Assert.True(Activity.Back());
        Wait(0.3);

        UIManager.Instance.OpenUI(EUITYPE.Task);
        TaskItem reading = TaskRow(Opened<UITask>(EUITYPE.Task), "阅读1本绘本");
        Assert.True(RunUntil(() => Field<Button>(reading, "_finishBtn").gameObject.activeSelf, 10));
        Click(reading, "_finishBtn");
        Assert.True(RunUntil(() => ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal == 5, 10));
        Assert.Empty(Errors);
    }

    [Fact]
    public void TheWordCastleTaskOpensTheCastleWithTheServersThemesAndWords()
    {
        StartToMainMenu();
        SignIn("wx-words");
        Click(Current, "userInfoBarBtn");
        Click(TaskRow(Opened<UITask>(EUITYPE.Task), "单词城堡学习5个单词"), "_goBtn");
        Opened<UIBase>(EUITYPE.WordCastle, 10);
        Assert.Equal(new[] { "Fruit", "Animals" }, ProxyWordCastle.Instance.ThemeDataList.Select(t => t.ThemeNameEn));

        // As the castle asks for a theme's words, and for a word's sound, which is kept on the device.
        ProxyWordCastle.Instance.GetWordList(ProxyWordCastle.Instance.ThemeDataList[1].Id);
        Assert.True(RunUntil(() => ProxyWordCastle.Instance.WordDataList != null, 10));
        Assert.Equal(new[] { "cat:猫", "dog:狗", "bird:鸟" }, ProxyWordCastle.Instance.WordDataList.Select(w => w.WordEn + ":" + w.WordCh));
        WordCastleWord cat = ProxyWordCastle.Instance.WordDataList[0];
        bool? loaded = null;
        cat.LoadAudio((name, ok) => loaded = ok);
        Assert.True(RunUntil(() => loaded != null, 10));
        Assert.True(loaded);
        Assert.Equal("RIFF", Encoding.ASCII.GetString(File.ReadAllBytes(cat.AudioPath), 0, 4));
        Assert.Empty(Errors);
    }

    [Fact]
    public void ClaimingALevelBonusGivesItsCoinsOnce()
    {
        StartToMainMenu();
        SignIn("wx-level");
        // A step learned with 20 stars, as the archive uploads it: level 3 is reached.
        ProxyNetData.Instance.SubmitLearnRecord(ProxyPlayer.Instance.UserAccountInfo.PAuth, "[]", "20", "A1-1", "0", "false", "true",
            DateTimeOffset.Now.ToUnixTimeSeconds().ToString(), "100", "0");
        Wait(0.3);
        Click(Current, "userInfoBarBtn");
        UITask board = Opened<UITask>(EUITYPE.Task);
        Assert.True(RunUntil(() => Field<Text>(board, "_titleLabel").text == "初级骑士二阶", 10));
        Assert.True(Field<Image>(board, "_giftCanGet").gameObject.activeSelf);

        Click(board, "_giftBtn");
        var titles = Field<List<TitleItem>>(Opened<UITitleBonus>(EUITYPE.TitleBonus, 10), "_titleItems");
        // Levels 2 and 3 are reached and not claimed, the others not reached.
        Assert.Equal(new[] { true, true, false, false, false }, titles.Select(t => Field<Button>(t, "GetBtn").gameObject.activeSelf));
        Wait(0.1);
        Click(titles[1], "GetBtn");
        Assert.True(RunUntil(() => UIManager.Instance.IsOpen(EUITYPE.CoinGet), 10));
        Assert.Equal(20, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);
        Assert.True(RunUntil(() => Field<Image>(titles[1], "ReceivedImg").gameObject.activeSelf, 10));
        Assert.False(Field<Button>(titles[1], "GetBtn").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ExchangingHeadWearForCoinsAndWearingIt()
    {
        StartToMainMenu();
        SignIn("wx-store");
        // Three topics' bonuses: 60 coins.
        foreach (string topic in new[] { "A1", "A2", "B1" })
        {
            ProxyNetData.Instance.GetCourseBonus(ProxyPlayer.Instance.UserAccountInfo.PAuth, topic);
        }
        Wait(0.5);
        bool synced = false;
        ProxyPlayer.Instance.GetUserInfoFromServer(code => synced = true);
        Assert.True(RunUntil(() => synced, 10));
        Assert.Equal(60, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);

        Click(Current, "userInfoBarBtn");
        Click(Opened<UITask>(EUITYPE.Task), "_storeBtn");
        Opened<UIMall>(EUITYPE.Mall, 10);
        Wait(0.1);
        MallItem[] goods = Opened<UIMall>(EUITYPE.Mall).GetComponentsInChildren<MallItem>();
        // 50 coins is affordable, 80 and 120 are not.
        Assert.Equal(new[] { "X 50:enough", "X 80:notEnough", "X 120:notEnough" },
            goods.Select(m => Field<Text>(m, "_costLabel").text + ":" + Field<Controller>(m, "_statusController").GetSelectedState()));

        // Asked for 80 coins, the alert says why it refuses and offers only to close or to study.
        Click(goods[1], "_mallBtn");
        UIStoreAlert refused = Opened<UIStoreAlert>(EUITYPE.StoreAlert);
        Click(refused, "_confirmBtn");
        Assert.True(RunUntil(() => Field<Controller>(refused, "_typeController").GetSelectedState() == "coinNotEnough", 10));
        Assert.Equal(new[] { "_closeBtn", "_studyBtn" }, refused.GetComponentsInChildren<Button>().Select(b => b.name));
        Assert.Equal("金币不足，快去学习赚金币吧", Assert.Single(refused.GetComponentsInChildren<Text>(), t => t.text != "").text);
        Click(refused, "_closeBtn");

        Click(goods[0], "_mallBtn");
        UIStoreAlert exchange = Opened<UIStoreAlert>(EUITYPE.StoreAlert);
        Assert.Equal(new[] { "_confirmBtn", "_closeBtn" }, exchange.GetComponentsInChildren<Button>().Select(b => b.name));
        Click(exchange, "_confirmBtn");
        Assert.True(RunUntil(() => ProxyPlayer.Instance.UserAccountInfo.GameInfo.HaveHeadDress.Contains("5"), 10));
        Assert.Equal(10, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);
        UIStoreAlert success = Opened<UIStoreAlert>(EUITYPE.StoreAlert);
        Assert.Equal("success", Field<string>(success, "_type"));

        // Trying it on opens my head wear on the owned page; wearing it is saved.
        Click(success, "_successBtn");
        UIMyHeadDress mine = Opened<UIMyHeadDress>(EUITYPE.MyHeadDress, 10);
        MHDDressView owned = Field<MHDDressView>(mine, "_dressView");
        MHDDressItem dress5 = owned.GetComponentsInChildren<MHDDressItem>().Single(d => Field<int>(d, "_dressId") == 5);
        Wait(0.1);
        Click(dress5, "_dressBtn");
        Click(owned, "_confirmBtn");
        // The server's answer to wearing it saves the account's info again.
        Assert.True(RunUntil(() => Log.Exists(l => l.StartsWith("上传通用数据回调")), 10));
        synced = false;
        ProxyPlayer.Instance.GetUserInfoFromServer(code => synced = true);
        Assert.True(RunUntil(() => synced, 10));
        Assert.Equal(5, ProxyPlayer.Instance.UserAccountInfo.GameInfo.HeadDress);
        Assert.Equal(10, ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal);
        Assert.Empty(Errors);
    }
}
