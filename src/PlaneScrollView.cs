using System;
using UnityEngine;

/// <summary>
/// Place this script on a plane that is rotated to lie either in the XY or XZ plane.
/// The plane's collider must be a box. Set the local bounding Rect in the inspector based on your needs.
/// </summary>
public class PlaneScrollView : MonoBehaviour
{
  /// <summary>
  /// None leaves the position unclamped, Hard pins it to bounding, and Elastic lets it stretch past
  /// bounding with a rubber-band falloff.
  /// </summary>
  public enum ClampType { None, Hard, Elastic };

  /// <summary>
  /// Size of the ring buffers that hold recent drag deltas for velocity smoothing.
  /// </summary>
  private const int movingAverageCount = 8;

  #region Public Variables
  public bool vertical = false;
  public ClampType clampType = ClampType.None;

  /// <summary>
  /// Pixels or units that a touch must move to begin scrolling.
  /// If you allow content to also be dragged, make this larger to account for user finger error.
  /// </summary>
  public float dragThreshold = 0.02f;

  /// <summary>
  /// The visible part of this plane when clipped to its collider bounds.
  /// Use this Rect to set how much of the scrolled content is visible.
  /// Use bounding below to set limits for how far this plane can scroll.
  /// </summary>
  public Rect viewport;

  /// <summary>
  /// This Rect defines how far your content can scroll relative to your plane's center.
  /// If your content is smaller than the viewport at all, you probably want to enable the the horizontal or vertical properties to prevent it from scrolling.
  /// </summary>
  public Rect bounding;

  /// <summary>
  /// You may optionally specify a transform to be set based on the scroll position.
  /// Note that this transform will be offset negatively so that dragging up scrolls content up.
  /// Also, you must use a separate transform.  Any changes you make to the plane's transform 
  /// won't affect the scrolled content.
  /// </summary>
  public Transform content;
  #endregion

  #region Private data
  Vector3 unclampedScrollPosition;  // Return value 'scrollPosition' is clamped to a valid range based on the exents of content and ScrollView.
  // but unclampedScrollPosition will lag behind or 'spring' when drag pass the limit.
  Vector3 m_scrollPosition;
  /// <summary>
  /// Setting this also resets the unclamped position, so a programmatic jump does not spring back
  /// toward the old spot.
  /// </summary>
  public Vector3 scrollPosition
  {
    get { return m_scrollPosition; }
    set
    {
      m_scrollPosition = value;
      unclampedScrollPosition = value;
    }
  } 
  
  // For filtering the velocity over several frames.
  Vector3[] movingAverageDeltaPositions = new Vector3[movingAverageCount];
  float[] movingAverageDeltaTimes = new float[movingAverageCount];
  int movingAverageIndex = 0;

  /// <summary>
  /// Additional multiplier for the bounding size if elastic clamping is used.
  /// </summary>
  public float elasticity = 1.0f;

  private bool elasticOutsideBounds = false;

  /// <summary>
  /// Friction to slow down after dragging.
  /// </summary>
  public float friction = 2.0f;

  /// <summary>
  /// Scroll speed distance per second.
  /// </summary>
  private Vector3 _velocity;
  public Vector3 velocity
  {
    get { return _velocity; }
  }

  /// <summary>
  /// Speed (per second) that allows this object to stop scrolling.
  /// Increase if scrolling stops too abruptly. Decrease if it goes too far.
  /// </summary>
  public float restingSpeed = 0.002f;

  public float throwThreshold = 0.005f;

  /// <summary>
  /// Maximum scroll speed after a throw.
  /// </summary>
  public float maxSpeed = 1f;

  /// <summary>
  /// All ScrollViews use the same world coordinate plane (origin at 0,0,0 with no rotation).
  /// Reset this variable in Start();
  /// </summary>
  Plane plane;

  /// <summary>
  /// When set, scrolling happens in the local XY plane; otherwise in the local XZ plane.
  /// </summary>
  public bool zIsNormal = true;

  /// <summary>
  /// Filter throw velocity by this amount.
  /// </summary>
  public float movingAverageWeight = 0.5f;
  /// <summary>
  /// Values above movingAverageCount are capped to the buffer size when averaging.
  /// </summary>
  public int movingAverageIterations = movingAverageCount;

