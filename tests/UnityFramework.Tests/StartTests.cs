using UnityFramework;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void TheGameStartsThroughPrivacyAndGuestLoginToTheMainMenu()
    {
        StartToMainMenu();

        Assert.Contains("隐私协议弹窗流程结束", Log);
        Assert.Contains("登录页流程结束", Log);
        Assert.True(UIManager.Instance.IsOpen(EUITYPE.MainMenu));
        Assert.Empty(Errors);
    }
}
