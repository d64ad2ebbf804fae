/*
 * Rocket weapon for the local player. When a shoot key is pressed, the cooldown has passed and
 * rockets remain, it lowers the count and raises the consume, count and shoot events. It then
 * spawns a local Rocket and asks the network service for a ghost with the same pose, speed and
 * instance ID. Input enable and disable events are tracked in isESCOpen.
 */
using System;
using UnityEngine;

public class RocketLauncher : MonoBehaviour
{
	private void Start()
	{
		this.cInput = GameInputManager.instance;
		this.ply = base.GetComponent<CPMPlayer>();
		this.networkService = new RocketLauncherNetworkingService(base.GetComponent<RocketLauncherNetworking>());
		// Announces the starting count (999 unless changed) so listeners get it before any shot.
		GameEventManager.onSetRocketsEvent(this.ply, this.rockets);
		// OnDestroy removes these same handlers, so the static delegates stop calling a destroyed
		// component.
		GameEventManager.actionDisablePlayerInput += this.ESCOpened;
		GameEventManager.actionEnablePlayerInput += this.ESCClosed;
	}

	private void OnDestroy()
	{
		GameEventManager.actionDisablePlayerInput -= this.ESCOpened;
		GameEventManager.actionEnablePlayerInput -= this.ESCClosed;
	}

	private void ESCOpened()
	{
		this.isESCOpen = true;
	}

	private void ESCClosed()
	{
		this.isESCOpen = false;
	}

	private void Update()
	{
		if (!this.networkService.IsLocalPlayer())
		{
			return;
		}
		// No shot is taken while MouseLocker.isLocked is true.
		if (MouseLocker.isLocked)
		{
			return;
		}
		if (Input.GetKeyDown(this.cInput.binds.keyShoot) || Input.GetKeyDown(this.cInput.binds.keyShoot2))
		{
			// With timeBetweenShots 1 and lastShot 10.0, the next shot needs Time.time above 11.0;
			// lastShot starts at 0, so the first shot needs Time.time above 1.
			if (Time.time - this.lastShot > this.timeBetweenShots && this.rockets > 0)
			{
				this.rockets--;
				this.lastShot = Time.time;
				// onConsumeItem has no placeholder handler, so it needs a subscriber before any
				// shot.
				GameEventManager.onConsumeItem();
				GameEventManager.onSetRocketsEvent(this.ply, this.rockets);
				GameEventManager.onPlayerShootRocket();
				GameObject rocket = this.ShootRocket();
				this.networkService.CmdSpawnGhostRocket(rocket.transform.position, rocket.transform.rotation, rocket.GetComponent<Rocket>().speed, rocket.GetInstanceID());
			}
		}
	}

	public void GiveRockets(int amt, int max)
	{
		this.rockets += amt;
		// A max of 0 means a cap of 3: holding 2 and adding 2 gives 3, while with max 5 it gives
		// 4. The cap also lowers a larger count, such as the starting 999.
		this.rockets = Mathf.Min(this.rockets, (max == 0) ? 3 : max);
		GameEventManager.onSetRocketsEvent(this.ply, this.rockets);
	}

	public GameObject ShootRocket()
	{
		// Spawns at the player's position raised by playerViewYOffset, facing the view's rotation;
		// SetActive(true) also lets the prefab be stored inactive.
		GameObject rocket = UnityEngine.Object.Instantiate<GameObject>(this.prefabRocket, base.transform.position + Vector3.up * this.ply.playerViewYOffset, this.ply.playerView.rotation);
		rocket.SetActive(true);
		this.ply.PlayLocalSound(this.soundShoot);
		return rocket;
	}

	public GameObject prefabRocket;

	public AudioClip soundShoot;

	public float timeBetweenShots = 1f;

	private int rockets = 999;

	[HideInInspector]
	public RocketLauncherNetworkingService networkService;

	private CPMPlayer ply;

	private GameInputManager cInput;

	private float lastShot;

	private bool isESCOpen;
}
