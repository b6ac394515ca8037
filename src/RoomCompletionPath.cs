/*
 * Moves the main camera along a camera path after a door opens. Awake binds the path's animated
 * object and pins the first point and orientation to the door's unlock focus, so the path starts
 * where the door camera stops. If an end transform is set, the last point is pinned to it.
 * PlayPathSequenceCoroutine then copies the animated object's pose onto the camera each frame
 * until the path stops.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Fenlera;

public class RoomCompletionPath : MonoBehaviour {
	[SerializeField]
	private CameraPathAnimator m_cameraPath;
	[SerializeField]
	private Transform m_targetTransform;
	[SerializeField]
	private Transform m_endTransform;

	[SerializeField]
	private float m_fadeInOutDuration = 1.0f;
	
	void Awake(){
		// Must be set before FixCompletionPath, which moves this object.
		m_cameraPath.animationObject = m_targetTransform;
		FixCompletionPath();	
	}

	public IEnumerator PlayPathSequenceCoroutine(){
		Transform cameraTransform = Singleton<CameraTranslationController>.Instance.GetCameraTransform();
		Vector3 fromPosition = cameraTransform.position;
		Quaternion fromRoation = cameraTransform.rotation;

		m_cameraPath.Play();
		while(m_cameraPath.isPlaying){
			cameraTransform.position = m_cameraPath.animationObject.position;
			cameraTransform.rotation = m_cameraPath.animationObject.rotation;
			yield return null;
		}
	}

	public void FixCompletionPath(){
		DoorController door = GetComponentInChildren<DoorController>();

		m_cameraPath.cameraPath.GetPoint(0).worldPosition = door.GetDoorUnlockFocusTransform().position;
		m_cameraPath.cameraPath.orientationList[0].rotation = door.GetDoorUnlockFocusTransform().rotation;
		if(m_endTransform != null){
			m_cameraPath.cameraPath.GetPoint(m_cameraPath.cameraPath.numberOfPoints - 1).worldPosition = m_endTransform.position;
			m_cameraPath.cameraPath.orientationList[m_cameraPath.cameraPath.orientationList.numberOfPoints - 1].rotation = m_endTransform.rotation;
		}

		// Snaps the animated object to the start of the path, so the first copied pose matches the
		// door focus.
		m_cameraPath.animationObject.position = m_cameraPath.cameraPath.GetPathPosition(0);
		m_cameraPath.animationObject.rotation = m_cameraPath.cameraPath.GetPathRotation(0, false);
	}
}
