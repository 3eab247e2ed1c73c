/*
 * Checks the scene's small helper components one at a time. Each test loads scene 0 with no page
 * query, runs some frames and finds objects by name through Match.Find. Match.Find takes the first
 * match and fails when there is none, so the checks that an object is gone use FirstOrDefault on
 * all transforms instead.
 */
using BrataVex.CasualGame;
using TMPro;
using System.Linq;
using UnityEngine;
using Xunit;

public class PartsTests
{
    [Fact]
    public void BlinkerSwingsAlphaBetweenItsBounds()
    {
        Match.Load();
        var status = Match.Find<CanvasGroup>("StatusText");
        Match.Run(1.6f);
        // At 1.6 seconds the alpha is at its top of 1 and at 4.7 seconds at its bottom of 0.5,
        // both to two decimals.
        Assert.Equal(1f, status.alpha, 2);
        Match.Run(3.1f);
        Assert.Equal(0.5f, status.alpha, 2);
    }

    [Fact]
    public void ObjectMirrorFollowsTheSourcesActiveState()
    {
        Match.Load();
        var kickstarter = Object.FindObjectOfType<ClientKickstarter>();
        var cover = kickstarter.transform.parent.GetComponent<ObjectMirror>().target.gameObject;
        Match.Run(0.1f);
        // Whatever the kickstarter does with its loading screen is overridden here, and within a
        // frame the mirror's target takes the same active state.
        kickstarter.loadingScreen.SetActive(true);
        Match.Run(0.1f);
        Assert.True(cover.activeSelf);
        kickstarter.loadingScreen.SetActive(false);
        Match.Run(0.1f);
        Assert.False(cover.activeSelf);
    }

    [Fact]
    public void TextMirrorCopiesItsSource()
    {
        Match.Load();
        Match.Run(0.1f);
        // The screen is opened first, since the result text is checked only while the game over
        // screen is active.
        Object.FindObjectOfType<GameOverScreen>().gameOverScreen.SetActive(true);
        Match.Find<TMP_Text>("StatusText").text = "Player 1 wins!";
        Match.Run(0.1f);
        Assert.Equal("Player 1 wins!", Match.Find<TMP_Text>("ResultText").text);
    }

    [Theory]
    [InlineData(1920, 1080, 400, 700)]
    [InlineData(1080, 1920, 900, 0)]
    public void ControlsTakeTheMobileLayoutOnAPortraitScreen(int width, int height, float size, float x)
    {
        // Screen is shared static state, so the test puts back 1920 by 1080 for the tests after
        // it.
        Screen.width = width;
        Screen.height = height;
        Match.Load();
        var controls = Match.Find<RectTransform>("Controls");
        Match.Run(0.1f);
        // Landscape gives the controls a width of 400 at x 700, and portrait gives 900 at x 0.
        Assert.Equal(size, controls.sizeDelta.x);
        Assert.Equal(x, controls.position.x);
        Screen.width = 1920;
        Screen.height = 1080;
    }

    [Fact]
    public void PanelsFollowTheCasualPanel()
    {
        Match.Load();
        var panel = Object.FindObjectOfType<GameOverScreen>().gameOverScreen;
        panel.SetActive(true);
        // No frame runs between SetActive and these checks, so the dimmer is created and removed
        // in the same call that shows or hides the panel.
        Assert.NotNull(Match.Find<Transform>("Dimmer"));
        panel.SetActive(false);
        Assert.Null(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "Dimmer"));
    }

    [Fact]
    public void HintIsRemovedOnceItsTimerRunsOut()
    {
        Match.Load();
        Match.Run(4.9f);
        // The hint is still there at 4.9 seconds and gone at 5.1, so its timer ends between the
        // two.
        Assert.NotNull(Match.Find<Transform>("StartHint"));
        Match.Run(0.2f);
        Assert.Null(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "StartHint"));
    }
}
