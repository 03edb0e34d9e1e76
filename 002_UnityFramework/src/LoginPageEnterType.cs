/// <summary>
/// 家长中心未登录页（SettingLoginPage）的进入方式：我的账号页、学习报告页
/// </summary>
public enum LoginPageEnterType
{
    MyAccountBtn,
    ReportBtn,
}