  // When user manually scrolls the ScrollView it becomes true
  private bool isDragging = false;
  public bool dragging
  {
    get { return isDragging; }
  }

  Vector3 touchDownPosition;  // Where was touch or mouse when it went down?  Stored for restoration if drag causes a swipe.
  Vector3 prevPosition;       // Previous position of latest finger or click.
  Vector3 startPosition;      // When drag starts we record the position

  Vector3 unclampedDelta;     // Movement not affected by clamping.

  // When scrolling stops naturally resting will become true
  private bool isResting = true;
  public bool resting
  {
    get { return isResting; }
  }

  /// <summary>
  /// Allow horizontal and vertical scrolling independently by setting these variables.
  /// </summary>
  public bool horizontal = true;

  /// <summary>
  /// Each ScrollView can only recognize one touch at a time. If you need to handle more than one touch, use more than one ScrollView.
  /// </summary>
  int touchId = -1;
  #endregion

  /// <summary>
  /// The plane is built in local space and matched against rays that LocalPointFromRay has already
  /// moved into this transform's space.
  /// </summary>
  private void Start()
  {
    if (zIsNormal)
      plane = new Plane(Vector3.back, Vector3.zero);
    else
      plane = new Plane(Vector3.up, Vector3.zero);
  }

  private void Update()
  {
    if (Input.GetMouseButtonDown(0))
    {
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      InputDown(ray);
    }

    if (Input.GetMouseButton(0))
    {
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      InputDrag(ray);
    }

    if (Input.GetMouseButtonUp(0))
    {
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      InputUp(ray);
    }

    // Keep coasting while not dragging and not yet resting
    if (!isDragging && !isResting)
    {
      // allow unclampedScrollPosition deviate from clamped value when clampType is Elastic
      // shorten amount of time it takes return to scrollable region
      if (clampType == ClampType.Elastic)
      {
        // Pulls the overshoot a little toward bounding each frame, so a throw past the edge
        // settles back instead of staying stretched.
        unclampedScrollPosition = ClampElasticPosition(unclampedScrollPosition);
      }
      else
      {
        // Without elastic clamping, coasting restarts from the clamped position and cannot drift
        // beyond the limits.
        unclampedScrollPosition = m_scrollPosition;
      }

      unclampedScrollPosition = unclampedScrollPosition + _velocity * Time.deltaTime;

      // Limit
      m_scrollPosition = ClampPosition(unclampedScrollPosition, true);

      // Damping
      _velocity = Vector3.Lerp(_velocity, Vector3.zero, Time.deltaTime * friction);
      // Resting needs both no overshoot and a speed below restingSpeed; otherwise an elastic
      // overshoot could freeze out of bounds.
      if (unclampedScrollPosition == m_scrollPosition && _velocity.sqrMagnitude < restingSpeed * restingSpeed)
        isResting = true;
    }

    // Take scrollPosition to update content
    if (isDragging || !isResting)
    {
      // Content is moved only while dragging or coasting, so other code may position it freely
      // while at rest.
      if (content != null)
      {
        content.localPosition = m_scrollPosition;
      }
    }
  }

  public void InputCancel()
  {
    touchId = -1;
    isDragging = false;
    isResting = true;
  }

  public Vector3 LocalPointFromRay(Ray ray)
  {
    ray = new Ray(transform.InverseTransformPoint(ray.origin),
      transform.InverseTransformDirection(ray.direction));
    float distance = 0;
    // A ray parallel to the plane misses, and the method then returns the local origin.
    if (plane.Raycast(ray, out distance))
      return ray.GetPoint(distance);
    return Vector3.zero;
  }

  public bool WorldPointWithinViewport(Vector3 point)
  {
    return PointWithinViewport(transform.InverseTransformPoint(point));
  }

  public bool PointWithinViewport(Vector3 localPoint)
  {
    if (zIsNormal)
      return viewport.Contains(new Vector3(localPoint.x, localPoint.y));
    else
      return viewport.Contains(new Vector3(localPoint.x, localPoint.z));
  }

  public void Stop()
  {
    if (isDragging)
    {
      InputCancel();
    }
    else
    {
      isResting = true;
      isDragging = false;
    }
  }

