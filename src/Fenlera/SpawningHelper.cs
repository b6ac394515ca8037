using System;
using UnityEngine;

namespace Fenlera
{
	public static class SpawningHelper
	{
		// Instantiates a prefab with the prefab's current rotation, position, and scale.
		public static GameObject InstantiateUnderWithPrefabTransforms(GameObject prefab, Transform transform)
		{
			GameObject instantiatedObject = UnityEngine.Object.Instantiate (prefab);
			// Parent first, then copy the local values. The parent setter keeps the world pose, so
			// local values copied before reparenting would be changed by it.
			instantiatedObject.transform.parent = transform;
			instantiatedObject.transform.localRotation = prefab.transform.localRotation;
			instantiatedObject.transform.localPosition = prefab.transform.localPosition;
			instantiatedObject.transform.localScale = prefab.transform.localScale;

			return instantiatedObject;
		}

		/// <summary>
		/// Instantiates a prefab with default rotation, position, and scale.
		/// </summary>
		/// <returns>The GameObject instantiated from the given prefab.</returns>
		/// <param name="prefab">Prefab.</param>
		/// <param name="transform">RectTransform of the parent.</param>
		public static GameObject InstantiateUnderWithIdentityTransforms(GameObject prefab, Transform transform)
		{
			GameObject instantiatedObject = null;

			// Starts at the parent's world pose. A null parent leaves the instance at the scene
			// root with an identity pose.
			if (transform != null)
			{
				instantiatedObject = UnityEngine.Object.Instantiate (prefab, transform.position, transform.rotation);
			}
			else
			{
				instantiatedObject = UnityEngine.Object.Instantiate (prefab, Vector3.zero, Quaternion.identity);
			}

			// With worldPositionStays false the local values are kept rather than recalculated.
			// They are then reset explicitly, so the result does not depend on the prefab's own
			// transform.
			instantiatedObject.transform.SetParent (transform, worldPositionStays: false);
			instantiatedObject.transform.localRotation = Quaternion.identity;
			instantiatedObject.transform.localPosition = Vector3.zero;
			instantiatedObject.transform.localScale = Vector3.one;

			return instantiatedObject;
		}

		/// <summary>
		/// Instantiates a prefab with default rotation, position, and scale.
		/// </summary>
		/// <returns>The GameObject instantiated from the given prefab.</returns>
		/// <param name="prefab">Prefab.</param>
		/// <param name="transform">RectTransform.</param>
		/// <param name="worldPosition">World position is set when it's parented to RectTransform.</param>
		/// <param name="worldRotation">World rotation.</param>
		public static GameObject InstantiatePrefab(GameObject prefab, Transform transform, Vector3 worldPosition, Quaternion worldRotation)
		{
			GameObject instantiatedObject = null;

			// The pose passed to Instantiate here is overwritten below, so only the given world
			// values matter.
			if (transform != null)
			{
				instantiatedObject = UnityEngine.Object.Instantiate (prefab, transform.position, transform.rotation);
			}
			else
			{ 
				instantiatedObject = UnityEngine.Object.Instantiate (prefab, worldPosition, worldRotation);
			}

			// Position and rotation are applied after parenting so that they stay in world space.
			// Only the scale is local and is reset to one.
			instantiatedObject.transform.parent = transform;

			instantiatedObject.transform.position = worldPosition;
			instantiatedObject.transform.localScale = Vector3.one;
			instantiatedObject.transform.rotation = worldRotation;

			return instantiatedObject;
		}
	}

}
