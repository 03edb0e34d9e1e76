using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>
/// Login, logout, login failures, the account page and binding, from the screens the game opens
/// them from, with the server stand-in.
/// </summary>
public class AccountTests : GameTest
{
    [Fact]
    public void LoggingInWithoutTheDevicesAccountEndsAsAHandledFailure()
    {
        StartToMainMenu();
        // A guest's account on the server (asked for when a guest's Apple order is checked) is
        // an unpaid guest.
        ProxyNetData.Instance.GetGuestInfo();
        Assert.True(RunUntil(() => !string.IsNullOrEmpty(ProxyPlayer.Instance.UserAccountInfo.Id), 10));
        Assert.False(ProxyPlayer.Instance.IsLogin);
        Assert.Equal(UserProductPermissionType.None, ProxyPlayer.Instance.ProductPermission);
        bool? finished = null;
        UIManager.Instance.OpenUI(EUITYPE.Login, ui => ((UILogin)ui).OnLoginFinish = ok => finished = ok);
        UILogin login = Opened<UILogin>(EUITYPE.Login);

        // The device's sign-in page has no account to sign in with and answers cancelled: the
        // login fails and the page takes input again.
        Click(login, "loginBtn");
        Assert.True(RunUntil(() => Field<bool>(login, "_handelAble"), 1));
        Assert.False(ProxyPlayer.Instance.IsLogin);
        Assert.Null(finished);

        // Going on as a guest is asked once more, then ends the page unlogged.
        Click(login, "touristsBtn");
        Assert.StartsWith("建议您使用登录|", AlertText());
        Assert.EndsWith("|继续试玩/登录", AlertText());
        ClickAlert("继续试玩");
        Assert.False(finished);
        UIManager.Instance.CloseUI(EUITYPE.Login);

        // The parent center's account tab asks a guest to log in, with the same outcome; once the
        // device holds an account, its page signs in with it.
        UISetting parentCenter = OpenSettings(0);
        SettingLoginPage loginPage = Field<SettingLoginPage>(parentCenter, "_loginPage");
        Assert.True(loginPage.gameObject.activeSelf);
        Click(loginPage, "_loginBtn");
        Wait(0.1);
        Assert.False(ProxyPlayer.Instance.IsLogin);
        Assert.True(loginPage.gameObject.activeSelf);
        Activity.Account = "wx-page";
        Click(loginPage, "_loginBtn");
        Assert.True(RunUntil(() => !loginPage.gameObject.activeSelf, 10));
        Assert.True(ProxyPlayer.Instance.IsLogin);
        Assert.Empty(Errors);
    }

    [Fact]
    public void SigningInShowsTheServersAccountAndLoggingOutReturnsToTheGuest()
    {
        StartToMainMenu();
        UISetting parentCenter = OpenSettings(0);
        SignIn("wx-logout");
        Assert.True(ProxyPlayer.Instance.IsLogin);
        Assert.True(ProxyPlayer.Instance.LastLoginInfo.IsLogined);
        Assert.Equal((int)LoginManager.LoginType.WeChat, ProxyPlayer.Instance.LastLoginInfo.LoginType);
        Assert.Equal(PermissionSyncResult.NoNeed, LoginManager.Instance.PermissionSynResult);

        // The account tab shows the account once the login is done.
        MyAccountDisplayPage account = parentCenter.GetComponentInChildren<MyAccountDisplayPage>();
        Assert.False(Field<SettingLoginPage>(parentCenter, "_loginPage").gameObject.activeSelf);
        Assert.Equal("ID:" + ProxyPlayer.Instance.UserAccountInfo.Id, Field<Text>(account, "_idLabel").text);
        Assert.Equal("已微信登录", Field<Text>(account, "_loginTypeLabel").text);

        Click(account, "_exitBtn");
        Assert.Equal("退出登录|账号退出后学习进度将无法同步\n确定退出吗?|确定/取消", AlertText());
        ClickAlert("确定");
        Assert.False(ProxyPlayer.Instance.IsLogin);
        Assert.False(ProxyPlayer.Instance.LastLoginInfo.IsLogined);
        Assert.True(Field<SettingLoginPage>(parentCenter, "_loginPage").gameObject.activeSelf);
        Assert.Empty(Errors);
    }

