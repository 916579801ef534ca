// The start: builds the scene that Unity would load with the carousel prefab, as its inspector sets it,
// then runs the engine stand-in's player loop one command a line from standard input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the carousel as a tree of stub objects and then drives it by text commands. The tree
/// holds three inactive layouts (landscape, portrait and small portrait), each with one template
/// panel and a pager. Command applies one command to the stub input or the controller, steps
/// PlayerLoop by fixed frames and reads a one-line status back from the scene: shown or hidden, the
/// show button, the layout holding panels, the centred title and the lit page dot. The tests call
/// Build and Command directly, as Main does for each input line.
/// </summary>
public static class CarouselStart
{
    /// <summary>
    /// One frame is a sixtieth of a second, and wait turns seconds into frames with it: wait 0.3
    /// runs 18 frames and wait 4.5 runs 270.
    /// </summary>
    public const float FrameTime = 1f / 60;

    /// <summary>
    /// Takes three arguments: the promotions address, then the screen width and height in pixels.
    /// An address with a scheme is kept as is; otherwise it is a file path made absolute and turned
    /// into a file URI. The screen size is set before any frame runs.
    /// </summary>
    public static void Main(string[] args)
    {
        Screen.width = int.Parse(args[1]);
        Screen.height = int.Parse(args[2]);
        CarouselPromotionsViewController controller = Build(args[0].Contains("://") ? args[0] : new Uri(Path.GetFullPath(args[0])).AbsoluteUri);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            Console.WriteLine(Command(controller, line));
        }
    }

    /// <summary>
    /// No controller code runs here, because the new objects only join PlayerLoop. Every field set
    /// below is therefore in place when the first frame calls Start.
    /// </summary>
    public static CarouselPromotionsViewController Build(string promotionsUrl)
    {
        CarouselPromotionsViewController controller = new GameObject("CarouselPromotions").AddComponent<CarouselPromotionsViewController>();
        controller.promotionsUrl = promotionsUrl;
        controller.showButton = Child(controller.transform, "ShowButton");
        controller.mainPanelLandscape = Layout(controller, "MainPanelLandscape", 1280, 800);
        controller.mainPanelPortrait = Layout(controller, "MainPanelPortrait", 750, 600);
        controller.mainPanelPortraitSmall = Layout(controller, "MainPanelPortraitSmall", 640, 500);

        controller.mainPanelShowTime = 0.5f;
        controller.mainPanelShowCurve = AnimationCurve.Linear(0, 0, 1, 1);
        controller.mainPanelHideTime = 0.4f;
        controller.mainPanelHideCurve = AnimationCurve.Linear(0, 0, 1, 1);

        controller.minDragableScreenHeight = 0;
        controller.minMoveToDrag = 5;
        controller.minMoveToDragFlag = 20;
        controller.maxTimeToSwipe = 0.3f;
        controller.minSpeedToSwipe = 500;
        controller.panningSpeedMultiplier = 10;

        controller.animateCarouselCurve = AnimationCurve.Linear(0, 0, 1, 1);
        controller.timeToAnimate = 5;
        controller.animationTimeStep = 0.5f;
        controller.timeBetweenAnimations = 3;
        return controller;
    }

    /// <summary>
    /// width sets the layout and panelWidth sets its one template panel, Panel under
    /// CarouselPromotionsPanels (for example 1280 and 800 for landscape). The panel view and the
    /// pager are wired to that template's children.
    /// </summary>
    private static UIPanel Layout(CarouselPromotionsViewController controller, string name, float width, float panelWidth)
    {
        UIPanel mainPanel = Child(controller.transform, name).AddComponent<UIPanel>();
        mainPanel.width = width;
        mainPanel.gameObject.SetActive(false);

        GameObject panel = Child(Child(mainPanel.transform, "CarouselPromotionsPanels").transform, "Panel");
        panel.AddComponent<UIPanel>().width = panelWidth;
        CarouselPanelViewUnityUI view = panel.AddComponent<CarouselPanelViewUnityUI>();
        view.mainController = controller;
        view.image = Child(panel.transform, "Image").AddComponent<RawImage>();
        view.icon = Child(panel.transform, "Icon").AddComponent<RawImage>();
        view.downloadButton = Child(panel.transform, "DownloadButton").AddComponent<Button>();
        view.downloadText = Child(view.downloadButton.transform, "Text").AddComponent<Text>();

        CarouselPagerControllerUnityUI pager = Child(mainPanel.transform, "Pager").AddComponent<CarouselPagerControllerUnityUI>();
        // GetComponent<RectTransform> finds something because every stub GameObject gets a
        // RectTransform when it is made. The pager's dots are the children of Background, and Item
        // is the first of them.
        pager.backgroundPanel = Child(pager.transform, "Background").GetComponent<RectTransform>();
        pager.initItem = Child(pager.backgroundPanel, "Item").GetComponent<RectTransform>();
        pager.initItem.gameObject.AddComponent<Image>();
        pager.enabledSpriteColor = new Color(1, 1, 1, 1);
        pager.disabledSpriteColor = new Color(1, 1, 1, 0.4f);
        pager.distanteBetweenItems = 30;
        pager.panelMargin = 20;
        return mainPanel;
    }

    private static GameObject Child(Transform parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent);
        return child;
    }

    /// <summary>
    /// Words are split on single spaces, so press and move need their two numbers one space apart.
    /// Each known command is followed by one frame, or by the frames of wait. An unknown command
    /// runs no frame and returns a message instead of a status.
    /// </summary>
    public static string Command(CarouselPromotionsViewController controller, string line)
    {
        string[] words = line.Trim().Split(' ');
        int frames = 1;
        switch (words[0])
        {
            case "show":
                if (controller.showButton.activeSelf)
                {
                    controller.ShowView();
                }
                break;
            case "hide":
                controller.HideView();
                break;
            case "start":
                controller.ShowIfMustShowOnStart(shown => Console.WriteLine("shown on start: " + shown));
                break;
            case "tap":
                UIPanel layout = ChosenLayout(controller);
                if (layout != null)
                {
                    CentredPanel(layout).DownloadGame();
                }
                break;
            case "press":
            case "move":
                // press and move do the same thing. Input.NextFrame turns a change of pointerHeld
                // into a down or up edge on the next frame, so the first press or move after a
                // release acts as the press.
                Input.mousePosition = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
                Input.pointerHeld = true;
                break;
            case "release":
                Input.pointerHeld = false;
                break;
            case "wait":
                frames = (int)Math.Round(float.Parse(words[1]) / FrameTime);
                break;
            default:
                return "unknown command: " + line;
        }
        // Frames run after the command is applied, so the status shows its effect. A wait shorter
        // than about half a frame rounds to no frame at all.
        for (int i = 0; i < frames; i++)
        {
            PlayerLoop.Frame(FrameTime);
        }
        return Status(controller);
    }

    /// <summary>
    /// A layout counts as chosen once its CarouselPromotionsPanels holds more than the single
    /// template panel. The first such layout wins, in the order landscape, portrait, small
    /// portrait; null means no layout has been filled yet.
    /// </summary>
    public static UIPanel ChosenLayout(CarouselPromotionsViewController controller)
    {
        UIPanel[] layouts = { controller.mainPanelLandscape, controller.mainPanelPortrait, controller.mainPanelPortraitSmall };
        return Array.Find(layouts, layout => layout.transform.FindChild("CarouselPromotionsPanels").childCount > 1);
    }

    /// <summary>
    /// The panel whose anchored x is nearest 0 counts as centred: of -800, 0 and 800, the middle
    /// one. On a tie the earlier child stays.
    /// </summary>
    public static CarouselPanelViewUnityUI CentredPanel(UIPanel layout)
    {
        Transform panels = layout.transform.FindChild("CarouselPromotionsPanels");
        UIPanel centred = panels.GetChild(0).GetComponent<UIPanel>();
        for (int i = 1; i < panels.childCount; i++)
        {
            UIPanel panel = panels.GetChild(i).GetComponent<UIPanel>();
            if (Mathf.Abs(panel.GetAnchorPosition().x) < Mathf.Abs(centred.GetAnchorPosition().x))
            {
                centred = panel;
            }
        }
        return centred.GetComponent<CarouselPanelViewUnityUI>();
    }

    private static string Status(CarouselPromotionsViewController controller)
    {
        string screen = (controller.IsActive() ? "shown" : "hidden") + ", show button " + (controller.showButton.activeSelf ? "on" : "off");
        UIPanel layout = ChosenLayout(controller);
        if (layout == null)
        {
            return screen;
        }

        CarouselPagerControllerUnityUI pager = layout.GetComponentInChildren<CarouselPagerControllerUnityUI>();
        Transform dots = pager.initItem.parent;
        // dot becomes hidden when the pager is inactive. It stays none when the pager is active
        // but no dot has exactly the enabled colour. Otherwise it is the 1-based place of the last
        // lit dot among all dots, such as 1 of 4.
        string dot = pager.gameObject.activeSelf ? "none" : "hidden";
        for (int i = 0; pager.gameObject.activeSelf && i < dots.childCount; i++)
        {
            if (dots.GetChild(i).GetComponent<Image>().color.Equals(pager.enabledSpriteColor))
            {
                dot = (i + 1) + " of " + dots.childCount;
            }
        }
        return screen + ", " + layout.name + ", centred: " + (CentredPanel(layout).title ?? "-") + ", dot: " + dot;
    }
}
