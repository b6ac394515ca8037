using UnityEngine;

/// <summary>
/// A layer in front of a camera, at its local z distance, scaled so one local unit covers
/// pixelsPerUnit screen pixels whichever camera it is on.
/// </summary>
public class CameraScaleLayer : MonoBehaviour {
	public float pixelsPerUnit = 100f;

	private void Start() {
		Camera camera = GetComponentInParent<Camera>();
		if(camera != null) {
			MoveToCamera(camera);
		}
	}

	public void MoveToCamera(Camera camera) {
		transform.SetParent(camera.transform, false);
		float visibleHeight = 2f * transform.localPosition.z * Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		transform.localScale = Vector3.one * (visibleHeight * pixelsPerUnit / Screen.height);
	}
}