    [Fact]
    public void EachLoginFailureGetsItsHandling()
    {
        StartToMainMenu();
        SignIn("wx-expired");
        // The server no longer knows this login: the task board's request is answered
        // "pauth_error", so the account is logged out and asked to log in again; the alert's
        // login button signs in again on the device's page.
        ProxyPlayer.Instance.UserAccountInfo.PAuth = "expired";
        Click(Current, "userInfoBarBtn");
        Assert.True(RunUntil(() => AlertText() != null, 10));
        Assert.Equal("登录提示|登录已过期\n请重新登录|取消/登录", AlertText());
        Assert.False(ProxyPlayer.Instance.IsLogin);
        Assert.False(ProxyPlayer.Instance.LastLoginInfo.IsLogined);
        int mark = Log.Count;
        ClickAlert("登录");
        Assert.True(RunUntil(() => Log.FindIndex(mark, line => line.Contains("同步数据结果:True")) >= 0, 20));
        Assert.True(ProxyPlayer.Instance.IsLogin);

        // The other branches of DealLoginException, each on a logged-in account.
        (GetUserInfoResultCode code, string alert, bool loggedOut)[] cases =
        {
            (GetUserInfoResultCode.NetError, null, false),
            (GetUserInfoResultCode.NoLogged, "登录提示|为了学习进度保存和多设备共享\n请先登录哦|取消/登录", false),
            (GetUserInfoResultCode.ServerMaintenance, "服务器维护中|请稍后再试|确定", false),
            (GetUserInfoResultCode.DeviceDiff, "登录提示|账号已在其他设备登录\n请重新登录|取消/登录", true),
            (GetUserInfoResultCode.Disable, "登录提示|账号已失效\n请使用其他账号登录|取消/登录", true),
            (GetUserInfoResultCode.NotPayed, null, false),
        };
        foreach (var c in cases)
        {
            ProxyPlayer.Instance.SaveLastLoginInfo("100001", (int)LoginManager.LoginType.QQ, "");
            ProxyPlayer.Instance.UserAccountInfo.PAuth = "x";
            LoginManager.Instance.DealLoginException(c.code);
            Assert.True(c.alert == AlertText(), c.code + ": " + AlertText());
            Assert.True(c.loggedOut != ProxyPlayer.Instance.IsLogin, c.code.ToString());
            Assert.True(c.loggedOut != ProxyPlayer.Instance.LastLoginInfo.IsLogined, c.code.ToString());
            UIManager.Instance.CloseUI(EUITYPE.Alert);
        }
        Assert.Empty(Errors);
    }

    [Fact]
    public void EditingTheNickAndBirthdayIsSavedToTheServer()
    {
        StartToMainMenu();
        UISetting parentCenter = OpenSettings(0);
        SignIn("wx-edit");
        MyAccountDisplayPage account = parentCenter.GetComponentInChildren<MyAccountDisplayPage>();
        Click(account, "_editBtn");
        MyAccountEditPage edit = parentCenter.GetComponentInChildren<MyAccountEditPage>();
        Assert.False(account.gameObject.activeSelf);
        Field<InputField>(edit, "_nickInput").text = "小明";
        // The date picker opens on three years ago today, with nothing set yet; its text template
        // stays hidden and a wheel keeps one position per entry.
        Click(edit, "_birthInputBtn");
        UIDateChoose picker = Opened<UIDateChoose>(EUITYPE.DateChoose);
        Wait(0.1);
        DateTime threeYearsAgo = DateTime.Now.AddYears(-3);
        Assert.Equal(threeYearsAgo.Year + "-" + threeYearsAgo.Month + "-" + threeYearsAgo.Day,
            Field<string>(picker, "_year") + "-" + Field<string>(picker, "_month") + "-" + Field<string>(picker, "_day"));
        Assert.False(picker._textPatten.activeSelf);
        Assert.Equal(Field<List<string>>(picker, "_dayList").Count, Field<List<int>>(picker, "_initDayLocal").Count);

        // A day past the end of a shorter month becomes its last day: 2019-1-30, then February.
        Action<GridLayoutGroup, int> scroll = (wheel, index) =>
        {
            wheel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (index - 1) * 80);
            Wait(0.1);
        };
        scroll(picker.YearGrid, 2019 - picker.StartYear + 1);
        scroll(picker.MonthGrid, 1);
        scroll(picker.DayGrid, 30);
        scroll(picker.MonthGrid, 2);
        Click(picker, "OkBtn");
        string birthday = "2019-2-28";
        Assert.Equal(birthday, Field<Text>(edit, "_birthInputLabel").text);
        Click(edit, "_saveBtn");
        Assert.True(RunUntil(() => account.gameObject.activeSelf, 10));
        Assert.Matches("^[0-9]+岁", Field<Text>(account, "_ageLabel").text);

