/*
 * Penalises a remote player that keeps touching the local player. The local player's
 * OnCollisionStay calls UpdateCollisionPenalty on the other body's component, and that remote copy
 * adds frame time to collisionTime. Once the total passes five seconds, its whole hierarchy moves
 * to the "Untouchables" layer and its rigidbody turns kinematic. While penalised, Update counts
 * penaltyTime down, restarting it whenever a "Player" collider is nearby. When the countdown ends,
 * the original layers and physics come back.
 */
using UnityEngine;

public class NetworkCollisionPenalty : MonoBehaviour
{
    private Rigidbody m_rigidBody;

    /// <summary>
    /// Grows only through calls from another player's contact and returns to zero only in
    /// RevokeUntouchables.
    /// </summary>
    private float collisionTime;
    private const float MAX_COLLISION_TIME = 5f;

    private float penaltyTime;
    private const float PENALTY_TIME = 5f;

    private Transform[] transforms;
    /// <summary>
    /// Index-aligned with transforms, so each object gets its own original layer back, not one
    /// shared layer.
    /// </summary>
    private int[] transformLayers;

    private bool isPenaltied = false;

    public bool isLocalPlayer = false;

    private int penaltyCheckRadius = 10;

    public void SetLocalPlayer(bool isLocalPlayer)
    {
        this.isLocalPlayer = isLocalPlayer;
    }

    private void Awake()
    {
        m_rigidBody = GetComponent<Rigidbody>();
        PopulateTransforms();
    }

    private void PopulateTransforms()
    {
        // If isLocalPlayer is already true when Awake runs, both arrays stay null.
        if (isLocalPlayer)
            return;

        transforms = GetComponentsInChildren<Transform>();
        transformLayers = new int[transforms.Length];
        for (int i = 0; i < transforms.Length; ++i)
            transformLayers[i] = transforms[i].gameObject.layer;
    }

    private void Start()
    {
        
    }

    private void Update()
    {
        if (isLocalPlayer)
            return;

        if (isPenaltied)
        {
            Collider[] hitColliders = Physics.OverlapSphere(transform.position, penaltyCheckRadius);
            foreach(Collider c in hitColliders)
            {
                if (c != null)
                {
                    // The own hierarchy sits on Untouchables while penalised, so only other
                    // Player-layer colliders restart the countdown.
                    if (c.gameObject.layer == LayerMask.NameToLayer("Player"))
                    {
                        penaltyTime = PENALTY_TIME;
                    }
                }
            }

            penaltyTime -= Time.deltaTime;
            if (penaltyTime <= 0f)
            {
                RevokeUntouchables();
                isPenaltied = false;
            }
        }
    }

    public void UpdateCollisionPenalty()
    {
        if (isLocalPlayer)
            return;

        // The comparison is strict, so a total of exactly 5 still adds time; the penalty starts on
        // the next call.
        if (collisionTime > MAX_COLLISION_TIME)
        {
            ReinstateUntouchables();
            isPenaltied = true;
        }
        else
        {
            collisionTime += Time.deltaTime;
        }
    }

    public void RevokeUntouchables()
    {
        // The null check skips child objects destroyed since Awake.
        for(int i = 0;i < transforms.Length;++i)
            if (transforms[i] != null)
                transforms[i].gameObject.layer = transformLayers[i];

        collisionTime = 0f;
        m_rigidBody.isKinematic = false;
    }

    public void ReinstateUntouchables()
    {
        for (int i = 0; i < transforms.Length; ++i)
            if (transforms[i] != null)
                transforms[i].gameObject.layer = LayerMask.NameToLayer("Untouchables");

        m_rigidBody.isKinematic = true;
    }

    void OnCollisionStay(Collision collision)
    {
        if (!isLocalPlayer)
            return;

        // Ignores contacts with its own rigidbody.
        if (collision.rigidbody != null && collision.rigidbody != m_rigidBody)
        {
            NetworkCollisionPenalty otherPlayer = collision.rigidbody.GetComponent<NetworkCollisionPenalty>();
            if (otherPlayer != null)
                otherPlayer.UpdateCollisionPenalty();
        }
    }

    void OnDrawGizmos()
    {
        if (isPenaltied)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, penaltyCheckRadius);
        }
    }
}
