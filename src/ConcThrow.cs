/*
 * Lets the local player prime, hold and throw concs from a limited stock, and reports the stock
 * through game events. A shoot key press spends one conc and creates a hidden conc parented to the
 * player. Release unparents it, gives it throw speed and spawns a network ghost. Completing a jump
 * or teleporting to the hub empties the stock, and GiveConcs refills it.
 */
using UnityEngine;

public class ConcThrow : MonoBehaviour
{
    public GameObject prefabConc;

    public AudioClip beepSound;

    [HideInInspector]
    public ConcThrowNetworkingService networkService;

    private GameInputManager cInput;

    private CPMPlayer ply;

    protected bool primed = false;
    /// <summary>
    /// Holds the conc currently held. Conc asks about it through IsPrimed when its fuse ends.
    /// </summary>
    protected GameObject primedConc;
    
    private float lastPrime;

    private int concs = 0;

    private bool isESCOpen = false;

    public bool IsPrimed(GameObject conc)
    {
        return conc == primedConc;
    }

    void Awake()
    {
        ply = GetComponent<CPMPlayer>();
        networkService = new ConcThrowNetworkingService(GetComponent<ConcThrowNetworking>());
        cInput = GameInputManager.instance;

        // Broadcasts the starting count of zero. No conc can be thrown until GiveConcs adds some.
        GameEventManager.onSetConcsEvent.Invoke(ply, concs);

        GameEventManager.actionDisablePlayerInput += ESCOpened;
        GameEventManager.actionEnablePlayerInput += ESCClosed;

        GameEventManager.actionTeleportToHUB += HubTP;

        GameEventManager.onJumpCompletedEvent += CompleteJump;
    }

    void OnDestroy()
    {
        GameEventManager.actionDisablePlayerInput -= ESCOpened;
        GameEventManager.actionEnablePlayerInput -= ESCClosed;

        GameEventManager.actionTeleportToHUB -= HubTP;

        GameEventManager.onJumpCompletedEvent -= CompleteJump;
    }

    void CompleteJump(CPMPlayer ply, int jump, int fails, float time, int number, MapSkillType skillType)
    {
        concs = 0;
        GameEventManager.onSetConcsEvent.Invoke(ply, concs);
    }

    void ESCOpened()
    {
        isESCOpen = true;
    }

    void ESCClosed()
    {
        isESCOpen = false;
    }

    void HubTP(CPMPlayer ply)
    {
        concs = 0;
        GameEventManager.onSetConcsEvent.Invoke(ply, concs);
    }

    public void CreatePrimedConc()
    {
        // Spawns at eye height facing the view, parented to the player with its model hidden, so
        // it moves with the player until thrown.
        primedConc = GameObject.Instantiate(prefabConc, transform.position + Vector3.up * ply.playerViewYOffset, ply.playerView.rotation);
        primedConc.transform.parent = transform;
        primedConc.transform.Find("Model").gameObject.SetActive(false);
        primedConc.SetActive(true);
        primedConc.GetComponent<Conc>().owner = ply;
        primedConc.GetComponent<Conc>().primed = true;
    }

    public void ReleasePrimedConc(Vector3 forward, bool makeNetworkGhost = true)
    {
        if (primedConc == null)
        {
            return;
        }
        primedConc.transform.SetParent(null);
        primedConc.transform.Find("Model").gameObject.SetActive(true);
        // Position and rotation are reset to the current eye point and view, since the held conc
        // was carried as a child.
        primedConc.transform.position = transform.position + Vector3.up * ply.playerViewYOffset;
        primedConc.transform.rotation = ply.playerView.rotation;

        primedConc.GetComponent<Conc>().primed = false;
        // Throw speed is 11 along the given direction, plus half the player's horizontal velocity.
        primedConc.GetComponent<Conc>().AddForce(forward * 11f + (ply.GetFlatVelocity() * 0.5f));
        if (makeNetworkGhost)
        {
            // The instance ID goes with the ghost request, so the network side can link it to this
            // conc.
            networkService.CmdSpawnGhostConc(primedConc.transform.position, primedConc.transform.rotation, primedConc.GetInstanceID());
        }
        primedConc = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (!networkService.IsLocalPlayer())
        {
            return;
        }

        if (MouseLocker.isLocked)
        {
            return;
        }

        if (Input.GetKeyDown(cInput.binds.keyShoot) || Input.GetKeyDown(cInput.binds.keyShoot2))
        {
            // A new prime needs at least 0.5 s since the last one and at least one conc in stock.
            if (Time.time - lastPrime > 0.5f && concs > 0)
            {
                concs--;
                GameEventManager.onConsumeItem.Invoke();
                GameEventManager.onSetConcsEvent.Invoke(ply, concs);
                primed = true;
                lastPrime = Time.time;
                GameEventManager.onPlayerPrimeConc.Invoke();
                CreatePrimedConc();
            }
        }
        if (Input.GetKeyUp(cInput.binds.keyShoot) || Input.GetKeyUp(cInput.binds.keyShoot2))
        {
            if (primed)
            {
                primed = false;
                // A conc that exploded while held is gone from the scene, so releasing the key
                // then throws nothing.
                if (primedConc == null)
                {
                    return;
                }
                GameEventManager.onPlayerReleaseConc.Invoke();
                ReleasePrimedConc(ply.playerView.forward);
            }
        }
    }

    public void GiveConcs(int amt, int max)
    {
        concs += amt;
        // A max of 0 means a cap of 3. For example, holding 2 and getting 2 with max 0 leaves 3.
        concs = Mathf.Min(concs, max == 0 ? 3 : max);
        GameEventManager.onSetConcsEvent.Invoke(ply, concs);
    }
}
