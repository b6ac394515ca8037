global using CameraController = CameraTranslationController;

using System.Collections;
using UnityEngine;
using Fenlera;

/// <summary>
/// Moves the camera it sits on to whatever is focused, and back to the current room's view when
/// focus is left. WorldLoader knows it as CameraController (Fenlera.CameraController is the
/// unrelated frame-rate limiter).
/// A plain Focusable is a view point: the camera takes its position and rotation. A board or door
/// faces the viewer along its forward axis: the camera stands m_viewDistance in front of it and
/// m_viewHeight above it, looking at it.
/// </summary>
public class CameraTranslationController : Singleton<CameraTranslationController>, IFocusListener {
	[SerializeField]
	private float m_viewDistance = 4f;
	[SerializeField]
	private float m_viewHeight = 8f;
	[SerializeField]
	private float m_duration = 1f;

	private Focusable m_currentRoom;

	private void Start() {
		Singleton<FocusableManager>.Instance.RegisterListener(this);
	}

	private void OnDestroy() {
		if(Singleton<FocusableManager>.Instance != null) {
			Singleton<FocusableManager>.Instance.UnregisterListener(this);
		}
	}

	/// <summary>
	/// The first room of a world is shown at once; later rooms are reached when focus is left.
	/// </summary>
	public void SetCurrentRoom(Focusable room) {
		if(m_currentRoom == null) {
			transform.position = GetViewPosition(room);
			transform.rotation = GetViewRotation(room);
		}
		m_currentRoom = room;
	}

	public Transform GetCameraTransform() {
		return transform;
	}

	public IEnumerator OnFocusableLeft() {
		yield return StartCoroutine(InterpolateToFocusableCoroutine(m_currentRoom));
	}

	public IEnumerator OnFocusableSelected(Focusable focusable) {
		yield return StartCoroutine(InterpolateToFocusableCoroutine(focusable));
	}

	public IEnumerator InterpolateToFocusableCoroutine(Focusable focusable) {
		Vector3 fromPosition = transform.position;
		Quaternion fromRotation = transform.rotation;
		Vector3 toPosition = GetViewPosition(focusable);
		Quaternion toRotation = GetViewRotation(focusable);

		float t = 0f;
		while(t < 1f) {
			t = Mathf.Min(1f, t + Time.deltaTime / m_duration);
			float eased = Mathf.SmoothStep(0f, 1f, t);
			transform.position = Vector3.Lerp(fromPosition, toPosition, eased);
			transform.rotation = Quaternion.Slerp(fromRotation, toRotation, eased);
			yield return null;
		}
	}

	private Vector3 GetViewPosition(Focusable focusable) {
		Transform target = focusable.transform;
		if(focusable.GetType() == typeof(Focusable)) {
			return target.position;
		}
		return target.position + target.forward * m_viewDistance + target.up * m_viewHeight;
	}

	private Quaternion GetViewRotation(Focusable focusable) {
		Transform target = focusable.transform;
		if(focusable.GetType() == typeof(Focusable)) {
			return target.rotation;
		}
		return Quaternion.LookRotation(target.position - GetViewPosition(focusable), target.up);
	}
}
