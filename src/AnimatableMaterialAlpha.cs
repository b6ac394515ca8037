/*
 * Whenever Alpha differs from the value last applied, writes it into the alpha of every material
 * on the MeshRenderer, keeping each material's red, green and blue.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class AnimatableMaterialAlpha : MonoBehaviour {
	public float Alpha;
	
	float m_prevAlpha;
	
	MeshRenderer m_meshRenderer;
	
	void Awake() {
		m_meshRenderer = GetComponent<MeshRenderer>();
	}
	
	void Update() {
		if(m_prevAlpha != Alpha) {
			foreach(Material currentMaterial in m_meshRenderer.materials) {
				Color tempColor = currentMaterial.color;
				currentMaterial.color = new Color(
					tempColor.r,
					tempColor.g,
					tempColor.b,
					Alpha
				);
			}
			m_prevAlpha = Alpha;
		}
	}
}
