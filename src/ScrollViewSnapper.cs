/*
 * Snaps a ScrollRect's content so that one child lines up with this object's position after the
 * user lets go. Each frame, while not dragging and not resting, UpdateClosestSnap picks a target
 * child, shifted by the current scroll velocity and capped by maxSnapAhead relative to the last
 * settled index, and MoveTowardsSnap eases the content toward it while damping the velocity. Once
 * the content is close and slow enough, the snap sets resting, raises onMoveToSnapFinished with
 * the page index and records that index; a new drag or Unrest clears resting.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewSnapper : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// Scales the scroll velocity added to each child's position when choosing the closest child,
    /// so a fling can pick a child that has not yet reached the anchor.
    /// </summary>
    public float velocitySnapMultiplier;
    /// <summary>
    /// Largest number of children a snap may move from the last settled index; zero or less means
    /// no limit.
    /// </summary>
    public int maxSnapAhead;

    public delegate void OnMoveToSnapFinished(int activePage);
    public event OnMoveToSnapFinished onMoveToSnapFinished;

    public float snappingForce = 1;

    /// <summary>
    /// Children farther than this from the anchor on the scroll axis are never chosen; if none is
    /// closer, there is no target and the content is left alone.
    /// </summary>
    public float maxDistance = 50;
    /// <summary>
    /// The content must be within restingDistance of its target, and the summed scroll speed below
    /// restingVelocity, for the snap to finish.
    /// </summary>
    public float restingDistance = 1;
    public float restingVelocity = 1;

    /// <summary>
    /// Speed below which easing starts; at or above it the content scrolls freely. A value of 0 is
    /// replaced with 0.1 in UpdateClosestSnap because it is used as a divisor.
    /// </summary>
    public float breakVelocity = 10;

    public bool isVertical = true;

    public float snapAnchor = 0.5f;

    private bool dragging = false;

    private bool resting = false;

    private bool firstUpdate = false;

    private RectTransform currentSnap;
    private RectTransform rectTransform;
    private RectTransform content;

    private ScrollRect[] scrollRects;

    private int currentSnapIndex;
    /// <summary>
    /// Stays -1 until a first target is chosen; after that it is the index that maxSnapAhead is
    /// measured from, set when a snap finishes or a drag begins.
    /// </summary>
    private int previousSnapIndex = -1;

	/// <summary>
	/// Normalized position of the first ScrollRect at Start, which ResetScroll restores to every
	/// ScrollRect.
	/// </summary>
	private Vector2 resetPositon = Vector2.zero;

	// Use this for initialization
	void Start()
	{
		rectTransform = transform as RectTransform;
		scrollRects = GetComponents<ScrollRect>();

		// This object needs a child: the first one is used as the content whose children are the
		// snap targets, and the snap logic reads it every frame.
		if (transform.childCount > 0)
		{
			Transform child = transform.GetChild(0);
			content = child.GetComponent<RectTransform>();
		}

		if (scrollRects.Length > 0)
		{
			resetPositon = scrollRects[0].normalizedPosition;
		}
	}

	// Update is called once per frame
	void Update()
	{
		//This needs to be done so the positioning is correct
		if (!firstUpdate)
		{
			UpdateClosestSnap();
			firstUpdate = true;
		}

		// Nothing moves while dragging or resting; the target is recomputed every frame so the
		// velocity can shift it until the content settles.
		if (!resting && !dragging)
		{
			UpdateClosestSnap();

			if (!dragging && currentSnap != null)
			{
				MoveTowardsSnap();
			}
		}
	}

	/// <summary>
	/// Returns every ScrollRect to its start position and does nothing before Start has run. It
	/// does not clear resting, so call Unrest if the content should snap afterwards.
	/// </summary>
	public void ResetScroll()
	{
		if (scrollRects == null)
		{
			return;
		}

		foreach (ScrollRect scrollRect in scrollRects)
		{
			scrollRect.normalizedPosition = resetPositon;
		}

		UpdateClosestSnap();
	}

	public void Unrest()
	{
		resting = false;
	}

	/// <summary>
	/// Finds the child nearest this object's position on the scroll axis, with each child shifted
	/// by velocity times velocitySnapMultiplier, then limits the jump from previousSnapIndex. For
	/// example, previous 2, closest 6 and maxSnapAhead 1 give a target of 3.
	/// </summary>
	void UpdateClosestSnap()
	{
		float distance = maxDistance;
		int closestIndex = -1;
		// Cleared first so that, if no child is within maxDistance, no target remains and Update
		// skips the move.
		currentSnap = null;

		Vector3 targetPosition = transform.position;

		if (breakVelocity == 0)
		{
			breakVelocity = 0.1f;
		}

		for (int i = 0; i < content.childCount; i++)
		{
			RectTransform child = content.GetChild(i) as RectTransform;

			if (child != null)
			{
				if (isVertical)
				{
					float distanceY = Mathf.Abs(targetPosition.y - (child.position.y + ScrollRectVelocityVector().y * velocitySnapMultiplier));

					if (distanceY < distance)
					{
						distance = distanceY;
						closestIndex = i;
					}
				}
				else
				{

					float distanceX = Mathf.Abs(targetPosition.x - (child.position.x + ScrollRectVelocityVector().x * velocitySnapMultiplier));

					if (distanceX < distance)
					{
						distance = distanceX;
						closestIndex = i;
					}
				}
			}
		}

		if (closestIndex > -1)
		{
			if (previousSnapIndex > -1)
			{
				int snapDiff = closestIndex - previousSnapIndex;
				if (maxSnapAhead > 0)
				{
					snapDiff = Mathf.Clamp(snapDiff, -maxSnapAhead, maxSnapAhead);
				}

				// A limited index outside the child range leaves currentSnap null for this frame,
				// so no movement happens.
				if (previousSnapIndex + snapDiff < content.childCount && previousSnapIndex + snapDiff >= 0)
				{
					currentSnapIndex = previousSnapIndex + snapDiff;
					currentSnap = content.GetChild(previousSnapIndex + snapDiff) as RectTransform;
				}
			}
			else
			{
				// On the first pick there is no base yet, so the closest child becomes both the
				// base and the target.
				previousSnapIndex = closestIndex;
				currentSnapIndex = previousSnapIndex;
				currentSnap = content.GetChild(previousSnapIndex) as RectTransform;
			}
		}
	}

	void MoveTowardsSnap()
	{
		float velocity = 0f;

		foreach (ScrollRect scrollRect in scrollRects)
		{
			velocity += scrollRect.velocity.magnitude;
		}

		// Stays 0 while the total speed is at or above breakVelocity, so easing only starts once
		// the scroll has slowed; breakVelocity 10 with speed 4 gives 0.6, and speed 0 gives full
		// strength.
		float lerpMultiplier = 0;

		if (velocity < breakVelocity)
		{
			foreach (ScrollRect scrollRect in scrollRects)
			{
				scrollRect.velocity = Vector2.Lerp(scrollRect.velocity, Vector2.zero, Time.deltaTime * snappingForce);
			}

			lerpMultiplier = (breakVelocity - velocity) / breakVelocity;
		}

		if (isVertical)
		{
			// The target puts the content where currentSnap sits at this object's position, that
			// is, this position minus the child's offset from the content.
			float y = Mathf.Lerp(content.position.y, (transform.position - (currentSnap.position - content.position)).y, Time.deltaTime * snappingForce * lerpMultiplier);
			Vector3 newPosition = new Vector2(content.position.x, y);

			content.position = newPosition;

			// Resting needs both closeness and low summed speed; the event fires once, because
			// resting stops further moves until a drag or Unrest.
			if (Mathf.Abs(content.position.y - (transform.position - (currentSnap.position - content.position)).y) < restingDistance && ScrollRectVelocity() < restingVelocity)
			{
				resting = true;
				if (onMoveToSnapFinished != null)
				{
					onMoveToSnapFinished(currentSnapIndex);
				}
				// The settled index becomes the base for maxSnapAhead on the next fling.
				previousSnapIndex = currentSnapIndex;
			}
		}
		else
		{
			float x = Mathf.Lerp(content.position.x, (transform.position - (currentSnap.position - content.position)).x, Time.deltaTime * snappingForce * lerpMultiplier);
			Vector3 newPosition = new Vector2(x, content.position.y);

			content.position = newPosition;

			if (Mathf.Abs(content.position.x - (transform.position - (currentSnap.position - content.position)).x) < restingDistance && ScrollRectVelocity() < restingVelocity)
			{
				resting = true;
				if (onMoveToSnapFinished != null)
				{
					onMoveToSnapFinished(currentSnapIndex);
				}
				previousSnapIndex = currentSnapIndex;
			}
		}
	}

	private float ScrollRectVelocity()
	{
		float velocity = 0f;
		foreach (ScrollRect scrollRect in scrollRects)
		{
			velocity += scrollRect.velocity.magnitude;
		}
		return velocity;
	}

	/// <summary>
	/// Sums the ScrollRect velocities, but where the content's anchors extend past this object's
	/// anchors on a side, that component keeps only one sign; for example, if the content
	/// anchorMax.x is larger, a negative x velocity counts as 0.
	/// </summary>
	private Vector2 ScrollRectVelocityVector()
	{
		Vector2 velocityVec = Vector2.zero;
		foreach (var scrollRect in scrollRects)
		{
			Vector2 tVelocity = scrollRect.velocity;
			if (scrollRect.content.anchorMax.x > rectTransform.anchorMax.x)
			{
				tVelocity = new Vector2(Mathf.Max(tVelocity.x, 0), tVelocity.y);
			}
			if (scrollRect.content.anchorMin.x < rectTransform.anchorMin.x)
			{
				tVelocity = new Vector2(Mathf.Min(tVelocity.x, 0), tVelocity.y);
			}
			if (scrollRect.content.anchorMax.y > rectTransform.anchorMax.y)
			{
				tVelocity = new Vector2(tVelocity.x, Mathf.Max(tVelocity.y, 0));
			}
			if (scrollRect.content.anchorMin.y < rectTransform.anchorMin.y)
			{
				tVelocity = new Vector2(tVelocity.x, Mathf.Min(tVelocity.y, 0));
			}
			velocityVec += tVelocity;
		}
		return velocityVec;
	}

	Vector3 GetSnapPosition()
	{
		if (isVertical)
		{
			return new Vector3(transform.position.x, Mathf.Lerp(rectTransform.anchorMin.y, rectTransform.anchorMax.y, snapAnchor), transform.position.z);
		}
		else
		{
			return new Vector3(Mathf.Lerp(rectTransform.anchorMin.x, rectTransform.anchorMax.x, snapAnchor), transform.position.y, transform.position.z);
		}
	}

	public int CurrentSnapIndex()
	{
		return currentSnapIndex;
	}

	/// <summary>
	/// Starting a drag clears resting and takes the current target as the base, so one fling moves
	/// at most maxSnapAhead children from where the last target was.
	/// </summary>
	public void OnBeginDrag(PointerEventData data)
	{
		dragging = true;
		resting = false;
		previousSnapIndex = currentSnapIndex;
	}

	public void OnEndDrag(PointerEventData data)
	{
		dragging = false;
	}

	/// <summary>
	/// Editor markers: red at this object, green at the current target, blue at the content, and
	/// another at this position minus the content's position.
	/// </summary>
	public void OnDrawGizmos()
	{
		if (currentSnap)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawCube(transform.position, new Vector3(10, 10, 10));

			Gizmos.color = Color.green;
			Gizmos.DrawCube(currentSnap.position, new Vector3(10, 10, 10));

			Gizmos.color = Color.blue;
			Gizmos.DrawCube(content.position, new Vector3(10, 10, 10));

			Gizmos.DrawCube(transform.position - content.position, new Vector3(10, 10, 10));
		}
	}
}
