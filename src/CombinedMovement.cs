/*
 * Turns touch input into movement for the user's player. The constructor loads the movement key
 * bindings and reloads them whenever settings are saved. Update first lets the player check its
 * destination, then returns early when movement is blocked, before passing control to
 * TouchMovement. A tap raycasts into the world and either clicks a Clickable or sets a move target
 * with a marker. A keyboard handler and a mouse handler apply the same player calls to key and
 * mouse input.
 */
using UnityEngine;
using NorvaDex;

public class CombinedMovement : UserMovement
{
    private KeyCode upKey, downKey, leftKey, rightKey;
    private UserPlayer player;
    private Vector3 prevMousePos;
    private float drillButtonDownTime;
    private bool canDrillHere, canDrillPrevious;

#region TOUCH
    private bool twoFingersTouched = false;
    private bool touchingUI = false;
#endregion

#region CONSTRUCTOR
    public CombinedMovement(UserPlayer player)
    {
        this.player = player;
        SettingsBase.onSettingsSaved += GetMovementKeys;
        GetMovementKeys();
    }
    #endregion

    private void GetMovementKeys()
    {
        this.upKey = KeyBindings.Instance.GetKeyCode("up");
        this.downKey = KeyBindings.Instance.GetKeyCode("down");
        this.leftKey = KeyBindings.Instance.GetKeyCode("left");
        this.rightKey = KeyBindings.Instance.GetKeyCode("right");
    }

    public void Update(NavMeshAgent navigation)
    {
        // This runs before the guards below, so an ongoing path or a pending drill is still
        // checked even when manual movement is blocked.
        if (this.player.CurrentState == Player.PlayerState.Running || navigation.hasPath ||  this.player.StartDrillingOnStop)
        {
            this.player.CheckDestination();
        }
        if (!this.player.MovementEnabled || !navigation.enabled)//  false in fishing mode
        {
            return;
        }
        if (this.player.CurrentState == Player.PlayerState.Fishing || this.player.CurrentState == Player.PlayerState.Drilling || this.player.CurrentState == Player.PlayerState.Disabled)
        {
            return;
        }
        if (this.player.IsInHut)
        {
            return;
        }

        TouchMovement(navigation);
    }

    /// <summary>
    /// Adds camera-relative directions for each held key, so opposite keys cancel out. It returns
    /// false when no key gives movement. Manual movement drops any claimed hole and the agent's
    /// path, so the agent does not fight the direct move. Drillable-area events fire only when
    /// drillability changes between frames.
    /// </summary>
    private bool WasdMovement(NavMeshAgent navigation)
    {
        Vector3 direction = new Vector3();
        {
            if (KeyBindings.Instance.GetKeyPressed(this.upKey))
            {
                direction += Camera.main.transform.forward;
            }

            if (KeyBindings.Instance.GetKeyPressed(this.leftKey))
            {
                direction -= Camera.main.transform.right;
            }

            if (KeyBindings.Instance.GetKeyPressed(this.downKey))
            {
                direction -= Camera.main.transform.forward;
            }

            if (KeyBindings.Instance.GetKeyPressed(this.rightKey))
            {
                direction += Camera.main.transform.right;
            }

            if (direction == Vector3.zero)
            {
                return false;
            }

            if (!navigation.enabled)
            {
                navigation.enabled = true;
            }

            if (this.player.MyHole != null)
            {
                this.player.SetMyHole(null);
            }
            navigation.ResetPath();

            // Vertical movement is removed, so a tilted camera does not push the player into or
            // off the ground.
            direction.y = 0;
            this.player.Move(direction.normalized * Time.deltaTime * this.player.MaxSpeed);

            // The player turns toward the move direction at up to 360 degrees per second.
            this.player.transform.rotation = Quaternion.RotateTowards(this.player.transform.rotation, Quaternion.LookRotation(direction, Vector3.up), 360 * Time.deltaTime);

            float waterDepth = Configure.Instance.CurrentLevel.GetWaterDepth(this.player.transform.position);
            Configure.Instance.PlayerLocationDepth = waterDepth;
            this.canDrillHere = this.player.CanDrillAtPoint(this.player.transform.position);
            if (this.canDrillPrevious != this.canDrillHere)
            {
                if (UserPlayer.EnterDrillableArea != null)
                {
                    UserPlayer.EnterDrillableArea(this.canDrillHere);
                }
            }
            this.canDrillPrevious = this.canDrillHere;
            float speed = direction.magnitude * this.player.MaxSpeed;
            // Walk speed is scaled by 1/1.8 and kept in 0.5..50. Example: speed 0.9 gives 0.5, and
            // speed 3.6 gives 2.
            this.player.myAnimator.SetFloat("WalkSpeed", Mathf.Clamp(speed / 1.8f, 0.5f, 50f));
            this.player.myAnimator.SetFloat("Speed", speed);
        }
        return true;
    }

