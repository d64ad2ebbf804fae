/*
 * Runs first-person movement, mouse look, crouching and jumping for a player built on a
 * CharacterController, and mirrors animation state for remote copies of the player. Each frame,
 * Update on the local player reads input, plays landing sounds and calls ProcessPhysics.
 * ProcessPhysics adds forces queued by AddForce, lets ProcessInput pick GroundMove or AirMove,
 * then moves the controller. Both move paths funnel into Accelerate and share the playerVelocity
 * field, which outside code also changes through SetVelocity, ConcPush and ConcHH. Awake must
 * create networkService before Start, Update or OnDestroy use it, and the event handlers that
 * Start subscribes for the local player are removed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Holds this frame's movement axes, which SetMovementDir fills and CmdScale, AirMove and
/// AirControl read.
/// </summary>
struct Cmd
{
    public float forwardMove;
    public float rightMove;
}

public class CPMPlayer : MonoBehaviour
{
    [HideInInspector]
    public string userName;

    [Header("Camera Settings")]
    public PostProcessingProfile menuProcessingProfile;
    public PostProcessingProfile normalProcessingProfile;

    [Header("Model Settings")]
    public GameObject model;

    [Header("Sound Settings")]

    public AudioClip[] footstepsGrass;

    public AudioClip jumpSound;
    public AudioClip hardLandSound;
    public AudioClip softLandSound;

    private AudioSource audio;

    [Header("Movement Settings")]
    public Transform playerView;
    public float playerViewYOffset = 0.6f;

    public float xMouseSensitivity = 30.0f;
    public float yMouseSensitivity = 30.0f;

    public float gravity = 20.0f;
    public float friction = 6;
    public float moveSpeed = 7.0f;
    /// <summary>
    /// Holds moveSpeed after the crouch slowdown, recomputed at the end of every ProcessInput.
    /// </summary>
    private float actualMoveSpeed;
    public float runAcceleration = 14.0f;
    public float runDeacceleration = 10.0f;
    public float airAcceleration = 2.0f;
    public float airDecceleration = 2.0f;
    public float airControl = 0.3f;
    public float sideStrafeAcceleration = 50.0f;
    public float sideStrafeSpeed = 1.0f;
    public float jumpSpeed = 8.0f;
    public float moveScale = 1.0f;

    /// <summary>
    /// When set through the frozen event, Update returns before any input, movement or look.
    /// </summary>
    private bool frozen = false;

    private GameInputManager cInput;

    private CharacterController _controller;
    private float rotX = 0.0f;
    private float rotY = 0.0f;

    private Vector3 moveDirectionNorm = Vector3.zero;
    private Vector3 playerVelocity = Vector3.zero;
    
    private float playerTopVelocity = 0.0f;

    /// <summary>
    /// Stores Time.time of the last ground jump, which ConcHH compares against.
    /// </summary>
    private float lastJump;

    /// <summary>
    /// Is set on a jump key press and cleared on release or when GroundMove uses it, so holding
    /// jump while landing jumps again at once.
    /// </summary>
    private bool wishJump = false;

    private float playerFriction = 0.0f;

    private Cmd _cmd;

    private bool isCrouched = false;
    /// <summary>
    /// Runs from 0 (standing) to 1 (fully crouched) and scales both speed and camera height.
    /// </summary>
    private float crouchDT = 0.0f;
    private float crouchSpeed = 4f;

    /// <summary>
    /// Together with lastFrameVelocity, records the previous frame's ground contact so Update can
    /// detect the frame of landing.
    /// </summary>
    private bool lastFrameGrounded;

    [HideInInspector]
    public Animator anim;

    [HideInInspector]
    public PlayerNetworkingService networkService;

    /// <summary>
    /// Holds the multiplier taken from the settings menu and applied to both mouse axes.
    /// </summary>
    private float settingMouseSensitivity = 1f;

    private GameObject menuCamera;

    public void PlayLocalSound(AudioClip sound)
    {
        // No sounds play while the main menu is showing.
        if (ConcGame.Globals.inMainMenu)
        {
            return;
        }
        audio.PlayOneShot(sound);
    }

    public void SetBlurredView(bool on)
    {
        // Swaps the post-processing profile on the first child camera: the menu profile when on is
        // true, the normal one otherwise.
        GetComponentInChildren<Camera>().GetComponent<PostProcessingBehaviour>().profile = on ? menuProcessingProfile : normalProcessingProfile;
    }

    void Awake()
    {
        anim = GetComponentInChildren<Animator>(); 
        audio = GetComponent<AudioSource>();
        // Built in Awake so that Start, Update and OnDestroy can all ask whether this is the local
        // player.
        networkService = new PlayerNetworkingService(this, GetComponent<PlayerNetworking>());
    }

    void Start()
    {
        ConcGame.Globals.players.Add(this);
        // For example, a sensitivity setting of 0.5 gives 0.25 + 1.0 = 1.25.
        settingMouseSensitivity = 0.25f + (SettingsMenu.settings.sensitivity * 2f);
        
        if (ConcGame.Globals.isMultiplayer)
        {
            ESCOpened();
        }

        playerView.position = new Vector3(transform.position.x, transform.position.y + playerViewYOffset, transform.position.z);
        cInput = GameInputManager.instance;
        _controller = GetComponent<CharacterController>();
        actualMoveSpeed = moveSpeed;

        // Remote copies move to the Debris layer, along with the model's direct children, and
        // their view object is turned off so only the local player's camera renders.
        if (!networkService.IsLocalPlayer())
        {
            gameObject.layer = LayerMask.NameToLayer("Debris");
            foreach(Transform tf in model.transform)
            {
                tf.gameObject.layer = LayerMask.NameToLayer("Debris");
            }
            playerView.gameObject.SetActive(false);
        } else {
            Debug.Log("Init local player");
            ConcGame.Globals.inGame = true;
            ConcGame.Globals.localPlayer = this;
            menuCamera = GameObject.Find("MenuCamera");
            if (menuCamera != null)
            {
                menuCamera.SetActive(false);
            }
            // The local player's own body casts shadows but is not drawn, so it never blocks its
            // own camera.
            foreach(SkinnedMeshRenderer ren in model.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                ren.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
            }
            // In the main menu the view is blurred and Start returns before any event
            // subscription. OnDestroy still removes those handlers, which does nothing for a
            // delegate that was never added.
            if (ConcGame.Globals.inMainMenu)
            {
                SetBlurredView(true);
                return;
            }
            GameEventManager.actionDisablePlayerInput += ESCOpened;
            GameEventManager.actionEnablePlayerInput += ESCClosed;

            GameEventManager.onSettingsChangeSensitivty += OnSettingsChange;

            GameEventManager.actionSetPlayerFrozen += OnSetFrozen;

            // Applies the skill chosen so far before subscribing, so the right throw component is
            // active from the first frame.
            OnSelectSkillType();
            GameEventManager.onSelectSkillType += OnSelectSkillType;
            GameEventManager.onSelectSkillType += ESCClosed;

            // When Steam is running, the persona name becomes the network player name and, in
            // multiplayer, rich presence shows the server address and port.
            if (SteamManager.Initialized)
            {
                var username = Steamworks.SteamFriends.GetPersonaName();
                networkService.SetPlayerName(username);
                if (ConcGame.Globals.isMultiplayer)
                {
                    Steamworks.SteamFriends.SetRichPresence("status", "Playing Multiplayer");
                    Steamworks.SteamFriends.SetRichPresence("connect", UnityEngine.Networking.NetworkManager.singleton.networkAddress + ":" + UnityEngine.Networking.NetworkManager.singleton.networkPort);
                }
            }
        }
    }

    void OnDestroy()
    {
        // Mirrors the subscriptions made in Start and turns the menu camera back on.
        if (networkService.IsLocalPlayer())
        {
            GameEventManager.actionDisablePlayerInput -= ESCOpened;
            GameEventManager.actionEnablePlayerInput -= ESCClosed;
            GameEventManager.onSettingsChangeSensitivty -= OnSettingsChange;
            GameEventManager.onSelectSkillType -= OnSelectSkillType;
            GameEventManager.onSelectSkillType -= ESCClosed;
            GameEventManager.actionSetPlayerFrozen -= OnSetFrozen;

            if (menuCamera != null)
            {
                menuCamera.SetActive(true);
            }
            if (SteamManager.Initialized)
            {
                Steamworks.SteamFriends.ClearRichPresence();
            }
        }
    }

    void OnSettingsChange()
    {
        settingMouseSensitivity = 0.25f + (SettingsMenu.settings.sensitivity * 2f);
    }

    void OnSelectSkillType()
    {
        // Both skill components are turned off first. A skill type other than CONC or ROCKET
        // therefore leaves both disabled.
        gameObject.GetComponent<ConcThrow>().enabled = false;
        gameObject.GetComponent<RocketLauncher>().enabled = false;
        if (ConcGame.Globals.selectedSkill == MapSkillType.CONC)
        {
            gameObject.GetComponent<ConcThrow>().enabled = true;
        }
        if (ConcGame.Globals.selectedSkill == MapSkillType.ROCKET)
        {
            gameObject.GetComponent<RocketLauncher>().enabled = true;
        }
        Debug.Log("ply load skill type " + ConcGame.Globals.selectedSkill);
    }

    bool isESCOpen = false;
    void ESCOpened()
    {
        isESCOpen = true;
    }

    void ESCClosed()
    {
        isESCOpen = false;
    }

    void OnSetFrozen(bool on)
    {
        frozen = on;
    }

    bool RaycastGround()
    {
        return Physics.Raycast(transform.position, Vector3.down, 1f, 512);
    }

    void Update()
    {
        // A pending jump-skip request is served once, then cleared, and the rest of that frame is
        // skipped.
        if (networkService.IsLocalPlayer() && ConcGame.Globals.skipToJump > 0)
        {
            Debug.Log("Skipping to jump " + ConcGame.Globals.skipToJump);
            GameEventManager.actionTeleportToJump(this, ConcGame.Globals.skipToJump);
            ConcGame.Globals.skipToJump = 0;
            return;
        }
        if (ConcGame.Globals.inMainMenu)
        {
            return;
        }
        if (frozen)
        {
            return;
        }
        // Remote copies only copy the animation axes received over the network and do no physics.
        if (!networkService.IsLocalPlayer())
        {
            PlayerNetworkingService.WalkAnimState snapshot = networkService.GetAnimState();
            anim.SetFloat("Forward", snapshot.forward);
            anim.SetFloat("Side", snapshot.side);
            return;
        }
        float forward = cInput.GetAxis(true);
        float side = cInput.GetAxis(false);
        // The local player sends its input axes so remote copies can animate the same way.
        networkService.CmdSetAnimationState(forward, side);
        anim.SetFloat("Forward", forward);
        anim.SetFloat("Side", side);

        if (!lastFrameGrounded && _controller.isGrounded)
        {
            // lastFrameVelocity was taken before this frame's move, so it holds the fall speed at
            // impact. Below -8 plays the hard sound, from -8 to -4 the soft one, and slower
            // landings are silent.
            if (lastFrameVelocity.y < -8f)
            {
                PlayLocalSound(hardLandSound);
            }
            else if (lastFrameVelocity.y < -4f)
            {
                PlayLocalSound(softLandSound);
            }
            networkService.CmdSetJumpState(false);
        }
        
        lastFrameGrounded = _controller.isGrounded;
        lastFrameVelocity = _controller.velocity;

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameEventManager.actionToggleESCMenu();
        }

        // Movement runs before the mouse-locker check, so gravity and existing velocity still
        // apply while the mouse locker is active. GroundMove and SetMovementDir ignore new input
        // in that state.
        ProcessPhysics();

        if (MouseLocker.isLocked)
        {
            return;
        }

        if (!MouseLocker.isLocked && Cursor.lockState != CursorLockMode.Locked)
        {
            // Pressing either shoot key re-locks the cursor while it is free.
            if (Input.GetKeyDown(cInput.binds.keyShoot) || Input.GetKeyDown(cInput.binds.keyShoot2))
            {
                Cursor.lockState = CursorLockMode.Locked;
            }
        }
        // Each raw mouse unit turns the view by 30 × sensitivity × 0.02 degrees. With sensitivity
        // 1.25 that is 0.75 degrees.
        rotX -= Input.GetAxisRaw("Mouse Y") * xMouseSensitivity * settingMouseSensitivity * 0.02f;
        rotY += Input.GetAxisRaw("Mouse X") * yMouseSensitivity * settingMouseSensitivity * 0.02f;
        
        // Limits pitch to straight up or straight down so the view cannot flip over.
        if (rotX < -90)
            rotX = -90;
        else if (rotX > 90)
            rotX = 90;
        
        this.transform.rotation = Quaternion.Euler(0, rotY, 0); // Rotates the collider
        
        playerView.rotation = Quaternion.Euler(rotX, rotY, 0); // Rotates the camera
    }

    /// <summary>
    /// Collects AddForce calls during a frame. ProcessPhysics applies the total scaled by deltaTime
    /// and then clears it.
    /// </summary>
    public Vector3 frameForces;

    void ProcessInput()
    {
        // QueueJump runs before the move so that a press in this frame reaches GroundMove.
        QueueJump();
        if (_controller.isGrounded)
            GroundMove();
        else if (!_controller.isGrounded)
            AirMove();

        // At crouchSpeed 4 a full crouch or stand takes about 0.25 s.
        if (Input.GetKey(cInput.binds.keyCrouch) && crouchDT < 1f)
        {
            crouchDT += Time.deltaTime * crouchSpeed;
        } else if (!Input.GetKey(cInput.binds.keyCrouch) && crouchDT > 0f)
        {
            crouchDT -= Time.deltaTime * crouchSpeed;
        }
        crouchDT = Mathf.Clamp(crouchDT, 0f, 1f);
        // A full crouch cuts speed by 40%, so the default of 7 becomes 4.2.
        actualMoveSpeed = moveSpeed * (1f - (crouchDT * 0.4f));
    }

    void ProcessPhysics()
    {
        playerVelocity += frameForces * Time.deltaTime;
        frameForces = Vector3.zero;

        ProcessInput();
        CollisionFlags colFlags = _controller.Move(playerVelocity * Time.deltaTime);
        Debug.DrawLine(transform.position, transform.position + playerVelocity, Color.yellow);
        // Hitting a ceiling sets vertical speed to -2, so the player falls at once instead of
        // sticking to it.
        if ((colFlags & CollisionFlags.Above) != 0)
        {
            playerVelocity.y = -2;
        }
        if ((colFlags & CollisionFlags.Sides) != 0)
        {
            // On a side hit, the reversed unit velocity projected onto the last hit normal is
            // added. This removes at most one unit per second of motion into the wall.
            playerVelocity += Vector3.Project(-playerVelocity.normalized, lastHitNormal);
        }
        // Eye height shrinks with crouch: the 0.6 offset falls to 0 at crouchDT 1.
        playerView.position = new Vector3(transform.position.x, transform.position.y + (playerViewYOffset * (1f - crouchDT)), transform.position.z);
    }

    public void AddForce(Vector3 force)
    {
        frameForces += force;
    }

    public Vector3 GetVelocity()
    {
        return playerVelocity;
    }

    public void SetVelocity(Vector3 velocity)
    {
        playerVelocity = velocity;
    }

    public void KillVelocity()
    {
        playerVelocity = Vector3.zero;
    }

    /// <summary>
    /// Multiplies speed by 2.5, or by 3.75 in total when the last jump was under 0.15 s ago. For
    /// example, 10 becomes 25, or 37.5.
    /// </summary>
    public void ConcHH()
    {
        playerVelocity *= 2.5f;
        if (Time.time - lastJump < .15f)
        {
            playerVelocity *= 1.5f;
        }
    }

    public void ConcPush(Vector3 force)
    {
        // Any downward speed is removed before the push, so a push under a falling player lifts
        // them fully.
        if (playerVelocity.y < 0f)
        {
            playerVelocity.y = 0f;
        }
        playerVelocity += force;
    }

    private Vector3 lastHitNormal;
    private Vector3 lastFrameVelocity;
    /// <summary>
    /// The controller raises this during Move, so lastHitNormal is current when ProcessPhysics
    /// checks the side flags right after.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        lastHitNormal = hit.normal;
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    void SetMovementDir()
    {
        // While the mouse locker is active, _cmd keeps its previous values.
        if (MouseLocker.isLocked)
        {
            return;
        }
        _cmd.forwardMove = cInput.GetAxis(true);
        _cmd.rightMove = cInput.GetAxis(false);
    }

    void QueueJump()
    {
        if (Input.GetKeyDown(cInput.binds.keyJump) || Input.GetKeyDown(cInput.binds.keyJump2))
        {
            // A held key changes nothing. Only a fresh press sets the flag and only a release
            // clears it.
            if (!wishJump)
            {
                wishJump = true;
            }
        }
        if (Input.GetKeyUp(cInput.binds.keyJump) || Input.GetKeyUp(cInput.binds.keyJump2))
        {
            wishJump = false;
        }
    }

    public Vector3 GetFlatVelocity()
    {
        Vector3 flat = playerVelocity;
        flat.y = 0f;
        return flat;
    }

    public void JumpFX()
    {
        PlayLocalSound(jumpSound);
        networkService.CmdSetJumpState(true);
    }

    /// <summary>
    /// Steers in the air. Moving against the wish direction uses airDecceleration, otherwise
    /// airAcceleration. With pure side input and no forward input, the target speed is capped at
    /// sideStrafeSpeed but uses the much larger sideStrafeAcceleration. AirControl gets the
    /// uncapped speed. Gravity is applied last.
    /// </summary>
    void AirMove()
    {
        Vector3 wishdir;
        float accel;
        float scale = CmdScale();

        SetMovementDir();

        wishdir = new Vector3(_cmd.rightMove, 0, _cmd.forwardMove);
        // Input is in the player's local axes, so it is turned into world space by the body's yaw.
        wishdir = transform.TransformDirection(wishdir);

        float wishspeed = wishdir.magnitude;
        wishspeed *= actualMoveSpeed;

        wishdir.Normalize();
        moveDirectionNorm = wishdir;

        wishspeed *= scale;

        // CPM Air Control
        float wishspeed2 = wishspeed;
        if (Vector3.Dot(playerVelocity, wishdir) < 0)
            accel = airDecceleration;
        else
            accel = airAcceleration;
        // If the player is ONLY strafing left or right
        if (_cmd.forwardMove == 0 && _cmd.rightMove != 0)
        {
            if (wishspeed > sideStrafeSpeed)
                wishspeed = sideStrafeSpeed;
            accel = sideStrafeAcceleration;
        }

        Accelerate(wishdir, wishspeed, accel);
        if (airControl > 0)
            AirControl(wishdir, wishspeed2);
        
        // Apply gravity
        playerVelocity.y -= gravity * Time.deltaTime;
    }

    /* Air control occurs when the player is in the air, it allows
    players to move side to side much faster rather than being
    'sluggish' when it comes to cornering. */
    void AirControl(Vector3 wishdir, float wishspeed)
    {
        float zSpeed;
        float speed;
        float dot;
        float k;

        // Can't control movement if not moving forward or backward
        if (Mathf.Abs(_cmd.forwardMove) < 0.001 || Mathf.Abs(wishspeed) < 0.001)
        {
            return;
        }

        // Vertical speed is set aside so only the horizontal direction is steered, and it is
        // restored at the end.
        zSpeed = playerVelocity.y;
        playerVelocity.y = 0;
        /* Next two lines are equivalent to idTech's VectorNormalize() */
        speed = playerVelocity.magnitude;
        playerVelocity.Normalize();

        dot = Vector3.Dot(playerVelocity, wishdir);
        k = 32;
        // The turn rate grows with the square of alignment. With airControl 0.3, dot 1 and a frame
        // of 0.01 s, k is 32 × 0.3 × 0.01 = 0.096.
        k *= airControl * dot * dot * Time.deltaTime;

        // Change direction while slowing down
        if (dot > 0)
        {
            // Blends the current direction toward wishdir and normalizes it again, so this changes
            // direction but not speed. The dot > 0 check means input pointing backward never
            // steers.
            playerVelocity.x = playerVelocity.x * speed + wishdir.x * k;
            playerVelocity.y = playerVelocity.y * speed + wishdir.y * k;
            playerVelocity.z = playerVelocity.z * speed + wishdir.z * k;

            playerVelocity.Normalize();
            moveDirectionNorm = playerVelocity;
        }

        // Scales back up to the stored horizontal speed, so air control never adds or removes
        // speed.
        playerVelocity.x *= speed;
        playerVelocity.y = zSpeed;
        playerVelocity.z *= speed;
    }

    void GroundMove()
    {
        // With the mouse locker active there is no friction, acceleration or jump on the ground.
        if (MouseLocker.isLocked)
        {
            return;
        }
        // Do not apply friction if the player is queueing up the next jump
        if (!wishJump)
            ApplyFriction(1.0f);
        else
            ApplyFriction(0);

        // Because wishdir is normalized before its length is read, wishspeed is actualMoveSpeed
        // for any input and 0 for no input.
        Vector3 wishdir;
        float scale = CmdScale();

        //Set movement direction
        SetMovementDir();
        wishdir = new Vector3(_cmd.rightMove, 0, _cmd.forwardMove);
        wishdir = transform.TransformDirection(wishdir);
        wishdir.Normalize();
        moveDirectionNorm = wishdir;

        //Calculate wishspeed
        float wishspeed = wishdir.magnitude;
        wishspeed *= actualMoveSpeed;

        //Accelerate
        Accelerate(wishdir, wishspeed, runAcceleration);

        // Reset the gravity velocity
        if (playerVelocity.y < 0)
            playerVelocity.y = 0;

        // A queued jump is used here, which sets vertical speed to jumpSpeed and records the time
        // for ConcHH. The BHOP skill counts each jump as a used item.
        if (wishJump)
        {
            wishJump = false;
            playerVelocity.y = jumpSpeed;
            lastJump = Time.time;

            if (ConcGame.Globals.selectedSkill == MapSkillType.BHOP)
            {
                GameEventManager.onConsumeItem.Invoke();
            }

            GameEventManager.onPlayerJump.Invoke();

            JumpFX();
        }
    }

    void ApplyFriction(float t)
    {
        // Only horizontal speed is slowed, and only while grounded. The t argument scales the
        // loss, so 0 keeps all speed.
        Vector3 vec = playerVelocity;
        vec.y = 0.0f;
        float speed = vec.magnitude;
        float drop;
        float control;
        float newspeed;

        // Only if the player is on the ground
        drop = 0.0f;
        if (_controller.isGrounded)
        {
            // Below runDeacceleration the loss uses runDeacceleration, so slow movement stops
            // quickly. For example, with friction 6 and a frame of 0.01 s, speed 10 loses 0.6 and
            // becomes 9.4, and speed 2 also loses 0.6 and becomes 1.4.
            control = speed < runDeacceleration ? runDeacceleration : speed;
            drop = control * friction * Time.deltaTime * t;
        }

        newspeed = speed - drop;
        playerFriction = newspeed;
        if (newspeed < 0)
            newspeed = 0;
        // Turns the new speed into a ratio of the old one, so the x and z parts shrink evenly.
        // Zero speed leaves the ratio as is.
        if (speed > 0)
            newspeed /= speed;

        playerVelocity.x *= newspeed;
        playerVelocity.z *= newspeed;
    }

    void Accelerate(Vector3 wishdir, float wishspeed, float accel)
    {
        float addspeed;
        float accelspeed;
        // Only the speed already along wishdir counts, so acceleration stops once that part
        // reaches wishspeed while sideways speed stays.
        float currentspeed = Vector3.Dot(playerVelocity,wishdir);

        addspeed = wishspeed - currentspeed;
        if (addspeed <= 0)
        {
            return;
        }
        // The added speed is capped so the target is never passed. With accel 14, wishspeed 7, a
        // frame of 0.01 s and a start from rest, 0.98 is added.
        accelspeed = accel * Time.deltaTime * wishspeed;
        if (accelspeed > addspeed)
        {
            accelspeed = addspeed;
        }
        playerVelocity.x += accelspeed * wishdir.x;
        playerVelocity.z += accelspeed * wishdir.z;
    }

    float CmdScale()
    {
        int max;
        float total;
        float scale;

        // The larger axis magnitude is truncated to a whole number, and when that is 0 the scale
        // is 0.
        max = (int)Mathf.Abs(_cmd.forwardMove);
        if (Mathf.Abs(_cmd.rightMove) > max)
        {
            max = (int)Mathf.Abs(_cmd.rightMove);
        }
        if (max <= 0)
        {
            return 0;
        }

        total = Mathf.Sqrt(_cmd.forwardMove * _cmd.forwardMove + _cmd.rightMove * _cmd.rightMove);
        // For forward 1 and right 1 with moveSpeed 7 and moveScale 1: max 1, total √2, scale 7 /
        // √2 ≈ 4.95.
        scale = actualMoveSpeed * max / (moveScale * total);

        return scale;
    }
}
