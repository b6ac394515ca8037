using UnityEngine;

public class Draggable : MonoBehaviour {

    public Vector3 dragOffset;
	
    /// Specifies the ease factor for preview animations
    public float easingFactor = 10;

    private Vector3 _offsetInPixels;
    public Vector2 offsetInPixels {
        get {
            return _offsetInPixels;
        }
    }

    /// <summary>
    /// Controllers compare by reference, so only the active one reports true.
    /// </summary>
    public bool IsInControl(BaseDragController controller) {
        return controller == currentController;
    }

    /// Returns a ray from the camera that is offset from the input by the appropriate amount
    public Ray OffsetRay() {
		return Camera.main.ScreenPointToRay(Input.mousePosition + _offsetInPixels);
	}
	
	/// Animates the object towards a specific local position
    public void EaseTowardLocalPosition(Vector3 position) {
		// Frame-rate scaled lerp: with easingFactor 10 at 60 fps about 17 percent of the gap
		// closes each frame.
		transform.localPosition = Vector3.Lerp(transform.localPosition, position, Time.deltaTime * easingFactor);
	}
	
	/// Animates the object towards a specific position
	public void EaseTowardPosition(Vector3 position) {
		transform.position = Vector3.Lerp(transform.position, position, Time.deltaTime * easingFactor);
	}
	