    private void MouseMovement(NavMeshAgent navigation)
    {
        //  move destination
        if (Input.GetMouseButtonDown(0))// move destination
        {
            this.player.DestinationMarker.SetMoveMaterial();
            this.player.MoveToMouse(RayToWorld(Input.mousePosition));
            RaycastHit hit = RayToWorld(Input.mousePosition);
            bool canDrill = this.player.CanDrillAtPoint(hit.point);
            this.canDrillPrevious = canDrill;
        }

        //  remmember the time of beginning of right button press
        if (Input.GetMouseButtonDown(1))
        {
            this.drillButtonDownTime = Time.time;
            this.prevMousePos = Input.mousePosition;
        }

        //  drill and move at once
        else if (Input.GetMouseButtonUp(1) && Configure.Instance.MouseSecondary != SettingsMisc.MOUSE_SECONDARY_NONE
            && Vector3.Distance(this.prevMousePos, Input.mousePosition) < 40f && this.drillButtonDownTime + 0.5f > Time.time)//   short button press
        {
            RaycastHit hit = RayToWorld(Input.mousePosition);
            bool canDrill = this.player.CanDrillAtPoint(hit.point);
            this.canDrillPrevious = canDrill;
            if (Configure.Instance.MouseSecondary == SettingsMisc.MOUSE_SECONDARY_MOVE)
            {
                this.player.MoveToMouse(hit);
            }
            else if (canDrill)// can drill
            {
                this.canDrillPrevious = true;
                // Clicking an existing hole does not start a new drill.
                if (hit.transform.gameObject.layer != LayerMask.NameToLayer("Holes"))
                {
                    if (this.player.CurrentState == Player.PlayerState.Running || this.player.CurrentState == Player.PlayerState.Idle)
                    {
                        this.player.MoveToMouse(hit);
                        this.player.DestinationMarker.SetPosition(hit.point);
                        this.player.DestinationMarker.SetDrillMaterial(true);
                        this.player.StartDrillingOnStop = true;
                    }
                }
            }
            else//  it's a hole or land
            {
                this.canDrillPrevious = false;
                this.player.DestinationMarker.SetDrillMaterial(false);
                this.player.DestinationMarker.SetPosition(hit.point);
                this.player.StartDrillingOnStop = false;
            }
        }

        if (navigation.isActiveAndEnabled)
        {
            // The agent slows near the target. Example: 0.5 units left gives 1.0, which is raised
            // to the 1.5 minimum; 10 units left is capped at MaxSpeed.
            navigation.speed = Mathf.Clamp(navigation.remainingDistance * 2f, 1.5f, this.player.MaxSpeed);
        }
    }

    private void TouchMovement(NavMeshAgent navigation)
    {
        if(ScreenManager.Instance.EventSystem.PointerOverUI())
        {
            // A touch that began over the UI keeps blocking movement until all touches end, even
            // if the finger slides off the UI.
            this.touchingUI = true;
            return;
        }
        if (Input.touchCount > 1)
        {
            // After a multi-touch gesture, the last remaining finger must lift before taps move
            // the player again, so a pinch does not count as a tap.
            this.twoFingersTouched = true;
            return;
        }
        if(Input.touchCount == 0)
        {
            this.touchingUI = false;
        }
        if (Input.touchCount == 1)// single touch
        {
            if(this.twoFingersTouched)
            {
                if(Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    this.twoFingersTouched = false;
                }
                return;
            }
            if (Input.GetTouch(0).phase == TouchPhase.Ended && !touchingUI)
            {
                RaycastHit hit = RayToWorld(Input.mousePosition);// mousePosition works well for touches too
                if (hit.transform)
                {
                    Clickable cl = hit.transform.GetComponent<Clickable>();
                    if(cl != null)
                    {
                        // A Clickable object takes the tap instead of movement.
                        cl.Clicked(hit);
                        return;
                    }
                }
                if (hit.transform == null)
                {
                    return;
                }
                this.player.MoveToMouse(hit);
                this.player.DestinationMarker.SetMoveMaterial();
                this.player.DestinationMarker.SetPosition(hit.point);
                this.player.StartDrillingOnStop = false;
            }
        }
    }

    /// <summary>
    /// Casts up to 200 units from the camera through the screen point. On a miss the default hit
    /// has a null transform, which callers check.
    /// </summary>
    protected virtual RaycastHit RayToWorld(Vector3 screenPos)
    {
        RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay(screenPos);
        Physics.Raycast(ray, out hit, 200f);
        return hit;
    }
}