        // What the server now holds comes back with the account.
        Wait(0.5);
        bool synced = false;
        ProxyPlayer.Instance.GetUserInfoFromServer(code => synced = code == GetUserInfoResultCode.Success);
        Assert.True(RunUntil(() => synced, 10));
        Assert.Equal("小明", ProxyPlayer.Instance.UserAccountInfo.UserName);
        Assert.Equal(birthday, ProxyPlayer.Instance.UserAccountInfo.Birthday);

        // The task board edits the nick and the sex.
        Click(parentCenter, "_closeBtn");
        Click(Opened<UIMainMenu>(EUITYPE.MainMenu), "userInfoBarBtn");
        UITask board = Opened<UITask>(EUITYPE.Task);
        EditInfoView editInfo = Field<EditInfoView>(board, "_editInfoView");
        Assert.False(editInfo.gameObject.activeSelf);
        Click(board, "_editBtn");
        Assert.True(editInfo.gameObject.activeSelf);
        // The view hooks its buttons in Start, on its first frame. An empty nick is refused by a toast.
        Wait(0.1);
        Field<InputField>(editInfo, "_nickInput").text = " ";
        Click(editInfo, "_okBtn");
        Assert.Equal("昵称不能为空", Activity.Toast);
        Field<InputField>(editInfo, "_nickInput").text = "小红";
        Field<Toggle>(editInfo, "_girl").isOn = true;
        Assert.False(Field<Toggle>(editInfo, "_boy").isOn);
        Click(editInfo, "_okBtn");
        Assert.True(RunUntil(() => !editInfo.gameObject.activeSelf, 10));
        Wait(0.5);
        synced = false;
        ProxyPlayer.Instance.GetUserInfoFromServer(code => synced = code == GetUserInfoResultCode.Success);
        Assert.True(RunUntil(() => synced, 10));
        Assert.Equal("小红", ProxyPlayer.Instance.UserAccountInfo.UserName);
        Assert.Equal(2, ProxyPlayer.Instance.UserAccountInfo.UserSex);
        Assert.Empty(Errors);
    }

    [Fact]
    public void ATextMessagesCodeBindsThePhoneAndAnInviteCodeIsRefused()
    {
        StartToMainMenu();
        UISetting parentCenter = OpenSettings(0);
        SignIn("wx-bind");
        MyAccountDisplayPage account = parentCenter.GetComponentInChildren<MyAccountDisplayPage>();
        UIBindMobile bind = Field<UIBindMobile>(parentCenter, "_uiBindMobile");
        Assert.False(bind.gameObject.activeSelf);
        Click(account, "_bindMobileBtn");
        Assert.True(bind.gameObject.activeSelf);
        Assert.Equal("绑定手机号", Field<Text>(bind, "_title").text);

        // The server prints the text message it would send.
        StringWriter server = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(TextWriter.Synchronized(server));
        Field<InputField>(bind, "_mobileInputLabel").text = "13800000000";
        Click(bind, "_getVerifyCodeBtn");
        Assert.True(RunUntil(() => Log.Exists(l => l.StartsWith("发送验证码响应结果->")), 10));
        Console.SetOut(console);
        string code = Regex.Match(server.ToString(), @"13800000000\D+(\d{6})").Groups[1].Value;
        Assert.Equal(60, Field<int>(bind, "_cdSeconds"));

        Field<InputField>(bind, "_verifyCodeInputLabel").text = code + "0";
        Click(bind, "_confirmBtn");
        Assert.True(RunUntil(() => Log.Exists(l => l.StartsWith("(绑定/解绑)手机号响应结果->")), 10));
        Assert.True(bind.gameObject.activeSelf);
        Assert.False(ProxyPlayer.Instance.IsBindMobile);
        Field<InputField>(bind, "_verifyCodeInputLabel").text = code;
        Click(bind, "_confirmBtn");
        Assert.True(RunUntil(() => !bind.gameObject.activeSelf, 10));
        Assert.True(RunUntil(() => Field<Text>(account, "_bindMobileLabel").text == "已绑定：13800000000", 10));

        UIManager.Instance.OpenUI(EUITYPE.BindInviteCode);
        UIBindInviteCode invite = Opened<UIBindInviteCode>(EUITYPE.BindInviteCode);
        Field<InputField>(invite, "_codeIpf").text = "ABC123";
        Click(invite, "_okBtn");
        TipNormalWindow tip = (TipNormalWindow)Opened<UITipWindow>(EUITYPE.TipWindow, 10).tipArray[0];
        Assert.Equal("邀请码无效", tip.TxtContent.text);
        // A refused code keeps the dialog open for another try.
        tip.BtnOK.onClick.Invoke();
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.TipWindow));
        Assert.True(UIManager.Instance.IsOpen(EUITYPE.BindInviteCode));
        Assert.Empty(Errors);
    }
}
