using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityFramework;
using Xunit;

/// <summary>The learning paradise and what it leads to: picture books, the cartoon city, the games room, the word castle.</summary>
public class ParadiseTests : GameTest
{
    private static void Back()
    {
        HostInput.PressKey(KeyCode.Escape);
        Wait(0.1);
    }

    [Fact]
    public void TheLearningParadiseLeadsToThePictureBooksAndBackToTheMainMenu()
    {
        StartToMainMenu();
        Click(Current, "learningParadiseBtn");
        UILearningParadise paradise = Opened<UILearningParadise>(EUITYPE.LearningParadise);
        Assert.Same(paradise, Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.MainMenu));

        // The picture books load their themes first; the shelf's back key comes back here.
        Click(paradise, "_picBookBtn");
        Assert.True(RunUntil(() => Current is UIPictureBookChoose, 10));
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearningParadise));
        Wait(0.5);
        Back();
        paradise = Opened<UILearningParadise>(EUITYPE.LearningParadise);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.PictureBookChoose));

        Back();
        Assert.Same(Opened<UIMainMenu>(EUITYPE.MainMenu), Current);
        Assert.False(UIManager.Instance.IsOpen(EUITYPE.LearningParadise));
        Assert.Empty(Errors);
    }
}