	/// Animates the pbject towards a specific rotation
	public void EaseTowardRotation(Quaternion rotation) {
		transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * easingFactor);
	}
	
	/// Animate s the object towards a specific local rotation
	public void EaseTowardLocalRotation(Quaternion rotation) {
		transform.localRotation = Quaternion.Slerp(transform.localRotation, rotation, Time.deltaTime * easingFactor);
	}
	
	/// Animates the object towards a specific localScale
	public void EaseTowardScale(Vector3 scale) {
		transform.localScale = Vector3.Lerp(transform.localScale, scale, Time.deltaTime * easingFactor);
	}
	
	/// Derivative of velocity might also be used as acceleration
    public Vector3 GetVelocity() {
		Vector3 result;
		
        if (referenceLayer != null) {
			// To use refer to a reference layer, we must calculate the ray post-hoc, according to z offset of the reference layer.
			Vector2 mousePosition = Input.mousePosition;
        	Ray ray = Camera.main.ScreenPointToRay(mousePosition);
			
            // With a reference layer, velocity is measured from the cursor projected onto that
            // layer, not from the object.
            result = (referenceLayer.transform.InverseTransformPoint(ray.GetPoint(referenceLayer.transform.localPosition.z)) - lastPosition) / Time.deltaTime;
        } else {
        	result = (transform.localPosition - lastPosition) / Time.deltaTime;
        }
		
		// If we have iterations for the moving average, return a moving average velocity:
		if (movingAverageIterations > 0 && movingAverageWeight > 0) {
			// Weight is clamped, so values above 1 give the pure moving average.
			float averageWeight = Mathf.Clamp01(movingAverageWeight);
			result = (result * (1 - averageWeight) + GetMovingAverageVelocity() * averageWeight);
		}
		
		return result;
	}

    void Update() {
        if (isDragged) {
            // Left button continues dragging
            if (Input.GetMouseButton(0)) {
                // Get the ray and update the controller
                Vector2 mousePosition = Input.mousePosition;
                Ray ray = Camera.main.ScreenPointToRay(mousePosition);

                //Update the offset in pixels
                if (referenceLayer != null) {
                    _offsetInPixels = new Vector2(dragOffset.x * referenceLayer.pixelsPerUnit, dragOffset.y * referenceLayer.pixelsPerUnit);
                }

                currentController.UpdateDrag(mousePosition, ray, this);
                
                // UpdateDrag may have dropped the object; stop before touching the session.
                if (!isDragged) {
					return;
				}
                
                currentSession.UpdateSession(mousePosition, ray, this);
                
                // The session may also drop or switch controllers.
                if (!isDragged) {
					return;
				}
                
                if (referenceLayer == null) {
					// Just calculate difference in local coordinates:
                	movingAverageIndex = (movingAverageIndex + 1) % movingAverageCount;
					movingAverageDeltaPositions[movingAverageIndex] = transform.localPosition - lastPosition;
					movingAverageDeltaTimes[movingAverageIndex] = Time.deltaTime;
                	lastPosition = transform.localPosition;
				} else {
                	Vector3 pointOnLayer = referenceLayer.transform.InverseTransformPoint(ray.GetPoint(referenceLayer.transform.localPosition.z));
					// Calculate difference in Reference Layer coordinates
            		
                	movingAverageIndex = (movingAverageIndex + 1) % movingAverageCount;
					movingAverageDeltaPositions[movingAverageIndex] = pointOnLayer - lastPosition;
					movingAverageDeltaTimes[movingAverageIndex] = Time.deltaTime;
                	lastPosition = pointOnLayer;
				}

                lastRay = ray;

            } else if (Input.GetMouseButtonUp(0)) {
                Drop();
            }
        }
    }
    

    public void ChangeController(BaseDragController controller) {
        if (currentController != null) {
            currentController.isDragging = false;
            currentController.OnLoseControl(this);
        }

        currentController = controller;
        currentController.isDragging = true;
        currentController.OnGainControl(this);
    }

    /// Tells the draggable that it has been grabbed, specifies the controller controlling movement,
    /// and the current session of the draggable
    public void Pickup(BaseDragController controller, IDragSession session, int touchId) {
        this.touchId = touchId;
        Pickup(controller, session);
    }

    public void Pickup(BaseDragController controller, IDragSession session) {
        Vector2 mousePosition = Input.mousePosition;
        Ray ray = Camera.main.ScreenPointToRay(mousePosition);

        // Initialize session, inform controller that drag has begun
        isDragged = true;
        currentSession = session;
        currentSession.OnDragStarted(this);

        controller.OnPickup(mousePosition, ray, this);
        // OnPickup runs before the controller gains control.
        ChangeController(controller);
        // Measured as Update measures its samples: local to the new parent, or the cursor on the reference layer.
        lastPosition = referenceLayer != null ? referenceLayer.transform.InverseTransformPoint(ray.GetPoint(referenceLayer.transform.localPosition.z)) : transform.localPosition;	// For calculate the velocity of dragging
    }

    /// Tells the draggable that it is no longer grabbed.
    public void Drop() {
        // Guards against a second drop, for example from mouse release after the session already
        // dropped.
        if (!isDragged) {
			return;
		}
        isDragged = false;

        currentController.isDragging = false;
        currentController.OnDrop(this);
        currentSession.OnDragFinished(this);

        // Cleared after the callbacks so they can still read the controller and session.
        currentController = null;
        currentSession = null;
    }

	Vector3 GetMovingAverageVelocity() {
		int usedIterations = Mathf.Min(movingAverageIterations, movingAverageCount);
		// Each stored sample gets equal weight: 8 iterations give 0.125 each.
		float deltaWeight = 1.0f / usedIterations;
		Vector3 result = new Vector3(0, 0, 0);
		
		for (int i = 0; i < usedIterations; i ++) {
			int arrayPosition = movingAverageIndex - i;
			// Adding the buffer length keeps the index non-negative when stepping back past zero.
			arrayPosition = (arrayPosition + movingAverageCount) % movingAverageCount;

			// A slot not yet filled holds no time and counts as no motion.
			if (movingAverageDeltaTimes[arrayPosition] > 0) {
				result += movingAverageDeltaPositions[arrayPosition] / movingAverageDeltaTimes[arrayPosition] * deltaWeight;
			}
		}
		
		return result;
	}

    public bool IsDragging() {
        return isDragged;
    }

    public CameraScaleLayer referenceLayer;
    public bool autofindReferenceLayer = true;
	
    private BaseDragController currentController;
    private IDragSession currentSession;

    private Vector3 lastPosition;
    private Ray lastRay;
	
	private const int movingAverageCount = 8;
	
	/// The weight which the moving average of the velocity should be applied.
	/// 0 for never applied, 1 for always (ignoring change in input?).
	public float movingAverageWeight = 0.5f;
	/// The number of iterations which should returned result
	public int movingAverageIterations = 8;
	private Vector3[] movingAverageDeltaPositions = new Vector3[movingAverageCount];
	private float[] movingAverageDeltaTimes = new float[movingAverageCount];
	private int movingAverageIndex;
	
    private bool isDragged = false;
	
    private int touchId = -1;

	public void Start() {
		if (autofindReferenceLayer) {
			referenceLayer = Camera.main.GetComponentInChildren<CameraScaleLayer>();
		}
	}
}
