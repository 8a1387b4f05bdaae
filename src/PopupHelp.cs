/*
 * Runs a help popup with a category menu and three paged guides for the game, the equipment and
 * the fish. Pages turn from mouse swipes, VR touchpad clicks or an Oculus touchpad axis.
 * ShowCategoryPage picks a category, and Refresh then activates that guide's holder, plays a hide
 * animation on the page last shown and a show animation on the child at activePage. TurnPage moves
 * activePage through the holder's children, except in the fish guide, where TurnFishPage maps
 * every fish onto two reusable pages. Child 0 of each holder is never hidden or paged, so pages
 * are numbered from 1, and OnBackButton resets all counters and returns to the menu.
 */
using UnityEngine;
using NorvaDex;

public class PopupHelp : PopupScreen
{

    [SerializeField]
    private Animator firstLevel;
    [SerializeField]
    private Animator categoryPages;

    [SerializeField]
    GameObject gameGuide;
    [SerializeField]
    GameObject equipmentGuide;
    [SerializeField]
    GameObject fishGuide;

    [SerializeField]
    private FishHelpPage fishPage3, fishPage4;

    /// <summary>
    /// -1 means the category menu is showing; 1, 2 and 3 select the game, equipment and fish guide
    /// in Refresh.
    /// </summary>
    private int activeCategory = -1;
    private int activePage = 1;
    /// <summary>
    /// Logical page in the fish guide, from 1 to 2 + FishStats.FISH_TYPE_COUNT; TurnFishPage maps
    /// it onto the child index activePage.
    /// </summary>
    private int activeFishPage = 1;
    private int currentFishID = -1;

    /// <summary>
    /// Time of the last swipe turn; Update reads no new swipe until turnPageCooldown seconds after
    /// it.
    /// </summary>
    private float lastPageTurn;
    private float turnPageCooldown = 0.3F;

    /// <summary>
    /// Animator of the page now on screen, kept so that the next Refresh can animate it away.
    /// </summary>
    Animator activePageAnimator;
    GameObject activeCategoryHolder;

    SteamVR_TrackedController vrController;

    /// <summary>
    /// Horizontal drag since the last turn, measured in screen widths.
    /// </summary>
    float dragAmount;
    Vector3 prevMouse;

    /// <summary>
    /// Oculus touchpad input is ignored until Time.time passes this value.
    /// </summary>
    private float VRJoysticTimer;

    /// <summary>
    /// Hides every page except the first child of each guide, so that only the page Refresh
    /// activates is visible.
    /// </summary>
    void Awake()
    {
        TurnChildrenOff(gameGuide.transform);
        TurnChildrenOff(equipmentGuide.transform);
        TurnChildrenOff(fishGuide.transform);
    }

    public override void Start()
    {
        base.Start();

        // In VR the controller is searched for among the children of the rendering camera's
        // parent. Oculus setups read the touchpad axis through VRTK and add the events component
        // if it is missing; other headsets use pad clicks.
        if (Configure.Instance.VR)
        {
            var cam = SteamVR_Render.Top();
            Transform t = cam.transform.parent;
            vrController = t.GetComponentFromChildrenRecursive<SteamVR_TrackedController>();
            if (Configure.Instance.Oculus)
            {
                VRTK.VRTK_ControllerEvents vrtk_controller = vrController.GetComponent<VRTK.VRTK_ControllerEvents>();
                if (!vrtk_controller)
                {
                    vrtk_controller = vrController.gameObject.AddComponent<VRTK.VRTK_ControllerEvents>();
                }
                vrtk_controller.TouchpadAxisChanged += TouchJoysticChanged;
            }
            else
            {
                vrController.PadClicked += VRPadClicked;
            }
        }
    }

