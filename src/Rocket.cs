/*
 * Projectile that moves along its forward axis and raycasts ahead each frame against layer mask
 * 512. It explodes on a hit or after 5 seconds. The explosion pushes every CPMPlayer within
 * explosionRadius and spawns a sound object and an effect. It also detaches the trail, destroys
 * the rocket and, if a ghost is set, tells the ghost to explode.
 */
using System;
using UnityEngine;

public class Rocket : MonoBehaviour
{
	private void Explode()
	{
		// Every CPMPlayer in the scene is tested, not only the local one.
		CPMPlayer[] players = FindObjectsOfType<CPMPlayer>();
		foreach (CPMPlayer ply in players)
		{
			Vector3 diff = base.transform.position - ply.transform.position;
			if (diff.sqrMagnitude < this.explosionRadius * this.explosionRadius)
			{
				// Positive only when the rocket is below the player, and 1 when directly below;
				// that raises the vertical factor from 4 to 5.5.
				float downwardDot = Mathf.Max(Vector3.Dot(diff.normalized, Vector3.down), 0f);
				Vector3 flatDiff = diff;
				flatDiff.y = 0f;
				// From here on diff holds only the vertical offset and flatDiff only the
				// horizontal one, so the two push parts are scaled separately.
				diff.x = 0f;
				diff.z = 0f;
				// d is the radius minus the vertical distance: 2 units below gives 5 - 2 = 3.
				float d = this.explosionRadius - diff.magnitude;
				// Worked case: rocket 2 units straight below gives d = 3 and factor 5.5, so force
				// = (0, 16.5, 0). The horizontal part pushes away from the rocket at 4 times the
				// horizontal offset, so it grows with distance, up to 20 at the radius edge.
				Vector3 force = -diff.normalized * d * (4f + 1.5f * downwardDot) + -flatDiff * 4f;
				if (force.y > 32f)
				{
					force.y = 32f;
				}
				ply.ConcPush(force);
			}
		}
		GameObject boom = new GameObject("boom");
		boom.transform.position = base.transform.position;
		AudioSource audioSource = boom.AddComponent<AudioSource>();
		audioSource.spatialBlend = 1f;
		// Random.Range with ints excludes the upper bound, so any clip can be picked;
		// explodeSounds must not be empty.
		audioSource.clip = this.explodeSounds[UnityEngine.Random.Range(0, this.explodeSounds.Length)];
		audioSource.volume = 0.5f;
		audioSource.Play();
		UnityEngine.Object.Destroy(boom, 3f);
		// The effect is placed one unit back along forward, on the side the rocket came from.
		GameObject explosion = UnityEngine.Object.Instantiate<GameObject>(this.prefabExplosion, base.transform.position - base.transform.forward, Quaternion.identity);
		UnityEngine.Object.Destroy(explosion, 2f);
		// Needs a child named "Trail". Emission is stopped and the trail detached so existing
		// particles can fade for 5 seconds instead of vanishing with the rocket.
		Transform trail = base.transform.Find("Trail");
		ParticleSystem[] particleSystems = trail.GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].enableEmission = false;
		}
		trail.SetParent(null);
		UnityEngine.Object.Destroy(trail.gameObject, 5f);
		// Destroy is deferred to the end of the frame, so the transform is still readable for the
		// ghost call below.
		UnityEngine.Object.Destroy(base.gameObject);
		if (this.ghost != null)
		{
			this.ghost.CmdExplode(base.transform.forward);
		}
	}

	private void Update()
	{
		base.transform.position += base.transform.forward * this.speed * Time.deltaTime;
		if (this.ghost)
		{
			this.ghost.transform.position = base.transform.position;
			this.ghost.transform.rotation = base.transform.rotation;
		}
		RaycastHit raycastHit;
		// The 1.25-unit ray starts one unit behind the rocket and reaches 0.25 ahead, the segment
		// OnDrawGizmos draws, so up to one unit of the last frame's travel is checked.
		if (Physics.Raycast(base.transform.position + base.transform.forward * -1f, base.transform.forward, out raycastHit, 1.25f, 512))
		{
			base.transform.position = raycastHit.point;
			this.Explode();
			// Explode destroys the object at end of frame, so a timeout in the same frame must
			// not explode it again.
			return;
		}
		this.lifetime += Time.deltaTime;
		if (this.lifetime > 5f)
		{
			this.Explode();
		}
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawLine(base.transform.position + base.transform.forward * -1f, base.transform.position + base.transform.forward * 0.25f);
	}

	public GameObject prefabExplosion;

	public AudioClip[] explodeSounds;

	private float lifetime;

	public float speed;

	[HideInInspector]
	public NetworkRocket ghost;

	private float explosionRadius = 5f;

	private float idealDistance = 1f;
}