  /// <summary>
  /// Call this function anytime in response to a touch or mouse down.
  /// This function sets touchId when the ray hits inside the viewport,
  /// and sets isDragging to false, and isResting to true.
  /// </summary>
  public void InputDown(Ray ray)
  {
    Vector3 localPoint = LocalPointFromRay(ray);

    if (!PointWithinViewport(localPoint))
      return;

    // Only one touch is tracked; mouse input always uses id 0, and -1 means no active touch.
    touchId = 0;

    touchDownPosition = localPoint;
    prevPosition = localPoint;
    // Samples of an earlier drag must not enter this drag's throw velocity.
    System.Array.Clear(movingAverageDeltaTimes, 0, movingAverageCount);

    // A new press halts any coasting at once; dragging starts only once the threshold is crossed.
    isDragging = false;
    isResting = true;

  }

  /// <summary>
  /// Call this function anytime in response to a touch or mouse drag.
  /// This function sets isDragging to true once the drag threshold is passed,
  /// and then moves the scroll position with the touch.
  /// </summary>
  public void InputDrag(Ray ray)
  {
    if (touchId < 0)
      return;

    Vector3 localPoint = LocalPointFromRay(ray);

    // Offsets the raw point by unclampedDelta before it is compared with the down position and
    // previous position.
    localPoint = localPoint + unclampedDelta;

    if (isDragging)
    {
      Vector3 delta = localPoint - touchDownPosition;
      unclampedScrollPosition = startPosition + delta;
      // While dragging, clamping is applied to the raw offset, so the rubber effect tracks finger
      // distance instead of building up over time.
      m_scrollPosition = ClampPosition(startPosition + delta, false);

      // Records this frame's finger movement and time for the throw average; the index wraps, for
      // example 7 → 0 with 8 slots.
      movingAverageDeltaPositions[movingAverageIndex] = localPoint - prevPosition;
      movingAverageDeltaTimes[movingAverageIndex] = Time.deltaTime;
      movingAverageIndex = (movingAverageIndex + 1) % movingAverageCount;
    }
    else
    {
      // Compares squared lengths to avoid a square root; for example, a threshold of 0.02 becomes
      // 0.0004.
      if (Vector3.SqrMagnitude(localPoint - touchDownPosition) > dragThreshold * dragThreshold)
      {
        // Rebases the down point at the threshold crossing so the content does not jump by the
        // threshold distance.
        touchDownPosition = localPoint;
        startPosition = unclampedScrollPosition;
        isDragging = true;
      }
    }

    prevPosition = localPoint;
  }

  /// <summary>
  /// Call this function anytime in response to a touch or mouse up.
  /// This function sets isDragging to false and isResting to false,
  /// and sets _velocity when touch ends.
  /// </summary>
  public void InputUp(Ray ray)
  {
    if (touchId < 0)
      return;

    this.touchId = -1;

    Vector3 localPoint = LocalPointFromRay(ray);

    if (isDragging)
    {
      isDragging = false;
      isResting = false;
      // A zero deltaTime, such as on a paused frame, would divide by zero, so velocity becomes
      // zero.
      if (Time.deltaTime > 0)
      {
        _velocity = (localPoint - prevPosition) / Time.deltaTime;
      }
      else
      {
        _velocity = Vector2.zero;
      }

      if (movingAverageIterations > 0 && movingAverageWeight > 0)
      {
        float weight = Mathf.Clamp01(movingAverageWeight);
        // Blends the last-frame velocity with the averaged one; for example, weight 0.5 mixes them
        // half and half. Weights above 1 are treated as 1.
        _velocity = _velocity * (1f - weight) + GetMovingAverageVelocity() * weight;
      }
      // Caps the throw speed, so a quick flick at 10 units per second with maxSpeed 1 coasts at 1.
      _velocity = Vector3.ClampMagnitude(_velocity, maxSpeed);
    }
  }

