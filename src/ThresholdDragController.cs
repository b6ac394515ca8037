/*
 * A drag controller that tilts the dragged object in the drag direction and hands control to
 * another controller once the pointer moves far enough from this object's origin. OnPickup records
 * the pointer's point on the local plane and the object's rotation. UpdateDrag eases the rotation
 * from those and checks the thresholds on each call, and OnDrop eases back to the recorded
 * rotation over about 0.3 seconds. Start must run before any drag, because it sets the plane that
 * LocalPointFromRay casts against.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ThresholdDragController : BaseDragController
{
	public BaseDragController controllerOnTheshold;
    public AnimationCurve resetRotationCurve;

	public float horizontalThreshold = 1;
	public float verticalThreshold = 1;
    public float distanceRotateMultiplyer = 10f;

    /// <summary>
    /// True uses the local XY plane; false uses the local XZ plane.
    /// </summary>
    public bool zIsNormal = true;

    protected Vector3 touchDownPosition;
    protected Quaternion touchDownRotation;

    private Plane plane;

    protected bool _released;
    public bool released
    {
        get { return _released; }
    }

    public void Start()
    {
        if (zIsNormal)
            plane = new Plane(Vector3.back, Vector3.zero);
        else
            plane = new Plane(Vector3.up, Vector3.zero);
    }

    public override void OnPickup (Vector2 mousePosition, Ray ray, Draggable draggable)
    {
        // UpdateDrag measures the tilt from this point, so it has to be recorded first.
        touchDownPosition = LocalPointFromRay(ray);
        touchDownRotation = draggable.transform.localRotation;
	}
	
	public override void OnGainControl (Draggable draggable)
	{
		_released = false;
	}
	
	public override void OnLoseControl (Draggable draggable)
	{
	}
	
	public override void OnDrop (Draggable draggable)
	{
        ResetRotation(draggable.transform);
	}
	
	public override void UpdateDrag (Vector2 mousePosition, Ray ray, Draggable draggable)
	{
		Vector3 localPoint = LocalPointFromRay(ray);

		float verticalOffset;
        if (zIsNormal)
            verticalOffset = localPoint.y;
        else
            verticalOffset = localPoint.z;

        Quaternion rotation = Quaternion.identity;
        if (distanceRotateMultiplyer > 0)
        {
			// Example: multiplier 10 and a move of 0.5 right and 0.2 up in XY give offset (5, 2,
			// 0) and Euler(2, 0, -5), applied on top of the touch-down rotation.
			Vector3 dragoffset = (localPoint - touchDownPosition) * distanceRotateMultiplyer;
			if(zIsNormal)
                rotation = Quaternion.Euler(dragoffset.y, 0, -dragoffset.x);
			else
                rotation = Quaternion.Euler(dragoffset.z, 0, -dragoffset.x);

			draggable.EaseTowardLocalRotation(touchDownRotation * rotation);
		}

		// Distances are measured from this object's local origin, not the touch-down point, and a
		// threshold of zero or less turns that axis off. Example: horizontalThreshold 1 and x =
		// -1.2 passes.
		if ((horizontalThreshold > 0 && Mathf.Abs(localPoint.x) > horizontalThreshold) ||
			(verticalThreshold > 0 && Mathf.Abs(verticalOffset) > verticalThreshold))
		{
			if (controllerOnTheshold != null)
			    draggable.ChangeController(controllerOnTheshold);

			// released is set even with no controller to hand over to, and only OnGainControl
			// clears it.
			_released = true;
		}
	}

    protected Vector3 LocalPointFromRay(Ray ray)
    {
        ray = new Ray(transform.InverseTransformPoint(ray.origin),
          transform.InverseTransformDirection(ray.direction));
        float distance = 0;
        if (plane.Raycast(ray, out distance))
            return ray.GetPoint(distance);
        // A ray parallel to the plane or pointing away from it yields the local origin.
        return Vector3.zero;
    }

    public void ResetRotation(Transform draggableTransform)
    {
        StartCoroutine(ResetRotationCoroutine(draggableTransform));
    }

    private IEnumerator ResetRotationCoroutine(Transform draggableTransform)
    {
        var t = 0f;
        var fromRotation = draggableTransform.localRotation;
        while (t < 1)
        {
            // Progress rises by deltaTime / 0.3, so the ease takes about 0.3 seconds, and
            // resetRotationCurve maps that progress to the blend amount.
            t += Time.deltaTime / 0.3f;
            draggableTransform.localRotation = Quaternion.Slerp(fromRotation, touchDownRotation, resetRotationCurve.Evaluate(t));
            yield return null;
        }
        // Ends exactly on the touch-down rotation that the ease ran to.
        draggableTransform.localRotation = touchDownRotation;
        yield break;
    }
}
