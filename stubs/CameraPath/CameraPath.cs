// Stand-in for the Camera Path Animator asset: a path of points and orientations, and the animator moving an object along it.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CameraPathControlPoint
{
	public Vector3 worldPosition;
}

[Serializable]
public class CameraPathOrientation
{
	public Quaternion rotation = Quaternion.identity;
}

// Orientations are spread evenly along the path; as many as there are points puts one on each point.
[Serializable]
public class CameraPathOrientationList
{
	[SerializeField] List<CameraPathOrientation> m_orientations = new List<CameraPathOrientation>();

	public CameraPathOrientation this[int index] { get { return m_orientations[index]; } }
	public int numberOfPoints { get { return m_orientations.Count; } }

	public CameraPathOrientation AddOrientation(Quaternion rotation)
	{
		CameraPathOrientation o = new CameraPathOrientation { rotation = rotation };
		m_orientations.Add(o);
		return o;
	}
}

public class CameraPath : MonoBehaviour
{
	[SerializeField] List<CameraPathControlPoint> m_points = new List<CameraPathControlPoint>();
	public CameraPathOrientationList orientationList = new CameraPathOrientationList();

	public int numberOfPoints { get { return m_points.Count; } }

	public CameraPathControlPoint GetPoint(int index) { return m_points[index]; }

	public CameraPathControlPoint AddPoint(Vector3 worldPosition)
	{
		CameraPathControlPoint p = new CameraPathControlPoint { worldPosition = worldPosition };
		m_points.Add(p);
		return p;
	}

	// Percentage of the path -> position in points (0 .. n-1); normalised paths go by distance, not by segment.
	float PointIndex(float percentage, bool ignoreNormalisation)
	{
		int n = m_points.Count;
		percentage = Mathf.Clamp01(percentage);
		float total = 0;
		for (int i = 1; i < n; i++) total += Vector3.Distance(m_points[i - 1].worldPosition, m_points[i].worldPosition);
		if (ignoreNormalisation || total <= 0) return percentage * Mathf.Max(0, n - 1);
		float d = percentage * total;
		for (int i = 1; i < n; i++)
		{
			float seg = Vector3.Distance(m_points[i - 1].worldPosition, m_points[i].worldPosition);
			if (d <= seg || i == n - 1) return i - 1 + (seg > 0 ? Mathf.Min(1, d / seg) : 0);
			d -= seg;
		}
		return 0;
	}

	public Vector3 GetPathPosition(float percentage, bool ignoreNormalisation = false)
	{
		if (m_points.Count < 2) return m_points.Count == 1 ? m_points[0].worldPosition : transform.position;
		float s = PointIndex(percentage, ignoreNormalisation);
		int i = Math.Min((int)s, m_points.Count - 2);
		// This stub joins the points with straight lines, whereas Camera Path Animator by default
		// follows a smooth curve through them.
		return Vector3.Lerp(m_points[i].worldPosition, m_points[i + 1].worldPosition, s - i);
	}

	public Quaternion GetPathRotation(float percentage, bool ignoreNormalisation)
	{
		int m = orientationList.numberOfPoints;
		if (m < 2) return m == 1 ? orientationList[0].rotation : Quaternion.identity;
		float s = m == m_points.Count ? PointIndex(percentage, ignoreNormalisation) : Mathf.Clamp01(percentage) * (m - 1);
		int i = Math.Min((int)s, m - 2);
		return Quaternion.Slerp(orientationList[i].rotation, orientationList[i + 1].rotation, s - i);
	}
}

[RequireComponent(typeof(CameraPath))]
public class CameraPathAnimator : MonoBehaviour
{
	public Transform animationObject;
	public float pathTime = 10;

	float m_percentage;
	bool m_playing;

	public CameraPath cameraPath { get { return GetComponent<CameraPath>(); } }
	public bool isPlaying { get { return m_playing; } }

	public void Play()
	{
		if (m_percentage >= 1) m_percentage = 0;
		m_playing = true;
		UpdateAnimationObject();
	}

	void Update()
	{
		if (!m_playing) return;
		m_percentage = pathTime > 0 ? Mathf.Min(1, m_percentage + Time.deltaTime / pathTime) : 1;
		UpdateAnimationObject();
		// Plays once forward and stops, while the asset's animator also offers looping, ping-pong
		// and reverse modes.
		if (m_percentage >= 1) m_playing = false;
	}

	void UpdateAnimationObject()
	{
		if (animationObject == null) return;
		animationObject.position = cameraPath.GetPathPosition(m_percentage);
		animationObject.rotation = cameraPath.GetPathRotation(m_percentage, false);
	}
}