  /// <summary>
  /// When clampType is Elastic
  /// </summary>
  private Vector3 ClampElasticPosition(Vector3 input)
  {
    float verticalOffset;
    if (zIsNormal) verticalOffset = input.y;
    else verticalOffset = input.z;
    float horizontalOffset = input.x;

    // Locked axes are zeroed before pulling back, so they never carry an offset.
    if (!vertical) verticalOffset = 0;
    if (!horizontal) horizontalOffset = 0;

    float horizontalOffsetClamped = Mathf.Clamp(horizontalOffset, bounding.xMin, bounding.xMax);
    float verticalOffsetClamped = Mathf.Clamp(verticalOffset, bounding.yMin, bounding.yMax);

    // Lerp amount is deltaTime × elasticity × 2; at 60 fps with elasticity 1, about 3% of the
    // overshoot is removed each frame.
    horizontalOffset = Mathf.Lerp(horizontalOffset, horizontalOffsetClamped, Time.deltaTime * elasticity * 2);
    verticalOffset = Mathf.Lerp(verticalOffset, verticalOffsetClamped, Time.deltaTime * elasticity * 2);

    if (zIsNormal) return new Vector3(horizontalOffset, verticalOffset, 0);
    else return new Vector3(horizontalOffset, 0, verticalOffset);
  }

  private Vector3 ClampPosition(Vector3 input, bool withTime)
  {
    float verticalOffset;
    if (zIsNormal) verticalOffset = input.y;
    else verticalOffset = input.z;
    float horizontalOffset = input.x;

    if (clampType == ClampType.Hard)
    {
      horizontalOffset = Mathf.Clamp(horizontalOffset, bounding.xMin, bounding.xMax);
      verticalOffset = Mathf.Clamp(verticalOffset, bounding.yMin, bounding.yMax);
    }
    else if (clampType == ClampType.Elastic)
    {
      float horizontalOffsetClamped = Mathf.Clamp(horizontalOffset, bounding.xMin, bounding.xMax);
      float verticalOffsetClamped = Mathf.Clamp(verticalOffset, bounding.yMin, bounding.yMax);
      if (withTime)
      {
        // Use unclampedScrollPosition to calculate when clampType is Elastic
        if ((horizontalOffset - horizontalOffsetClamped) != 0)
        {
          horizontalOffset = horizontalOffsetClamped +
            RubberDelta(horizontalOffset - horizontalOffsetClamped, viewport.width / elasticity);
        }

        if ((verticalOffset - verticalOffsetClamped) != 0)
        {
          verticalOffset = verticalOffsetClamped +
            RubberDelta(verticalOffset - verticalOffsetClamped, viewport.height / elasticity);
        }
      }
      else
      {
        if ((horizontalOffset - horizontalOffsetClamped) != 0)
        {
          horizontalOffset = horizontalOffsetClamped +
              RubberDelta(horizontalOffset - horizontalOffsetClamped, viewport.width / elasticity);
        }

        if ((verticalOffset - verticalOffsetClamped) != 0)
        {
          verticalOffset = verticalOffsetClamped +
              RubberDelta(verticalOffset - verticalOffsetClamped, viewport.height / elasticity);
        }
      }
    }

    if (!vertical) verticalOffset = 0;
    if (!horizontal) horizontalOffset = 0;
    if (zIsNormal) return new Vector3(horizontalOffset, verticalOffset, 0);
    else return new Vector3(horizontalOffset, 0, verticalOffset);
  }

  private static float RubberDelta(float overStretching, float viewSize)
  {
    // Overshoot grows sub-linearly and never exceeds viewSize; an overshoot equal to viewSize
    // gives about 0.35 × viewSize.
    return (1f - (1f / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1f))) * viewSize * Mathf.Sign(overStretching);
  }

  private Vector3 GetMovingAverageVelocity()
  {
    // Averages backward from the newest sample over at most movingAverageCount samples; entries
    // with zero time still count toward avgWeight, which lowers the result.
    int avgCount = Mathf.Min(movingAverageIterations, movingAverageCount);
    float avgWeight = 1f / avgCount;
    Vector3 velocity = new Vector3(0, 0, 0);
    for (int i = 0; i < avgCount; i++)
    {
      int idx = movingAverageIndex - 1 - i;
      idx = (idx + movingAverageCount) % movingAverageCount; // positive modulo
      if (movingAverageDeltaTimes[idx] > 0)
      {
        velocity += movingAverageDeltaPositions[idx] / movingAverageDeltaTimes[idx] * avgWeight;
      }
    }
    return velocity;
  }
}
