// Stand-in for the Unity engine: Camera (perspective projection between screen and world; draws nothing).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		internal static readonly List<Camera> s_all = new List<Camera>();
		float? m_aspect;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		/// <summary>
		/// A target texture changes nothing here, since projection always uses the Screen size,
		/// unlike Unity, which then maps to the texture's pixel size.
		/// </summary>
		public RenderTexture targetTexture { get; set; }
		public float aspect { get { return m_aspect ?? (float)Screen.width / Screen.height; } set { m_aspect = value; } }
		public void Render() { }

		public static Camera main { get { return s_all.FirstOrDefault(c => !c.m_destroyed && c.enabled && c.m_go.activeInHierarchy && c.CompareTag("MainCamera")); } }

		// Camera space: x right, y up, z along forward; the view spans tan(fov/2) * z up and down from the axis.
		float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float h = HalfHeight * local.z;
			return new Vector3((local.x / (h * aspect) + 1f) * 0.5f * Screen.width, (local.y / h + 1f) * 0.5f * Screen.height, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float h = HalfHeight * p.z;
			var local = new Vector3((p.x / Screen.width * 2f - 1f) * h * aspect, (p.y / Screen.height * 2f - 1f) * h, p.z);
			return transform.position + transform.rotation * local;
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			var origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, (origin - transform.position).normalized);
		}
	}
}
