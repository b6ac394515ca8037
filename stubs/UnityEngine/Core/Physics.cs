// Stand-in for the Unity engine: colliders with ray hit tests, Physics.Raycast, and rigid bodies and joints that only hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		/// <summary>
		/// This is always the collider's own transform here, while Unity gives the transform of the
		/// attached rigid body when the collider has one.
		/// </summary>
		public Transform transform { get { return collider?.transform; } }
	}

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }
	}

	public static class Physics
	{
		internal static readonly List<Collider> s_colliders = new List<Collider>();
		public const int DefaultRaycastLayers = -5;

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (var c in s_colliders.ToArray())
				if (!c.m_destroyed && c.enabled && c.m_go.activeInHierarchy && (layerMask & (1 << c.m_go.layer)) != 0 && c.Raycast(ray, out var hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			return found;
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Local-space box that the hit test and bounds use.
		internal abstract Bounds LocalBox { get; }

		public Bounds bounds
		{
			get
			{
				var b = LocalBox;
				var world = new Bounds(transform.TransformPoint(b.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
					world.Encapsulate(transform.TransformPoint(b.center + Vector3.Scale(b.extents, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
				return world;
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			var o = transform.InverseTransformPoint(ray.origin);
			var d = transform.InverseTransformVector(ray.direction);
			if (!LocalHit(o, d, out float t, out Vector3 normal)) return false;
			var point = transform.TransformPoint(o + d * t);
			float dist = Vector3.Distance(ray.origin, point);
			if (dist > maxDistance) return false;
			hitInfo = new RaycastHit { point = point, normal = transform.TransformDirection(normal).normalized, distance = dist, collider = this };
			return true;
		}

		// Ray (origin o, direction d, local space) against the local box; t is the ray parameter of the entry point.
		internal virtual bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			var b = LocalBox;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			normal = Vector3.zero;
			for (int a = 0; a < 3; a++)
			{
				float min = b.min[a], max = b.max[a];
				if (Mathf.Abs(d[a]) < 1e-9f)
				{
					if (o[a] < min || o[a] > max) { t = 0; return false; }
					continue;
				}
				float t1 = (min - o[a]) / d[a], t2 = (max - o[a]) / d[a];
				float sign = -1f;
				if (t1 > t2) { var s = t1; t1 = t2; t2 = s; sign = 1f; }
				if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[a] = sign; }
				tmax = Mathf.Min(tmax, t2);
			}
			t = tmin;
			return tmin >= 0 && tmax >= tmin;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	/// <summary>
	/// Rays are tested in local space, so a non-uniform scale makes this sphere an ellipsoid, and
	/// its bounds are the rotated local box; Unity keeps a sphere collider round, scaled by its
	/// largest scale axis.
	/// </summary>
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
		internal override bool LocalHit(Vector3 o, Vector3 d, out float t, out Vector3 normal)
		{
			var oc = o - center;
			float a = Vector3.Dot(d, d), b = Vector3.Dot(oc, d), c = Vector3.Dot(oc, oc) - radius * radius;
			float disc = b * b - a * c;
			t = 0;
			normal = Vector3.zero;
			if (disc < 0 || c < 0) return false;
			t = (-b - Mathf.Sqrt(disc)) / a;
			if (t < 0) return false;
			normal = (o + d * t - center).normalized;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public struct JointDrive
	{
		public float positionSpring { get; set; }
		public float positionDamper { get; set; }
		public float maximumForce { get; set; }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 connectedAnchor { get; set; }
	}
	public class FixedJoint : Joint { }
	public class ConfigurableJoint : Joint
	{
		public JointDrive angularXDrive { get; set; }
		public JointDrive angularYZDrive { get; set; }
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force { get; set; }
	}
}
