/*
 * Drags a physics body with a spring-like constant force instead of moving it directly. UpdateDrag
 * projects the pointer ray onto a plane and sets the force from the offset since pickup. A force
 * above snapForce sets _released. EnablePhysics joins the body to its parent's Rigidbody.
 * DisablePhysics removes the joint, makes the body kinematic and rotates it back to the rotation
 * recorded in EnablePhysics.
 */
using UnityEngine;

public class PhysicsSpringDragController : ThresholdDragController
{
    #region Inspector Variables

    [SerializeField]
    private Joint m_joint;

    [SerializeField]
    private Rigidbody m_rigidBody;

    [SerializeField]
    private ConstantForce m_constantForce;
    /// <summary>
    /// planeOffset moves the fallback drag plane along the controller's back direction.
    /// </summary>
    public float planeOffset;
    public Vector3 dragPositionOffset;

    /// <summary>
    /// spring turns distance into force, snapForce is the unclamped force that triggers release,
    /// and maximumForce caps the force that is applied.
    /// </summary>
    public float snapForce;
    public float spring;
    public float maximumForce;

    #endregion Inspector Variables

    private Quaternion m_attachedRotation;

    void Awake()
    {

    }

    public void EnablePhysics()
    {
        // A joint is only made when the parent carries a Rigidbody; otherwise the body stays as it
        // was. The rotation to return to is recorded either way.
        Rigidbody joitedRigidBody = m_rigidBody.transform.parent.GetComponent<Rigidbody>();
        m_attachedRotation = m_rigidBody.transform.localRotation;
        if (joitedRigidBody != null)
        {
            m_joint = m_rigidBody.gameObject.AddComponent<FixedJoint>();
            m_joint.connectedBody = joitedRigidBody;
            m_rigidBody.isKinematic = false;
        }
    }

    public void DisablePhysics(float duration)
    {
        Destroy(m_joint);
        m_rigidBody.isKinematic = true;
        StartCoroutine(ResetPhysicsCoroutine(duration));
    }

    /// <summary>
    /// A zero duration makes t infinite on the first frame, so the loop runs once. The final
    /// assignment lands exactly on the recorded rotation.
    /// </summary>
    private System.Collections.IEnumerator ResetPhysicsCoroutine(float duration)
    {
        float t = 0;
        Quaternion fromRotation = m_rigidBody.transform.localRotation;

        while (t < 1)
        {
            t += Time.deltaTime / duration; // Sweeps from 0 to 1 in time seconds

            m_rigidBody.transform.localRotation = Quaternion.Slerp(fromRotation, m_attachedRotation, t);

            yield return null;
        }

        m_rigidBody.transform.localRotation = m_attachedRotation;
    }

    /// <summary>
    /// Records the pointer's hit on the plane and the controller's rotation as the spring's rest
    /// point. The base OnPickup is not called.
    /// </summary>
    public override void OnPickup(Vector2 mousePosition, Ray ray, Draggable draggable)
    {
        touchDownPosition = PositionFromRay(ray, draggable);
        touchDownRotation = transform.rotation;
    }

    public override void OnGainControl(Draggable draggable)
    {
        base.OnGainControl(draggable);

        m_constantForce.enabled = true;
    }

    /// <summary>
    /// The force is zeroed and disabled so no leftover push acts after control ends.
    /// </summary>
    public override void OnLoseControl(Draggable draggable)
    {
        m_constantForce.force = Vector3.zero;
        m_constantForce.enabled = false;
    }

    public override void OnDrop(Draggable draggable)
    {
        m_constantForce.force = Vector3.zero;
        m_constantForce.enabled = false;
    }

    public override void UpdateDrag(Vector2 mousePosition, Ray ray, Draggable draggable)
    {
        // Example: a 0.5 unit offset with spring 20 gives force 10. With snapForce 8 the drag is
        // released, and the force is then clamped to maximumForce, say 5. The snap test runs
        // before the clamp, so the cap cannot prevent a snap.
        Vector3 position = PositionFromRay(ray, draggable);

        m_constantForce.force = (position - touchDownPosition) * spring;

        if (m_constantForce.force.magnitude > snapForce)
        {
            _released = true;
        }

        m_constantForce.force = Vector3.ClampMagnitude(m_constantForce.force, maximumForce);
    }

    /// <summary>
    /// Uses a plane facing the draggable's reference layer when it has one, otherwise a plane
    /// through this controller moved planeOffset along its back direction. A ray that misses the
    /// plane yields Vector3.zero.
    /// </summary>
    private Vector3 PositionFromRay(Ray ray, Draggable draggable)
    {
        Plane p;

        if (draggable.referenceLayer != null)
        {
            p = new Plane(draggable.referenceLayer.transform.rotation * Vector3.forward, draggable.referenceLayer.transform.position);
        }
        else
        {
            p = new Plane(transform.rotation * Vector3.back, transform.position + (planeOffset * (transform.rotation * Vector3.back)));
        }

        float enter;

        if (p.Raycast(ray, out enter))
        {
            return ray.GetPoint(enter);
        }

        return Vector3.zero;
    }

}
