/*
 * Keeps a prop frozen in place until a collider tagged Player hits it, then releases it to gravity
 * and full physics. Awake caches the Rigidbody, Renderer and Collider, records the spawn pose,
 * hides the renderer and freezes the body; after a trigger, a later OnEnable puts it back at spawn
 * and freezes it again. While it is untriggered, going off-screen turns off collisions and makes
 * it kinematic, and once triggered, visibility only toggles interpolation.
 */
using UnityEngine;

public class UnfreezeOnCollision : MonoBehaviour
{
    Rigidbody SelfRigidbody;
    Renderer SelfRenderer;
    Collider SelfCollider;
    Vector3 SpawnPosition;
    Quaternion SpawnRotation;
    bool HasTriggered;

    void Awake()
    {
        SelfRigidbody = GetComponent<Rigidbody>();
        SelfRenderer = GetComponent<Renderer>();
        SelfCollider = GetComponent<Collider>();
        SpawnPosition = transform.position;
        SpawnRotation = transform.rotation;
        
        Hide();
        // The init call skips restoring the pose; the OnEnable that follows Awake does nothing
        // because HasTriggered is still false.
        ResetObj(true);
    }

    public void ResetObj(bool InitCall = false)
    {
        if (HasTriggered || InitCall)
        {
            HasTriggered = false;
            SelfRigidbody.useGravity = false;
            SelfRigidbody.constraints = RigidbodyConstraints.FreezeAll;

            if (!InitCall)
            {
                transform.position = SpawnPosition;
                transform.rotation = SpawnRotation;
            }
            else
            {
                // The single solver iteration is set only here and is kept after the prop is
                // released.
                SelfRigidbody.solverIterations = 1;
                SelfRigidbody.solverVelocityIterations = 1;
            }

            SelfRigidbody.Sleep();
        }
    }

    private void OnEnable()
    {
        ResetObj(false);
    }

    void OnCollisionEnter(Collision Obj)
    {
        if (!HasTriggered)
        {
            // Only the first Player hit counts, because HasTriggered blocks further releases until
            // ResetObj clears it.
            if (Obj.collider.CompareTag("Player"))
            {
                SelfRigidbody.constraints = RigidbodyConstraints.None;
                SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
                SelfRigidbody.useGravity = true;
                HasTriggered = true;
            }
        }
    }

    void OnBecameVisible()
    {
        if (!HasTriggered)
        {
            SelfRigidbody.detectCollisions = true;
            SelfCollider.enabled = true;
            SelfRigidbody.isKinematic = false;
        }
        else
        {
            SelfRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        }
    }

    void OnBecameInvisible()
    {
        // Disabling the collider and making the body kinematic stops off-screen frozen props from
        // taking part in physics until they are seen again.
        if (!HasTriggered)
        {
            SelfRigidbody.detectCollisions = false;
            SelfCollider.enabled = false;
            SelfRigidbody.isKinematic = true;
        }
        else
        {
            SelfRigidbody.interpolation = RigidbodyInterpolation.None;
        }
    }

    public void Hide()
    {
        SelfRenderer.enabled = false;
    }

    public void Show()
    {
        SelfRenderer.enabled = true;
    }
}
