/*
 * Runs the carousel through CarouselStart.Build and Command on the stub engine, loading
 * promotions.json or JSON written to test.json beside the test binary. The tests check the
 * returned status lines, panel positions and console output. The constructor clears the static
 * PlayerLoop, the input, the controller's static show-on-start state and the screen size, and
 * redirects the console. Because all of that state is shared and static, parallel test runs are
 * turned off.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class CarouselTests
{
    /// <summary>
    /// This is the status right after loading at 1280 wide: the landscape layout, the first
    /// promotion centred and four dots in the pager.
    /// </summary>
    private const string Loaded = "hidden, show button on, MainPanelLandscape, centred: Tower Rush, dot: 1 of 4";

    private StringWriter console = new StringWriter();
    private CarouselPromotionsViewController controller;

    public CarouselTests()
    {
        PlayerLoop.Reset();
        // Both values are static, so they carry over from earlier tests unless reset here. The
        // first-controller test relies on PlayerLoop.Reset leaving timesInitialized alone.
        CarouselPromotionsViewController.timesInitialized = 0;
        CarouselPromotionsViewController.mustShowOnStart = false;
        Screen.width = 1280;
        Screen.height = 720;
        Console.SetOut(console);
    }

    /// <summary>
    /// Every call overwrites the same test.json and returns its name, which Run resolves against
    /// the base directory.
    /// </summary>
    private static string Write(string json)
    {
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "test.json"), json);
        return "test.json";
    }

    private string Run(string file, params string[] commands)
    {
        controller = CarouselStart.Build(new Uri(Path.Combine(AppContext.BaseDirectory, file)).AbsoluteUri);
        return Play(commands);
    }

    private string Play(params string[] commands)
    {
        string status = null;
        foreach (string command in commands)
        {
            status = CarouselStart.Command(controller, command);
        }
        return status;
    }

    /// <summary>
    /// A quick flick from x 600: press, move and release take one frame each, well under Build's
    /// maxTimeToSwipe of 0.3 s. A further second then lets the carousel settle.
    /// </summary>
    private string Swipe(int distance)
    {
        return Play("press 600 400", "move " + (600 + distance) + " 400", "release", "wait 1");
    }

    private float MainPanelPosition()
    {
        return controller.mainPanelLandscape.GetAnchorPosition().x;
    }

    [Fact]
    public void LoadsThePromotionsInOrderWithTheirImagesOnThreePanels()
    {
        // wait 0.3 gives 18 frames, more than the loading coroutine needs at one frame per
        // download.
        Assert.Equal(Loaded, Run("promotions.json", "wait 0.3"));
        Transform panels = controller.mainPanelLandscape.transform.FindChild("CarouselPromotionsPanels");
        string[] games = { "tower-rush", "deep-dive", "pixel-farm" };
        Assert.Equal(games.Length, panels.childCount);
        for (int i = 0; i < games.Length; i++)
        {
            CarouselPanelViewUnityUI view = panels.GetChild(i).GetComponent<CarouselPanelViewUnityUI>();
            // The stub texture's name is the resolved address, so these checks show how the icon
            // and image paths were joined to the JSON's address.
            Assert.EndsWith("/images/" + games[i] + ".png", view.image.mainTexture.name);
            Assert.EndsWith("/images/" + games[i] + "-icon.png", view.icon.mainTexture.name);
        }
    }

    [Theory]
    [InlineData(750, "MainPanelPortrait")]
    [InlineData(749, "MainPanelPortraitSmall")]
    public void ChoosesThePortraitLayoutByScreenWidth(int width, string layout)
    {
        // The two widths sit on either side of the switch between the two portrait layouts.
        Screen.width = width;
        Screen.height = 1334;
        Assert.Contains(", " + layout + ", centred: Tower Rush", Run("promotions.json", "wait 0.3"));
    }

    [Fact]
    public void HidesThePageDotsForASinglePromotion()
    {
        Assert.EndsWith("centred: Solo, dot: hidden", Run(Write("{\"carousel\":[{\"title\":\"Solo\"}]}"), "wait 0.3"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("{\"carousel\":[]}")]
    public void KeepsTheShowButtonOffWhenNoPromotionLoads(string json)
    {
        // A null case loads missing.json, whose read fails; the stub's error message names the
        // file, and that message is logged.
        string status = Run(json == null ? "missing.json" : Write(json), "wait 0.3", "show", "wait 1");
        Assert.StartsWith("hidden, show button off", status);
        if (json == null)
        {
            Assert.Contains("missing.json", console.ToString());
        }
    }

    [Fact]
    public void ShowSlidesTheCarouselInWithTheFirstPromotion()
    {
        // 0.2 s into the 0.5 s show, the main panel lies between off-screen (1280) and in place
        // (0). By 0.6 s it has arrived.
        Run("promotions.json", "wait 0.3", "show", "wait 0.2");
        Assert.InRange(MainPanelPosition(), 1, 1279);
        Assert.Equal(Loaded.Replace("hidden", "shown"), Play("wait 0.4"));
        Assert.Equal(0, MainPanelPosition());
        Assert.Contains("Carousel opened", console.ToString());
    }

    [Fact]
    public void HideSlidesTheCarouselOut()
    {
        // Likewise, 0.2 s into the 0.4 s hide the panel is on its way out, and by 0.5 s it rests
        // at 1280.
        Run("promotions.json", "wait 0.3", "show", "wait 0.6", "hide", "wait 0.2");
        Assert.InRange(MainPanelPosition(), 1, 1279);
        Assert.StartsWith("hidden", Play("wait 0.3"));
        Assert.Equal(1280, MainPanelPosition());
        Assert.Contains("Carousel closed", console.ToString());
    }

    [Fact]
    public void ShowsOnStartWithTheOption()
    {
        Run("promotions.json", "wait 0.3", "start", "wait 4.3");
        Assert.Contains("shown on start: True", console.ToString());
        Assert.DoesNotContain("Carousel opened", console.ToString());
        Assert.StartsWith("shown", Play("wait 0.3", "wait 0.6"));
    }

    [Fact]
    public void ShowOnStartAskedBeforeLoadingAnswersOnceLoaded()
    {
        Run("promotions.json", "start");
        Assert.DoesNotContain("shown on start", console.ToString());
        Assert.StartsWith("shown", Play("wait 0.3", "wait 5"));
        Assert.Contains("shown on start: True", console.ToString());
    }

    [Fact]
    public void ShowOnStartAnswersFalseWithoutTheOption()
    {
        // This JSON has no options, so the early start and the late start both answer False, once
        // each.
        Assert.StartsWith("hidden", Run(Write("{\"carousel\":[{\"title\":\"A\"},{\"title\":\"B\"}]}"), "start", "wait 0.3", "start", "wait 5"));
        Assert.Equal(2, console.ToString().Split("shown on start: False").Length - 1);
    }

    [Fact]
    public void ShowOnStartActsOnlyForTheFirstController()
    {
        Run("promotions.json", "wait 0.3", "start");
        // Reset clears the first scene but not the static timesInitialized. The second controller
        // is therefore not the first, and it answers False.
        PlayerLoop.Reset();
        Assert.StartsWith("hidden", Run("promotions.json", "wait 0.3", "start", "wait 5"));
        Assert.EndsWith("shown on start: False" + Environment.NewLine, console.ToString());
    }

    [Fact]
    public void SwipeMovesOnePromotionAndWraps()
    {
        Run("promotions.json", "wait 0.3", "show", "wait 0.6");
        // The order is Tower Rush, Pixel Farm, Sky Hopper, Deep Dive. A leftward flick moves to
        // the next promotion and a rightward one to the previous, wrapping from the first to the
        // last.
        Assert.EndsWith("centred: Pixel Farm, dot: 2 of 4", Swipe(-150));
        Assert.EndsWith("centred: Tower Rush, dot: 1 of 4", Swipe(150));
        Assert.EndsWith("centred: Deep Dive, dot: 4 of 4", Swipe(150));
    }

    [Fact]
    public void SlowShortDragSpringsBack()
    {
        // A 250 px drag held for a second is too slow to count as a swipe, so on release the first
        // promotion springs back to x near 0.
        Run("promotions.json", "wait 0.3", "show", "wait 0.6", "press 600 400", "move 350 400", "wait 1");
        Assert.EndsWith("centred: Tower Rush, dot: 1 of 4", Play("release", "wait 1"));
        Assert.InRange(CarouselStart.CentredPanel(controller.mainPanelLandscape).GetComponent<UIPanel>().GetAnchorPosition().x, -1, 1);
    }

    [Fact]
    public void AutoAdvancesOnePromotionAtATime()
    {
        Run("promotions.json", "wait 0.3", "show", "wait 0.6");
        // The checkpoints fall 5.1, 6.1, 8.1 and 10.1 s after show. Between them the carousel
        // makes one step to the next promotion, pauses, then steps again.
        Assert.EndsWith("centred: Tower Rush, dot: 1 of 4", Play("wait 4.5"));
        Assert.EndsWith("centred: Pixel Farm, dot: 2 of 4", Play("wait 1"));
        Assert.EndsWith("centred: Pixel Farm, dot: 2 of 4", Play("wait 2"));
        Assert.EndsWith("centred: Sky Hopper, dot: 3 of 4", Play("wait 2"));
    }

    [Fact]
    public void TapOpensTheCentredGame()
    {
        Run("promotions.json", "wait 0.3", "show", "wait 0.6", "tap");
        Assert.Contains("Application.OpenURL: https://example.com/games/tower-rush", console.ToString());
    }

    [Fact]
    public void TapWhileDraggingOpensNothing()
    {
        // The pointer is still held after moving 100 px, so tap opens nothing.
        Run("promotions.json", "wait 0.3", "show", "wait 0.6", "press 600 400", "move 500 400", "tap");
        Assert.DoesNotContain("OpenURL", console.ToString());
    }
}
