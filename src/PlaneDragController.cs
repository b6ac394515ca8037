/*
 * Moves a dragged object across a plane in front of this controller. OnGainControl parents the
 * draggable here. Each UpdateDrag casts the pointer ray onto the plane, then eases the draggable
 * toward the hit point in local space, toward a tilt based on its velocity and toward unit scale.
 */
using UnityEngine;

public class PlaneDragController : BaseDragController
{
    public float planeOffset;
    public Vector3 dragPositionOffset;
    public float velocityRotateMultiplyer = 10;
    public Quaternion draggableRotation = Quaternion.identity;

    private void Start()
    {

    }

    void Update()
    {

    }

    public override void OnPickup(Vector2 mousePosition, Ray ray, Draggable draggable)
    {
    }

    public override void OnGainControl(Draggable draggable)
    {
        draggable.transform.SetParent(transform, true);
    }

    public override void OnLoseControl(Draggable draggable)
    {

    }

    public override void OnDrop(Draggable draggable)
    {

    }

    public override void UpdateDrag(Vector2 mousePosition, Ray ray, Draggable draggable)
    {
        // The plane faces the controller's back direction and is moved planeOffset along it.
        Plane plane = new Plane(transform.rotation * Vector3.back, transform.position + (planeOffset * (transform.rotation * Vector3.back)));

        if (draggable.referenceLayer != null)
        {
            ray = draggable.OffsetRay();
        }

        float enter;

        if (plane.Raycast(ray, out enter))
        {
            // Converted to local space because OnGainControl parented the draggable to this
            // transform. A ray that misses the plane leaves the draggable untouched this frame.
            Vector3 planePosition = transform.InverseTransformPoint(ray.GetPoint(enter));
            draggable.EaseTowardLocalPosition(planePosition);

            Quaternion rotation = Quaternion.identity;
            // Vertical speed pitches the object and horizontal speed rolls it: with the default
            // multiplier 10, a velocity of (0.5, 0, 0) gives a roll of -5 degrees.
            if (velocityRotateMultiplyer > 0)
            {
                Vector3 vel = draggable.GetVelocity() * velocityRotateMultiplyer;
                rotation = Quaternion.Euler(vel.y, 0f, -vel.x);
            }

            draggable.EaseTowardRotation(transform.rotation * draggableRotation * rotation);
            draggable.EaseTowardScale(Vector3.one);
        }
    }
}
