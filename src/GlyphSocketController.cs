using UnityEngine;

public class GlyphSocketController : MonoBehaviour
{

    [SerializeField]
    private Transform m_transform;

    [SerializeField]
    private GameObject m_activeHierarchy;

    // A glyph has been matched to this socket that has not yet fully animated into the socket and activated.
    bool m_reserved;

    public Transform GetTransform()
    {
        return m_transform;
    }

    public bool IsGlyphNotActiveAndNotReserved()
    {
        return !m_activeHierarchy.activeSelf && !m_reserved;
    }

    public void SetReserved()
    {
        m_reserved = true;
    }

    public void SetGlyphActive(bool glyphActive)
    {
        m_activeHierarchy.SetActive(glyphActive);
    }

    private void Awake()
    {
        // Every socket starts empty until a glyph activates it.
        m_activeHierarchy.SetActive(false);
    }
}
