/*
 * Each test starts the game through the shared GameTest harness up to the main menu, then checks
 * the log, the screens that are open and that no errors were recorded. The second test rewrites
 * the served catalog before the start so both ads are set. It then uses the callback passed to
 * StartToMainMenu to close each ad once its close control shows, with flags so each ad is closed
 * only once.
 */
using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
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

    [Fact]
    public void TheStartAdAndTheHomePopUpAdTheCatalogSetsShowWithTheServersPictures()
    {
        // The operator sets both ads and adds no pictures: the server's blank ones are shown.
        string file = Path.Combine(Root, "server", "catalog.json");
        // The server is started on the catalog's folder, and the catalog is rewritten afterwards
        // but before the game starts, so the start reads the edited pages.
        StartServer(Path.GetDirectoryName(file));
        JsonNode catalog = JsonNode.Parse(File.ReadAllText(file));
        catalog["Pages"]["Start_ads"] = JsonNode.Parse("{\"new_user\":{\"title\":\"新课\",\"url\":\"http://{host}/xyyApp/ad\",\"small_pic\":\"http://{host}/xyyApp/pic/s.png\",\"middle_pic\":\"http://{host}/xyyApp/pic/m.png\",\"big_pic\":\"http://{host}/xyyApp/pic/b.png\"}}");
        catalog["Pages"]["Home_pop_ads"] = JsonNode.Parse("{\"new_user\":{\"type\":\"0\",\"title\":\"新课\",\"url\":\"http://{host}/xyyApp/ad\",\"pic\":\"http://{host}/xyyApp/pic/pop.png\",\"pic_type\":\"0\",\"video\":\"\",\"show_time\":\"0\",\"daily_show_number\":\"1\"}}");
        File.WriteAllText(file, catalog.ToJsonString());

        bool skipped = false, closed = false;
        StartToMainMenu(() =>
        {
            UIBase top = Current;
            // The check waits for CloseAdBtn to be active, so the tap comes only once the ad
            // offers closing.
            if (top is UIStartAd && Field<Button>(top, "CloseAdBtn").gameObject.activeSelf && !skipped)
            {
                skipped = true;
                Click(top, "CloseAdBtn");
            }
            if (top is UITipAd && Field<GameObject>(top, "AdRoot").activeSelf && !closed)
            {
                closed = true;
                Click(top, "CloseAdBtn");
            }
        });
        Assert.True(skipped && closed);
        Assert.IsType<UIMainMenu>(Current);
        // The blank pictures must arrive in time: no picture timeout line may appear.
        Assert.DoesNotContain("获取图片超时", Log);
        Assert.Empty(Errors);
    }
}
