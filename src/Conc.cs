/*
 * Simulates a thrown grenade with its own gravity, wall and floor bounces, and a four-second fuse.
 * While primed it rides along unmoved. Once released it integrates its own velocity each frame,
 * and its network ghost copies its pose. On exploding, a conc still held by its owner's ConcThrow
 * boosts the owner's speed through ConcHH. Otherwise it pushes every player within its radius away
 * with ConcPush. It then plays a sound, spawns a shockwave, destroys itself and tells its ghost to
 * explode.
 */
using UnityEngine;

public class Conc : MonoBehaviour
{
    private Rigidbody body;

    private AudioSource audio;

    public CPMPlayer owner;

    public AudioClip[] explodeSounds;
    public AudioClip[] bounceSounds;

    public GameObject prefabShockwave;

    [HideInInspector]
    public NetworkConc ghost;

    /// <summary>
    /// Players closer than this distance to the conc are pushed when it explodes.
    /// </summary>
    private float concRadius = 7.5f;
    public bool primed = true;

    private BoxCollider col;

    private float gravity = -15;
    private float wallBounciness = 0.5f;
    private float floorBounciness = 2.5f;
    private float maxBounceVelocity = 8f;

    /// <summary>
    /// Motion is integrated here by hand rather than through the Rigidbody. Forces added with
    /// AddForce take full effect on the next released frame.
    /// </summary>
    private Vector3 velocity, forces;

    // Start is called before the first frame update
    void Start()
    {
        col = GetComponentInChildren<BoxCollider>(true);
        body = GetComponent<Rigidbody>();
        audio = GetComponent<AudioSource>();
        // The fuse starts when the conc is spawned, so time spent held counts toward the four
        // seconds.
        Invoke("Explode", 4f);
    }

    void Explode()
    {
        Debug.DrawLine(transform.position, transform.position + Vector3.forward * concRadius, Color.red);
        Debug.DrawLine(transform.position, transform.position - Vector3.forward * concRadius, Color.red);
        Debug.DrawLine(transform.position, transform.position + Vector3.right * concRadius, Color.red);
        Debug.DrawLine(transform.position, transform.position - Vector3.right * concRadius, Color.red);

        // Still held in the owner's hand at the fuse's end: the owner gets the speed boost and no
        // one is pushed.
        if (owner.GetComponent<ConcThrow>().IsPrimed(gameObject))
        {
            owner.ConcHH();
        }
        else
        {
            CPMPlayer[] players = GameObject.FindObjectsOfType<CPMPlayer>();
            foreach (CPMPlayer ply in players)
            {
                Vector3 diff = transform.position - ply.transform.position;
                if (diff.sqrMagnitude < (concRadius * concRadius))
                {
                    float downwardDot = Mathf.Max(Vector3.Dot(diff.normalized, Vector3.down),0);
                    Vector3 flatDiff = diff;
                    flatDiff.y = 0;
                    diff.x = 0;
                    diff.z = 0;
                    // With x and z cleared, this equals the vertical distance, so the upward part
                    // of the push grows with the height gap.
                    float multiplier = (diff.sqrMagnitude / diff.magnitude);
                    // A conc below the player raises the vertical factor from 5 up to 6.5, and the
                    // flat offset pushes four units per metre of distance. For example, a conc 2 m
                    // below and 3 m to the side gives about 13 up and 12 outward.
                    Vector3 force = (-diff.normalized * multiplier * (5f + 1.5f * downwardDot)) + -flatDiff * 4f;
                    if (force.y > 32f)
                    {
                        force.y = 32f;
                    }
                    ply.ConcPush(force);
                }
            }
        }
        // The sound lives on its own object because the conc destroys itself right after. That
        // object is removed after 3 s.
        GameObject boom = new GameObject("boom");
        boom.transform.position = transform.position;
        AudioSource explodesound = boom.AddComponent<AudioSource>();
        explodesound.spatialBlend = 1f;
        explodesound.clip = explodeSounds[Random.Range(0, explodeSounds.Length)];
        explodesound.volume = 0.5f;
        explodesound.Play();
        GameObject.Destroy(boom, 3f);
        GameObject.Instantiate(prefabShockwave, transform.position, Quaternion.identity);
        GameObject.Destroy(gameObject);

        if (ghost != null)
        {
            // The send interval is zeroed before the explode call to the ghost.
            ghost.GetComponent<UnityEngine.Networking.NetworkTransform>().sendInterval = 0f;
            ghost.CmdExplode();
        }
    }
    
    public void AddForce(Vector3 force)
    {
        forces += force;
    }

    // Update is called once per frame
    void Update()
    {
        // The ghost copies the real conc's pose every frame, even while held.
        if (ghost)
        {
            ghost.transform.position = transform.position;
            ghost.transform.rotation = transform.rotation;
        }

        if (primed)
        {
            return;
        }

        velocity += forces;
        forces = Vector3.zero;
        velocity.y += gravity * Time.deltaTime;
        
        Vector3 horizontal = velocity;
        horizontal.y = 0;

        Vector3 normal = Vector3.zero; // Surface normal this frame
        // Casts along the horizontal motion for one frame's distance. The normals of all hits are
        // averaged.
        RaycastHit[] hits = Physics.BoxCastAll(transform.position, col.size * 0.1f, horizontal.normalized, Quaternion.identity, horizontal.magnitude * Time.deltaTime, 512);
        foreach (RaycastHit hit in hits)
        {
            normal += hit.normal;
        }
        if (hits.Length > 0)
        {
            normal /= hits.Length;
            Vector3 twist = Vector3.Project(horizontal, normal.normalized) * wallBounciness;
            if (twist.sqrMagnitude > maxBounceVelocity * maxBounceVelocity)
            {
                twist = twist.normalized * maxBounceVelocity;
            }
            
            // Removes the motion into the wall and adds back half of it, capped at 8, away from
            // the wall. Moving 10 into a wall leaves 5 moving away.
            velocity -= Vector3.Project(horizontal, normal.normalized) + twist;
            audio.PlayOneShot(bounceSounds[Random.Range(0, bounceSounds.Length)]);
        }
        horizontal = velocity;
        horizontal.x = 0;
        horizontal.z = 0;
        normal = Vector3.zero; // Normal for ground
        hits = Physics.BoxCastAll(transform.position, col.size * 0.1f, horizontal.normalized, Quaternion.identity, horizontal.magnitude * Time.deltaTime, 512);
        foreach (RaycastHit hit in hits)
        {
            normal += hit.normal;
        }
        if (hits.Length > 0) // Floor bounce
        {
            normal /= hits.Length;
            // Falling at 10 onto flat ground gives 25 up after the normal part is removed. The
            // whole velocity is then cut to a tenth, so the bounce is 2.5.
            Vector3 bounceDir = normal.normalized * horizontal.magnitude * floorBounciness;
            Debug.DrawLine(hits[0].point, hits[0].point + bounceDir, Color.red);
            velocity -= Vector3.Project(horizontal, normal.normalized) - bounceDir;
            velocity *= 0.1f;
        }

        transform.position = transform.position + velocity * Time.deltaTime;
    }
}
