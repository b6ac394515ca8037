using UnityEngine;

/// <summary>
/// Allows the alpha of the colour to be encapsulated as an animatable float value
/// Place this script on the same gameObject as the textmesh object
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[ExecuteInEditMode]
public class TextMeshAnimatableAlpha : MonoBehaviour 
{
    public float Alpha;

    private TextMesh m_textMesh;

    private float m_prevAlpha;

	// Use this for initialization
	void Awake () 
    {
        // Comes from the same GameObject; RequireComponent here only guarantees a MeshRenderer.
        m_textMesh = GetComponent<TextMesh>();
        m_prevAlpha = m_textMesh.color.a;
	}

    // Update is called once per frame
    void Update()
    {
        // Writes the colour only when the animated value differs from the alpha last written;
        // m_prevAlpha starts at the text's own alpha.
        if (m_prevAlpha != Alpha)
        {
            var color = m_textMesh.color;
            m_textMesh.color = new Color(color.r, color.g, color.b, Alpha);
            m_prevAlpha = Alpha;
        }
    }
}
