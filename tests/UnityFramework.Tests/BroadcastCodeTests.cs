using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>Events sent under one holder's name and heard under another's meet.</summary>
public class BroadcastCodeTests : GameTest
{
    [Fact]
    public void TheLastChosenStepReachesThePlayersArchive()
    {
        // GameInfo sends EventID.GameInfo_LastTimeSteps; ArchivePlayer listens on EventId.SET_LESSON.
        ArchivePlayer archive = new ArchivePlayer("test", Root);

        new GameInfo().LastTimeSteps = "A2-3-1";

        Assert.Equal("A2-3-1", archive.LastStepId);
        Assert.Equal("A2-3-1", archive.LastThemeStepId);
    }

    [Fact]
    public void ACoinTotalChangeReachesTheCoinLabel()
    {
        // GameInfo sends EventID.GameInfo_CoinTotal; CoinItem listens on EventDefine.UpdateCoinTotalInfo.
        ProxyPlayer.Instance.InitUserInfo();
        CoinItem coin = NewPrefabCopy("CoinItem").AddComponent<CoinItem>();
        PlayerLoop.Frame();

        ProxyPlayer.Instance.UserAccountInfo.GameInfo.CoinTotal = 42;

        Assert.Equal("42", coin.transform.Find("_coinLabel").GetComponent<Text>().text);
    }
}
