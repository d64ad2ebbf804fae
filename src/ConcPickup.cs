/*
 * Trigger pickup that gives concs to the local player's ConcThrow on contact, plays its sound and
 * hides itself, then comes back after respawnTime seconds. While shown, its model bobs and spins
 * every frame.
 */
using ConcGame;
using UnityEngine;

public class ConcPickup : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		ConcThrow concThrow = other.GetComponent<ConcThrow>();
		// Colliders without a ConcThrow, and those of non-local players, are ignored, so only the
		// local player can collect and hide the pickup.
		if (concThrow != null && concThrow.networkService.IsLocalPlayer())
		{
			concThrow.GiveConcs(this.concs, this.playerMaxConcs);
			base.GetComponent<AudioSource>().Play();
			base.GetComponent<Collider>().enabled = false;
			this.model.gameObject.SetActive(false);
			GameObject pickup = base.gameObject;
			CInvoker.InvokeDelayed(delegate()
			{
				// The pickup can be destroyed before the delay ends, and this check keeps the
				// callback from touching it then.
				if (pickup == null)
				{
					return;
				}
				this.GetComponent<Collider>().enabled = true;
				this.model.gameObject.SetActive(true);
			}, this.respawnTime, string.Empty);
		}
	}

	private void Update()
	{
		// The model bobs 0.2 units above and below its parent with a period of π seconds and turns
		// 60 degrees per second about the vertical.
		this.model.localPosition = new Vector3(0f, Mathf.Sin(Time.time * 2f) * 0.2f, 0f);
		this.model.eulerAngles = new Vector3(90f, Time.time * 60f, 0f);
	}

	public int playerMaxConcs;

	public Transform model;

	public int concs = 1;

	public float respawnTime = 3f;
}
