/*
 * When distance or glowColor changes, converts distance and softness from asset pixels to screen
 * pixels and writes their squares, with the color, to the renderer's material.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
public class AnimatableScreenspaceGlow : MonoBehaviour {
	public float softness;
	public float distance;
	public Color glowColor;
	public float screenWidth = 640f;

	private float m_prevDistance;
	private Color m_prevGlowColor;

	private MeshRenderer m_meshRenderer;

	void Awake() {
		m_meshRenderer = GetComponent<MeshRenderer>();
	}
	
	void Update() {
		if(m_prevDistance != distance || glowColor != m_prevGlowColor) {
			// At a 1280-wide screen and screenWidth 640 the ratio is 2, so distance 5 gives
			// (5*2/1000)^2 = 0.0001.
			float assetPixelsToScreenPixelsMultiplier = Screen.width / screenWidth;
			Material material = m_meshRenderer.material;
			material.SetFloat("_EffectDistance",
				distance * assetPixelsToScreenPixelsMultiplier / 1000f * (distance * assetPixelsToScreenPixelsMultiplier / 1000f)
			);
			material.SetColor("_GlowColor", glowColor);

			//Apparently softness has to be squared.
			material.SetFloat("_Softness",
				softness / assetPixelsToScreenPixelsMultiplier * 1000f * (softness / assetPixelsToScreenPixelsMultiplier * 1000f)
			);

			m_prevDistance = distance;
			m_prevGlowColor = glowColor;
		}
	}
}
