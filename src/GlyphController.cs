/*
 * Runs one glyph's unlock animation as a coroutine. It fades the glyph's text, flies the glyph to
 * a GlyphSocketController's position along three per-axis curves while shrinking it, activates the
 * socket, posts an audio event and then shrinks the glyph away. Setup must be given the glyph's
 * data first, since the position properties, MatchesPosition and IsUnlocked all read it.
 */
using System.Collections;
using UnityEngine;

public class GlyphController : MonoBehaviour
{

    [SerializeField]
    private Transform m_transform;

    [SerializeField]
    private AnimationCurve m_animationCurveX;

    [SerializeField]
    private AnimationCurve m_animationCurveY;

    [SerializeField]
    private AnimationCurve m_animationCurveZ;

    [SerializeField]
    private float m_moveTime;

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private TextMeshAnimatableAlpha textAlpha;

    GlyphData m_glyph;
    /// <summary>
    /// Uniform scale the glyph reaches on arrival at the socket, before it shrinks to zero.
    /// </summary>
    float targetScale = 0.2f;

    public int PositionX
    {
        get
        {
            return m_glyph.x;
        }
    }

    public int PositionY
    {
        get
        {
            return m_glyph.y;
        }
    }

    public Transform GetGlyphTransform()
    {
        return m_transform;
    }

    public void Setup(GlyphData data)
    {
        m_glyph = data;

        // A glyph that is already unlocked starts with its text hidden, matching the end of the
        // fade in DoUnlock.
        if (m_glyph.Highlighted)        
            textAlpha.Alpha = 0f;
        
    }

    public bool MatchesPosition(int xBoardPosition, int yBoardPosition)
    {
        return m_glyph.x == xBoardPosition && m_glyph.y == yBoardPosition;
    }

    public bool IsUnlocked()
    {
        return m_glyph.Highlighted;
    }

    public IEnumerator DoUnlock(GlyphSocketController glyphSocket)
    {
        // Marked unlocked before any animation, so IsUnlocked already returns true while the
        // coroutine runs.
        m_glyph.Highlighted = true;

        // fade out reveal target letter

        float t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / 0.3f;

            textAlpha.Alpha = 1f - t;
            yield return null;
        }
        // t can overshoot 1 on the last frame, so alpha is set to exactly zero afterwards.
        textAlpha.Alpha = 0f;

        Vector3 initialPosition = m_transform.position;
        Vector3 targetPosition = glyphSocket.GetTransform().position;

        // slide and shrink into position in the glyph UI

        Vector3 fromScale = m_transform.localScale;

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / m_moveTime;
            // Each axis has its own curve, so the path need not be a straight line; the position
            // is snapped to the target after the loop.
            float xPos = Mathf.Lerp(initialPosition.x, targetPosition.x, m_animationCurveX.Evaluate(t));
            float yPos = Mathf.Lerp(initialPosition.y, targetPosition.y, m_animationCurveY.Evaluate(t));
            float zPos = Mathf.Lerp(initialPosition.z, targetPosition.z, m_animationCurveZ.Evaluate(t));
            m_transform.position = new Vector3(xPos, yPos, zPos);

            m_transform.localScale = Vector3.Lerp(fromScale, Vector3.one * targetScale, t);
            yield return null;
        }
        m_transform.position = targetPosition;

        // set active and hide this glyph

        glyphSocket.SetGlyphActive(true);

        WingroveAudio.WingroveRoot.Instance.PostEvent("BLINKER");

        fromScale = m_transform.localScale;

        t = 0f;
        while (t < 1f)
        {
            t += Time.deltaTime / 0.2f;

            m_transform.localScale = Vector3.Lerp(fromScale, Vector3.zero, t);

            yield return null;
        }
        yield return new WaitForSeconds(0.4f);
    }
}
