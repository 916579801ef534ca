/*
 * Drives a three-panel promotion carousel that slides in from the right, lets the user drag or
 * swipe between promotions, and moves forward by itself when left idle. NotifyInitialized and
 * NotifyLoadedPromotions, overrides of the base class hooks, build the panels and load the
 * shuffled promotion list. ShowView then slides the main panel in, and once NotifyEndShow sets
 * hasBeenShowed, Update polls mouse input, moves the panels and refreshes their content and the
 * pager. Only three panel objects exist: when one passes an edge it is moved to the other end and
 * panelIndex steps, so Mod(panelIndex + i, count) maps the panels, left to right, onto an endless
 * ring of promotions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AlleTro;

public class CarouselPromotionsViewController : CrossPromotionsViewController
{
    //Static vars
    public static string SHOW_ON_START_KEY = "SHOW_ON_START";
    public static float SHOW_ON_START_DELAY = 4.5f;

    public delegate void NotifyCarouselShownOnStart(bool shown);
    public delegate void NotifyEndMovementCallback();

    /// <summary>
    /// Static, so it is shared by all instances: it is set when the first loaded promotion set
    /// carries SHOW_ON_START_KEY, and cleared once ShowIfMustShowOnStart consumes it.
    /// </summary>
    public static bool mustShowOnStart;
    /// <summary>
    /// Counts NotifyInitialized calls across all instances; show-on-start options are honoured only
    /// while it equals 1.
    /// </summary>
    public static int timesInitialized;

    //Inspector vars
    [Header ("Generic vars")]
    [Space(2)]
    public GameObject showButton;

    public UIPanel mainPanelPortrait;
    public UIPanel mainPanelPortraitSmall;
    public UIPanel mainPanelLandscape;

    [Space (2)]
    [Header ("Main panel vars")]
    public float mainPanelShowTime;
    public AnimationCurve mainPanelShowCurve;
    public float mainPanelHideTime;
    public AnimationCurve mainPanelHideCurve;

    [Header ("Input vars")]
    [Space (2)]
    public float minDragableScreenHeight;
    public float minMoveToDrag;
    public float minMoveToDragFlag;
    public float maxTimeToSwipe;
    public float minSpeedToSwipe;
    public float panningSpeedMultiplier;

    [Space (2)]
    [Header ("Animation vars")]
    public AnimationCurve animateCarouselCurve;
    public float timeToAnimate;
    public float animationTimeStep;
    public float timeBetweenAnimations;

    //Private vars
    private UIPanel mainPanel;
    private CarouselPagerControllerUnityUI pagerController;
    /// <summary>
    /// Starts true so that ShowView and HideView do nothing until NotifyInitialized finishes; it is
    /// also true while a slide-in or slide-out coroutine runs.
    /// </summary>
    private bool inMainPanelTransition = true;
    private UIPanel initPromotionalPanel;

    private List<CarouselPromotion> promotions;
    /// <summary>
    /// Set only by NotifyEndShow; Update handles input and movement only after it is true.
    /// </summary>
    private bool hasBeenShowed = false;
    /// <summary>
    /// Records that ShowIfMustShowOnStart was called before promotions arrived, so
    /// NotifyLoadedPromotions can repeat the call with the stored callback.
    /// </summary>
    private bool showOnLoadIfMustShowOnStart = false;
    private NotifyCarouselShownOnStart notifyShownOnStart = null;

    private Vector2 hidePosition;
    private Vector2 showPosition;

    private bool touching = false;
    private bool initDragging = false;
    private bool dragging = false;


    /// <summary>
    /// Read by each panel view, so that a press that became a horizontal drag of more than
    /// minMoveToDragFlag does not also open a promotion.
    /// </summary>
    public bool isDragging
    {
        get {
            return dragging && Mathf.Abs(lastDeltaInputPosition.x) > minMoveToDragFlag;
        }
    }
    private Vector2 auxDeltaInput;
    private Vector2 initInputPosition;
    /// <summary>
    /// Offset from the press point. It is updated only when its x exceeds minMoveToDrag, so small
    /// jitter leaves the panels where they were.
    /// </summary>
    private Vector2 lastDeltaInputPosition;
    private float draggingTime;
    private bool swappingLeft;
    private bool swappingRight;
    private bool animationPause;

    /// <summary>
    /// Auto-advance timers: initAnimationTimer is the idle wait before auto movement starts,
    /// betweenAnimationStepsTimer is the pause between steps, and moveAnimationTimer is the time
    /// left in the current step, where 0 means no step is running.
    /// </summary>
    private float initAnimationTimer = 0f;
    private float moveAnimationTimer = 0f;
    private float betweenAnimationStepsTimer = 0f;

    /// <summary>
    /// End points of the current auto step, one panel spacing to the left of
    /// beforeMovePanelPositions.
    /// </summary>
    private Dictionary<UIPanel, Vector2> afterAnimationMovePanelPositions;

    //Data panels vars
    private float maxPanelPosition;
    private float minPanelPosition;
    /// <summary>
    /// Spacing between neighbouring panels, which is also the distance a swipe or an auto step
    /// moves them.
    /// </summary>
    private float panelsDistance;
    private float panelOffset;
    /// <summary>
    /// Kept separately and compared with panelIndex in Update to detect that a wrap changed which
    /// promotions are visible.
    /// </summary>
    private float lastPanelIndex;
    /// <summary>
    /// Index of the promotion shown on the leftmost panel; the centre panel shows panelIndex + 1,
    /// wrapped.
    /// </summary>
    private int panelIndex;

    private List<UIPanel> panelsList;
    private List<Vector2> panelsInitPositions;
    /// <summary>
    /// Reference position per panel: the drag-start snapshot while dragging, the snap target while
    /// panning, and the step start while auto animating.
    /// </summary>
    private Dictionary<UIPanel, Vector2> beforeMovePanelPositions;
    /// <summary>
    /// Set once the idle snap targets are computed, so UpdateSwappingPositions does not overwrite
    /// them every frame.
    /// </summary>
    private bool initPanning;

    /// <summary>
    /// Picks the layout by orientation and, in portrait, by a screen width of at least 750 pixels.
    /// It builds the three panels and parks the main panel one panel width to the right, its hidden
    /// spot. The pager and template panel are looked up under the chosen layout.
    /// </summary>
    protected override void NotifyInitialized()
    {
        if (Screen.width > Screen.height)
        {
            mainPanel = mainPanelLandscape;
        }
        else
        {
            if (Screen.width >= 750)
            {
                mainPanel = mainPanelPortrait;
            }
            else
            {
                mainPanel = mainPanelPortraitSmall;
            }   
        }

        mainPanel.gameObject.SetActive(true);

        // The template panel must sit at CarouselPromotionsPanels/Panel under the chosen layout;
        // it becomes the centre panel.
        initPromotionalPanel = mainPanel.transform.FindChild("CarouselPromotionsPanels").FindChild("Panel").GetComponent<UIPanel>();

        pagerController = mainPanel.GetComponentInChildren<CarouselPagerControllerUnityUI>();

        showButton.SetActive(false);
        mainPanel.ResetAndUpdateAnchors();
        initPromotionalPanel.ResetAndUpdateAnchors();
        InstantiatePanels();

        showPosition = Vector2.zero;
        hidePosition = Vector2.right * mainPanel.width;

        mainPanel.SetAnchorPosition(hidePosition);
        mainPanel.gameObject.SetActive(false);
        mainPanel.gameObject.SetActive(true);

        inMainPanelTransition = false;

        initPanning = false;
        initDragging = false;
        dragging = false;
        touching = false;

        timesInitialized++;
    }

    /// <summary>
    /// Null or invalid promotion sets are ignored, which leaves the show button hidden.
    /// </summary>
    protected override void NotifyLoadedPromotions(Promotions loadedPromotion)
    {
        if (loadedPromotion != null)
        {
            if (loadedPromotion.IsValidPromotion<CarouselPromotion>())
            {
                promotions = loadedPromotion.GetPromotionList<CarouselPromotion>();
                SortPromotions();

                pagerController.Initialize(promotions.Count);
                showButton.SetActive(true);

                // With 3 promotions, panelIndex 2 gives the left, centre and right panels
                // promotions 2, 0 and 1, so the first sorted promotion starts in the centre,
                // matching pager page 0.
                panelIndex = promotions.Count - 1;
                UpdatePromotionsData();

                // A single promotion needs no pager; Update also skips input and movement in that
                // case.
                if (promotions.Count == 1)
                {
                    pagerController.gameObject.SetActive(false);
                }

                // Only on the first initialization: a set with the key arms mustShowOnStart and
                // replays any request made before loading; otherwise a waiting caller is told
                // false once and its callback is dropped.
                if (timesInitialized == 1)
                {
                    if (loadedPromotion.options != null && loadedPromotion.options.Contains(SHOW_ON_START_KEY))
                    {
                        mustShowOnStart = true;
                        if (showOnLoadIfMustShowOnStart)
                        {
                            ShowIfMustShowOnStart(notifyShownOnStart);
                        }
                    }
                    else if (notifyShownOnStart != null)
                    {
                        notifyShownOnStart(false);
                        notifyShownOnStart = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Input is read first, then the panels move; a move may wrap and change panelIndex, and only
    /// then are panel textures and the pager refreshed.
    /// </summary>
    private void Update()
    {
        if (!inMainPanelTransition && mainPanel.gameObject.activeSelf && hasBeenShowed)
        {
            if (promotions.Count > 1)
            {
                UpdateInputData();
                UpdatePanelsMovement();

                if (lastPanelIndex != panelIndex)
                {
                    lastPanelIndex = panelIndex;
                   
                    UpdatePromotionsData();
                    UpdatePager();
                }
            }
        }
    }

    /// <summary>
    /// Runs only when no transition is running and the panel is hidden or was never fully shown;
    /// positions and content are reset before the slide, so each opening starts on the first
    /// promotion.
    /// </summary>
    public void ShowView()
    {
        if (!inMainPanelTransition)
        {
            if (!mainPanel.gameObject.activeSelf || !hasBeenShowed)
            {
                inMainPanelTransition = true;

                mainPanel.gameObject.SetActive(true);
                ResetInitialVars();

                StartCoroutine(MoveUIPanel(mainPanel, hidePosition, showPosition, mainPanelShowTime, mainPanelShowCurve, NotifyEndShow));

                CrossPromotionsExternal.OpenCarousel();
            }
        }
    }

    /// <summary>
    /// Stores the callback in every case. If show-on-start is armed, it is consumed and, when the
    /// carousel is not already open, a show is scheduled after SHOW_ON_START_DELAY and the callback
    /// is told true at once, otherwise false. Before promotions load, the request is parked for
    /// NotifyLoadedPromotions; in all other cases the callback gets false.
    /// </summary>
    public void ShowIfMustShowOnStart(NotifyCarouselShownOnStart carouselShownEvent)
    {
        notifyShownOnStart = carouselShownEvent;
        if (mustShowOnStart)
        {
            mustShowOnStart = false;
            showOnLoadIfMustShowOnStart = false;
            if (!mainPanel.gameObject.activeSelf || !hasBeenShowed)
            {
                StartCoroutine(ShowDelayed(SHOW_ON_START_DELAY));

                if (notifyShownOnStart != null)
                {
                    notifyShownOnStart(true);
                }
            }
            else
            {
                if (notifyShownOnStart != null)
                {
                    notifyShownOnStart(false);
                }
            }
        }
        else if (promotions == null)
        {
            showOnLoadIfMustShowOnStart = true;
        }
        else
        {
            if (notifyShownOnStart != null)
            {
                notifyShownOnStart(false);
            }
        }
        
    }

    /// <summary>
    /// ShowView still checks its guards when the delay ends, so a carousel opened in the meantime
    /// is not shown twice.
    /// </summary>
    private IEnumerator ShowDelayed(float time)
    {
        yield return new WaitForSeconds(time);

        ShowView();
    }

    public bool IsActive()
    {
        return mainPanel != null && mainPanel.gameObject.activeSelf && hasBeenShowed;
    }

    /// <summary>
    /// Slides out only when no transition is running and the panel is active; NotifyEndHide
    /// deactivates it afterwards. hasBeenShowed stays true, so the next ShowView relies on the
    /// inactive check.
    /// </summary>
    public void HideView()
    {
        if (!inMainPanelTransition)
        {
            if (mainPanel.gameObject.activeSelf)
            {
                inMainPanelTransition = true;

                StartCoroutine(MoveUIPanel(mainPanel, showPosition, hidePosition, mainPanelHideTime, mainPanelHideCurve, NotifyEndHide));

                CrossPromotionsExternal.CloseCarousel();
            }
        }
    }

    public void NotifyEndShow()
    {
        inMainPanelTransition = false;
        hasBeenShowed = true;
    }

    public void NotifyEndHide()
    {
        inMainPanelTransition = false;
        mainPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Counts a timer down from time and reads the curve at 1 - timer/time, so with time 0.5, after
    /// 0.2 s the curve is read at 0.4. Clamping the timer to 0 makes the final frame read the curve
    /// at 1. With time 0 or less the loop never runs, and the callback fires at once without any
    /// movement.
    /// </summary>
    public IEnumerator MoveUIPanel(UIPanel panel, Vector2 positionFrom, Vector2 positionTo, float time, AnimationCurve curve, NotifyEndMovementCallback callback)
    {
        float timer = time;

        while(timer > 0)
        {
            timer -= Time.deltaTime;

            if (timer < 0)
            {
                timer = 0;
            }
            panel.SetAnchorPosition(Vector2.Lerp(positionFrom, positionTo, curve.Evaluate(1f - (timer / time))));
            yield return null;
        }
        callback();
    }

    /// <summary>
    /// Pauses idle panning and auto advance until the external game view calls OnShowingGameClosed.
    /// </summary>
    public void ShowPromotionGame(string title, int order, string url)
    {
        animationPause = true;
        CrossPromotionsExternal.OpenCarouselPromotionGame(title, order, url, OnShowingGameClosed);
    }

    public void OnShowingGameClosed()
    {
        animationPause = false;
    }

    /// <summary>
    /// Clones the template into a left and a right neighbour under the same parent, records every
    /// starting position for resets, and sets the wrap limits. panelsDistance is the centre x minus
    /// the left x, so every step depends on where the template starts.
    /// </summary>
    private void InstantiatePanels()
    {
        panelsList = new List<UIPanel>();
        panelsInitPositions = new List<Vector2>();
        beforeMovePanelPositions = new Dictionary<UIPanel, Vector2>();
        afterAnimationMovePanelPositions = new Dictionary<UIPanel, Vector2>();

        panelOffset = initPromotionalPanel.rightAnchor.absolute;

        maxPanelPosition = initPromotionalPanel.width;
        // For example, width 600 and panelOffset 40 give a left limit of -580, where the left
        // clone is placed, and put the right clone at 620.
        minPanelPosition = -(initPromotionalPanel.width - panelOffset / 2);

        UIPanel leftPanel = GameObject.Instantiate<UIPanel>(initPromotionalPanel);
        leftPanel.name = initPromotionalPanel.name;
        leftPanel.transform.parent = initPromotionalPanel.transform.parent;
        leftPanel.transform.localScale = Vector3.one;
        leftPanel.SetAnchorPosition(Vector2.right * minPanelPosition);

        UIPanel rightPanel = GameObject.Instantiate<UIPanel>(initPromotionalPanel);
        rightPanel.name = initPromotionalPanel.name;
        rightPanel.transform.parent = initPromotionalPanel.transform.parent;
        rightPanel.transform.localScale = Vector3.one;
        rightPanel.SetAnchorPosition(Vector2.right * (initPromotionalPanel.width + panelOffset / 2));

        panelsList.Add(leftPanel);
        panelsList.Add(initPromotionalPanel);
        panelsList.Add(rightPanel);

        panelsInitPositions.Add(leftPanel.GetAnchorPosition());
        panelsInitPositions.Add(initPromotionalPanel.GetAnchorPosition());
        panelsInitPositions.Add(rightPanel.GetAnchorPosition());

        beforeMovePanelPositions.Add(leftPanel, leftPanel.GetAnchorPosition());
        beforeMovePanelPositions.Add(initPromotionalPanel, initPromotionalPanel.GetAnchorPosition());
        beforeMovePanelPositions.Add(rightPanel, rightPanel.GetAnchorPosition());

        panelsDistance = panelsList[1].GetAnchorPosition().x - panelsList[0].GetAnchorPosition().x;
    }

    /// <summary>
    /// Returns the panels to their start positions and content, so a reopened carousel shows the
    /// first promotion and waits a full timeToAnimate before auto advancing.
    /// </summary>
    private void ResetInitialVars()
    {
        panelIndex = promotions.Count - 1;
        lastPanelIndex = panelIndex;

        dragging = false;
        initDragging = false;
        initAnimationTimer = timeToAnimate;
        initPanning = false;
        for (int i = 0; i< panelsList.Count; i++)
        {
            panelsList[i].SetAnchorPosition(panelsInitPositions[i]);
            beforeMovePanelPositions[panelsList[i]] = panelsList[i].GetAnchorPosition();
        }

        pagerController.SetSelectedPage(0);

        UpdatePromotionsData();
    }

    /// <summary>
    /// Polls mouse button 0 each frame and sets the flags that UpdatePanelsMovement reads later in
    /// the same Update.
    /// </summary>
    private void UpdateInputData()
    {
        if (Input.GetMouseButtonDown(0))
        {
            touching = true;

            // A press below the minDragableScreenHeight fraction of the screen height sets
            // touching only for its press frame; while the button is held, the final branch clears
            // it, so such a press never drags.
            if ((Input.mousePosition.y / Screen.height) >= minDragableScreenHeight)
            {
                initInputPosition = Input.mousePosition;

                lastDeltaInputPosition = Vector2.zero;
                initDragging = true;
                dragging = true;
                draggingTime = 0;
            }
        }
        else if (Input.GetMouseButton(0) && dragging)
        {
            touching = true;

            draggingTime += Time.deltaTime;

            initDragging = false;

            auxDeltaInput = (Vector2)Input.mousePosition - initInputPosition;

            if (Mathf.Abs(auxDeltaInput.x) > minMoveToDrag)
            {
                lastDeltaInputPosition = auxDeltaInput;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // A swipe needs a release within maxTimeToSwipe and a speed above minSpeedToSwipe; for
            // example, 150 units in 0.2 s is 750 units per second. Moving right sets swappingLeft
            // and moving left sets swappingRight.
            if (dragging && draggingTime > 0 && Mathf.Abs(lastDeltaInputPosition.x) > 0 && maxTimeToSwipe > draggingTime && Mathf.Abs(lastDeltaInputPosition.x / draggingTime) > minSpeedToSwipe)
            {
                if (lastDeltaInputPosition.x > 0)
                {
                    swappingLeft = true;
                }
                else
                {
                    swappingRight = true;
                }
            }
            touching = false;
            initDragging = false;
            dragging = false;
        }
        else
        {
            // With no button activity all flags clear, so the swipe flags live only for the
            // release frame, where UpdatePanelsMovement consumes them.
            touching = false;
            initDragging = false;
            dragging = false;
            swappingLeft = false;
            swappingRight = false;
        }
    }

    /// <summary>
    /// Sorts the panels left to right by x, then gives panel i promotion Mod(panelIndex + i,
    /// count); with 3 promotions and panelIndex 1, the panels show 1, 2 and 0.
    /// </summary>
    private void UpdatePromotionsData()
    {
        panelsList.Sort(ComparePanelsOrder);

        CarouselPanelViewUnityUI panelView;
        int promotionIndex = 0;
        for (int i = 0; i < panelsList.Count; i++)
        {
            promotionIndex = Mod(panelIndex + i, promotions.Count);

            panelView = panelsList[i].GetComponent<CarouselPanelViewUnityUI>();
            
            panelView.icon.mainTexture = promotions[promotionIndex].icon;
            panelView.image.mainTexture = promotions[promotionIndex].image;
            panelView.order = promotions[promotionIndex].order;
            panelView.url = promotions[promotionIndex].url;
            panelView.title = promotions[promotionIndex].title;
        }
    }
    /// <summary>
    /// Highlights the centre panel's promotion, which is one past panelIndex.
    /// </summary>
    private void UpdatePager()
    {
        pagerController.SetSelectedPage(Mod(panelIndex + 1, promotions.Count));
    }

    /// <summary>
    /// Priority: the press frame takes a snapshot, an active drag follows the finger, and only with
    /// no touch and no open game do the panels either snap to their targets or, once the idle timer
    /// runs out, auto advance.
    /// </summary>
    private void UpdatePanelsMovement()
    {
        if (initDragging)
        {
            OnDragReset();
        }
        else if (dragging)
        {
            UpdateDraggingPanelPositions();
        }
        else if (!touching && !animationPause)
        {
            if (!CheckTimeToAnimateTimer())
            {
                UpdateSwappingPositions();
                UpdatePanningPanelPositions();
            }
            else
            {
                UpdateAnimatingPanelPositions();
            }
        }
    }

    /// <summary>
    /// The snapshot is the base that the drag offset is added to. Restarting the timers here means
    /// auto advance waits timeToAnimate after the finger lifts, because the countdown is not run
    /// during a drag. Clearing initPanning makes the release compute fresh snap targets.
    /// </summary>
    private void OnDragReset()
    {
        foreach (UIPanel panel in panelsList)
        {
            beforeMovePanelPositions[panel] = panel.GetAnchorPosition();
        }

        initAnimationTimer = timeToAnimate;
        moveAnimationTimer = 0;
        betweenAnimationStepsTimer = timeBetweenAnimations;

        initPanning = false;
    }

    /// <summary>
    /// Each position is snapshot + drag x rather than an incremental move, so no drift builds up
    /// across frames.
    /// </summary>
    private void UpdateDraggingPanelPositions()
    {
        foreach (UIPanel panel in panelsList)
        {
            panel.SetAnchorPosition(beforeMovePanelPositions[panel] + Vector2.right * lastDeltaInputPosition.x);
        }
        foreach (UIPanel panel in panelsList)
        {
            if (panel.GetAnchorPosition().x < minPanelPosition)
            {
                if (panelsList[panelsList.Count - 1] == GetCenteredPanel())
                {
                    // Moves the panel to one spacing beyond the rightmost panel and subtracts the
                    // drag x from its snapshot, so that next frame's snapshot + drag x lands on
                    // the same spot; panelIndex steps forward by one.
                    panel.SetAnchorPosition(GetRighterPanel().GetAnchorPosition() + Vector2.right * panelsDistance);
                    beforeMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * lastDeltaInputPosition.x;

                    panelIndex = Mod(panelIndex + 1, promotions.Count);
                }
            }
            else
            {
                if (panel.GetAnchorPosition().x > maxPanelPosition)
                {
                    if (panelsList[0] == GetCenteredPanel())
                    {
                        // Mirror case: the panel goes one spacing left of the leftmost panel and
                        // panelIndex steps back.
                        panel.SetAnchorPosition(GetLefterPanel().GetAnchorPosition() - Vector2.right * panelsDistance);
                        beforeMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * lastDeltaInputPosition.x;

                        panelIndex = Mod(panelIndex - 1, promotions.Count);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A swipe whose drag is under half a spacing shifts every target by one spacing, to the right
    /// for swappingLeft and to the left for swappingRight, so panning carries the panels a full
    /// step; otherwise only the flag is cleared.
    /// </summary>
    private void UpdateSwappingPositions()
    {
        float newMovementOffset = 0;

        if (swappingLeft)
        {
            swappingLeft = false;
            if (Mathf.Abs(lastDeltaInputPosition.x) < panelsDistance / 2)
            {
                newMovementOffset += panelsDistance;
            }
        }
        else
        {
            if (swappingRight)
            {
                swappingRight = false;
                if (Mathf.Abs(lastDeltaInputPosition.x) < panelsDistance / 2)
                {
                    newMovementOffset -= panelsDistance;
                }
            }
        }

        // Targets are the start slots by list position plus the offset. They are set on a swipe or
        // once per idle period, and are left alone afterwards so that wraps in
        // UpdatePanningPanelPositions keep their adjusted targets.
        if (newMovementOffset != 0 || (newMovementOffset == 0 && !initPanning))
        {
            initPanning = true;
            for (int i = 0; i < panelsList.Count; i++)
            {
                beforeMovePanelPositions[panelsList[i]] = panelsInitPositions[i] + Vector2.right * newMovementOffset;
            }
        }
    }

    /// <summary>
    /// Eases each panel toward its target by Time.deltaTime * panningSpeedMultiplier of the
    /// remaining gap per frame; at multiplier 10 and 60 frames per second that is about a sixth.
    /// Within 3 units, a further 60 percent of the gap closes in the same frame.
    /// </summary>
    private void UpdatePanningPanelPositions()
    {
        panelsList.Sort(ComparePanelsOrder);

        for (int i = 0; i < panelsList.Count; i++)
        {
            panelsList[i].SetAnchorPosition(Vector2.Lerp(panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[panelsList[i]], Time.deltaTime * panningSpeedMultiplier));
            if (Vector2.Distance(panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[panelsList[i]]) <= 3)
            {
                panelsList[i].SetAnchorPosition(Vector2.Lerp(panelsList[i].GetAnchorPosition(), beforeMovePanelPositions[panelsList[i]], 0.6f));

            }
            
        }

        panelsList.Sort(ComparePanelsOrder);
        foreach (UIPanel panel in panelsList)
        {
            // A wrap moves both the panel and its target one spacing past the far end, so the
            // panel keeps easing in the same direction instead of sliding back across the
            // carousel.
            if (panel.GetAnchorPosition().x < minPanelPosition)
            {
                if (panelsList[panelsList.Count - 1] == GetCenteredPanel())
                {
                    beforeMovePanelPositions[panel] = beforeMovePanelPositions[GetRighterPanel()] + Vector2.right * panelsDistance;
                    panel.SetAnchorPosition(GetRighterPanel().GetAnchorPosition() + Vector2.right * panelsDistance);

                    panelIndex = Mod(panelIndex + 1, promotions.Count);
                }
            }
            else
            {
                if (panel.GetAnchorPosition().x > maxPanelPosition)
                {
                    if (panelsList[0] == GetCenteredPanel())
                    {
                        beforeMovePanelPositions[panel] = beforeMovePanelPositions[GetLefterPanel()] - Vector2.right * panelsDistance;
                        panel.SetAnchorPosition(GetLefterPanel().GetAnchorPosition() - Vector2.right * panelsDistance);

                        panelIndex = Mod(panelIndex - 1, promotions.Count);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Once the timer reaches zero it stays expired, so auto advance continues until a drag or
    /// ResetInitialVars restores timeToAnimate.
    /// </summary>
    private bool CheckTimeToAnimateTimer()
    {
        initAnimationTimer -= Time.deltaTime;

        if (initAnimationTimer <= 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Alternates a wait of timeBetweenAnimations with a step of animationTimeStep that moves every
    /// panel one spacing left along animateCarouselCurve; a moveAnimationTimer of 0 marks the wait
    /// phase.
    /// </summary>
    private void UpdateAnimatingPanelPositions()
    {
        if (moveAnimationTimer == 0)
        {
            if (betweenAnimationStepsTimer <= 0)
            {
                moveAnimationTimer = animationTimeStep;

                foreach (UIPanel panel in panelsList)
                {
                    beforeMovePanelPositions[panel] = panel.GetAnchorPosition();
                    afterAnimationMovePanelPositions[panel] = panel.GetAnchorPosition() - Vector2.right * panelsDistance;
                }
            }
            else
            {
                betweenAnimationStepsTimer -= Time.deltaTime;
            }
        }
        else
        {
            moveAnimationTimer -= Time.deltaTime;

            // Clamping to 0 puts the last frame at curve value 1 and restarts the wait.
            if (moveAnimationTimer <= 0)
            {
                moveAnimationTimer = 0;
                betweenAnimationStepsTimer = timeBetweenAnimations;
            }

            foreach (UIPanel panel in panelsList)
            {
                panel.SetAnchorPosition(Vector2.Lerp(beforeMovePanelPositions[panel], afterAnimationMovePanelPositions[panel], animateCarouselCurve.Evaluate(1f - (moveAnimationTimer / animationTimeStep))));
            }

            panelsList.Sort(ComparePanelsOrder);
            foreach (UIPanel panel in panelsList)
            {
                // A wrapped panel's start and end points move with it, so its interpolation stays
                // consistent with its new place.
                if (panel.GetAnchorPosition().x < minPanelPosition)
                {
                    if (panelsList[panelsList.Count - 1] == GetCenteredPanel())
                    {
                        beforeMovePanelPositions[panel] = beforeMovePanelPositions[GetRighterPanel()] + Vector2.right * panelsDistance;
                        afterAnimationMovePanelPositions[panel] = afterAnimationMovePanelPositions[GetRighterPanel()] + Vector2.right * panelsDistance;
                        panel.SetAnchorPosition(GetRighterPanel().GetAnchorPosition() + Vector2.right * panelsDistance);

                        panelIndex = Mod(panelIndex + 1, promotions.Count);
                    }
                }
                else
                {
                    if (panel.GetAnchorPosition().x > maxPanelPosition)
                    {
                        if (panelsList[0] == GetCenteredPanel())
                        {
                            beforeMovePanelPositions[panel] = beforeMovePanelPositions[GetLefterPanel()] - Vector2.right * panelsDistance;
                            afterAnimationMovePanelPositions[panel] = afterAnimationMovePanelPositions[GetLefterPanel()] - Vector2.right * panelsDistance;
                            panel.SetAnchorPosition(GetLefterPanel().GetAnchorPosition() - Vector2.right * panelsDistance);

                            panelIndex = Mod(panelIndex - 1, promotions.Count);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Scans in list order and switches to a panel only when its distance from x = 0, plus half of
    /// panelOffset, is below the best distance stored so far. Returns null only for an empty list.
    /// </summary>
    private UIPanel GetCenteredPanel()
    {
        float minDistance = Mathf.Infinity;
        UIPanel selectedPanel = null;

        foreach (UIPanel panel in panelsList)
        {
            if (Mathf.Abs(panel.GetAnchorPosition().x) + panelOffset / 2 < minDistance)
            {
                selectedPanel = panel;
                minDistance = Mathf.Abs(panel.GetAnchorPosition().x);
            }
        }
        return selectedPanel;
    }

    /// <summary>
    /// The smallest x wins, and ties keep the earlier list entry; returns null only for an empty
    /// list.
    /// </summary>
    private UIPanel GetLefterPanel()
    {
        float minPosition = Mathf.Infinity;
        UIPanel selectedPanel = null;

        foreach (UIPanel panel in panelsList)
        {
            if (panel.GetAnchorPosition().x < minPosition)
            {
                selectedPanel = panel;
                minPosition = panel.GetAnchorPosition().x;
            }
        }
        return selectedPanel;
    }

    /// <summary>
    /// The largest x wins, and ties keep the earlier list entry; returns null only for an empty
    /// list.
    /// </summary>
    private UIPanel GetRighterPanel()
    {
        float maxPosition = Mathf.NegativeInfinity;
        UIPanel selectedPanel = null;

        foreach (UIPanel panel in panelsList)
        {
            if (panel.GetAnchorPosition().x > maxPosition)
            {
                selectedPanel = panel;
                maxPosition = panel.GetAnchorPosition().x;
            }
        }
        return selectedPanel;
    }

    /// <summary>
    /// Shuffles in place by swapping each slot with a random slot at or after it, then sorts by
    /// order ascending. Random.Range with int arguments excludes its upper bound, so the index
    /// stays in range.
    /// </summary>
    private void SortPromotions()
    {
        for (int i = 0; i < promotions.Count; i++)
        {
            CarouselPromotion tempPromo = promotions[i];
            int randomIndex = Random.Range(i, promotions.Count);
            promotions[i] = promotions[randomIndex];
            promotions[randomIndex] = tempPromo;
        }

        promotions.Sort((iPromo1, iPromo2) =>  iPromo1.order.CompareTo(iPromo2.order));
    }

    /// <summary>
    /// Ascending by anchored x, which gives left-to-right order.
    /// </summary>
    private int ComparePanelsOrder(UIPanel panelA, UIPanel panelB)
    {
        return panelA.GetAnchorPosition().x.CompareTo(panelB.GetAnchorPosition().x);
    }

    /// <summary>
    /// C# % keeps the sign of the dividend, so a negative result is shifted up: Mod(-1, 3) is -1 +
    /// 3 = 2. An n of zero throws a DivideByZeroException.
    /// </summary>
    private int Mod(int number, int n)
    {
        int modValue = number % n;
        return modValue < 0 ? modValue + n : modValue;
    }
}