    void OnDestroy()
    {
        if (Configure.Instance.VR)
        {
            vrController.PadClicked -= VRPadClicked;
            if (Configure.Instance.Oculus)
            {
                VRTK.VRTK_ControllerEvents vrtk_controller = vrController.GetComponent<VRTK.VRTK_ControllerEvents>();
                if (vrtk_controller)
                {
                    vrtk_controller.TouchpadAxisChanged -= TouchJoysticChanged;
                }
            }
        }
    }

    /// <summary>
    /// The loop starts at index 1, so the first child of a holder stays active and page indices
    /// start at 1.
    /// </summary>
    private void TurnChildrenOff(Transform parent)
    {
        for (int i = 1; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Expects 1, 2 or 3. It hides the category menu, shows the page area and opens the page at
    /// activePage of that guide.
    /// </summary>
    public void ShowCategoryPage(int page)
    {
        activeCategory = page;
        firstLevel.Play("Hide");
        categoryPages.gameObject.SetActive(true);
        categoryPages.Play("Show");

        Refresh();
    }

    public override void Update()
    {
        base.Update();

        // Only swipes are rate limited here; the VR handlers call TurnPage directly with their own
        // timing.
        if (activeCategory != -1 && lastPageTurn + turnPageCooldown < Time.time)
        {
            int dir = 0;

            dir = GetSwipeDirection();

            if (dir != 0)
            {
                TurnPage(dir);
                lastPageTurn = Time.time;
            }

        }
    }

    /// <summary>
    /// Dragging right turns back and dragging left turns forward. The drag is summed over frames in
    /// screen widths, so on a screen 1920 pixels wide a drag of more than 384 pixels fires a turn
    /// and resets the sum.
    /// </summary>
    int GetSwipeDirection()
    {
        int dir = 0;
        


        if (Input.GetMouseButtonDown(0))
        {
            dragAmount = 0;
            prevMouse = Input.mousePosition;
        }
        if (Input.GetMouseButton(0))
        {
            dragAmount += (Input.mousePosition.x - prevMouse.x) / Screen.width;

            if (dragAmount > 0.2F)
            {
                dragAmount = 0;
                dir = -1;
            }
            else if (dragAmount < -0.2F)
            {
                dragAmount = 0;
                dir = 1;
            }

            prevMouse = Input.mousePosition;
        }
        return dir;
    }

    int GetPCDirection()
    {
        int dir = 0;
        if (Input.GetKey(KeyCode.RightArrow))
        {
            dir = 1;
        }
        else if (Input.GetKey(KeyCode.LeftArrow))
        {
            dir = -1;
        }
        else if (Input.mouseScrollDelta.x <= -0.1F || Input.mouseScrollDelta.y >= 0.1F)
        {
            dir = -1;
        }
        else if (Input.mouseScrollDelta.x >= 0.1F || Input.mouseScrollDelta.y <= -0.1F)
        {
            dir = 1;
        }
        return dir;
    }

    /// <summary>
    /// Presses within 0.1 of the pad's centre line do nothing; the left side turns back and the
    /// right side turns forward.
    /// </summary>
    void VRPadClicked(object sender, ClickedEventArgs e)
    {
            if (e.padX < -0.1F)
            {
                TurnPage(-1);
            }
            else if (e.padX > 0.1F)
            {
                TurnPage(1);
            }
    }

    /// <summary>
    /// An axis value beyond 0.25 to either side turns one page in the direction of its sign, and
    /// further turns wait 0.75 seconds.
    /// </summary>
    void TouchJoysticChanged(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        if(VRJoysticTimer < Time.time && Mathf.Abs(e.touchpadAxis.x) > 0.25F)
        {
            VRJoysticTimer = Time.time + 0.75F;
            TurnPage((int)Mathf.Sign(e.touchpadAxis.x));
        }
    }

    /// <summary>
    /// Inside a guide, back returns to the category menu instead of closing the popup. It hides the
    /// pages again and resets the counters, so the next guide opens on its first page.
    /// </summary>
    public override void OnBackButton()
    {
        if (activeCategory == -1)
        {
            base.OnBackButton();
        }
        else
        {
            currentFishID = 1;
            activePage = 1;
            activeFishPage = 1;
            activeCategory = -1;
            firstLevel.Play("Show");
            categoryPages.Play("Hide");
            TurnChildrenOff(gameGuide.transform);
            TurnChildrenOff(equipmentGuide.transform);
            TurnChildrenOff(fishGuide.transform);
            Refresh();
        }
    }

    /// <summary>
    /// A pageDirection of -1 (previous page) slides pages in from the left; 0 and 1 slide them in
    /// from the right. With no category chosen, every holder is switched off and the switch returns
    /// before any page is shown.
    /// </summary>
    void Refresh(int pageDirection = 0)
    {

        gameGuide.SetActive(activeCategory == 1);
        equipmentGuide.SetActive(activeCategory == 2);
        fishGuide.SetActive(activeCategory == 3);

        //animate away from former position
        if (activePageAnimator)
        {
            if (pageDirection == -1)
            {
                activePageAnimator.Play("HideToRight");
            }
            else
            {
                activePageAnimator.Play("HideToLeft");
            }
        }

        switch (activeCategory)
        {
            case 1:
                activeCategoryHolder = gameGuide;
                break;

            case 2:
                activeCategoryHolder = equipmentGuide;
                break;

            case 3:
                activeCategoryHolder = fishGuide;
                break;

            default:
                return;
        }

        
        activeCategoryHolder.SetActive(true);

        // activePage must be a valid child index of the holder; TurnPage and TurnFishPage keep it
        // in range.
        GameObject go = activeCategoryHolder.transform.GetChild(activePage).gameObject;
        go.SetActive(true);
        activePageAnimator = go.GetComponent<Animator>();

        if (pageDirection == -1)
        {
            activePageAnimator.Play("ShowFromLeft");
        }
        else
        {
            activePageAnimator.Play("ShowFromRight");
        }
    }

    public void TurnPage(int direction)
    {
        // Does nothing while no guide is open.
        if (!activeCategoryHolder || activeCategory == -1)
        {
            return;
        }

        //Fishing tips need different behaviour
        if (activeCategory == 3)
        {
            TurnFishPage(direction);
            return;
        }

        activePage += direction;

        // Wraps around pages 1 to childCount - 1. With four children, going back from page 1 lands
        // on page 3, and going forward from page 3 lands on page 1.
        if (activePage < 1)
        {
            activePage = activeCategoryHolder.transform.childCount - 1;
        }
        else if (activePage >= activeCategoryHolder.transform.childCount)
        {
            activePage = 1;
        }

        Refresh(direction);

    }

    /// <summary>
    /// Logical pages 1 and 2 are the first two children, and after them the fish alternate between
    /// children 4 and 3. The outgoing and incoming pages are therefore different objects that can
    /// animate at the same time. For example, activeFishPage 3 gives child 4 with fish ID 0, page 4
    /// gives child 3 with fish ID 1, and page 5 gives child 4 with fish ID 2.
    /// </summary>
    void TurnFishPage(int direction)
    {
        activeFishPage += direction;

        // Wraps across the two intro pages and one page per fish type, so going back from page 1
        // lands on the last fish page.
        if (activeFishPage < 1)
        {
            activeFishPage = 2 + FishStats.FISH_TYPE_COUNT;
        }
        else if (activeFishPage > 2 + FishStats.FISH_TYPE_COUNT)
        {
            activeFishPage = 1;
        }

        if (activeFishPage > 2)
        {
            activePage = 3 + activeFishPage % 2;
        }
        else
        {
            activePage = activeFishPage;
        }

        // Negative for the two intro pages and only used when a fish page is shown.
        currentFishID = activeFishPage - 3;

        if (activePage == 3)
        {
            fishPage3.SetFishPage(currentFishID);
        }
        else if (activePage == 4)
        {
            fishPage4.SetFishPage(currentFishID);
        }

        Refresh(direction);
    }



}
