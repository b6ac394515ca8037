/*
 * Shows a blurred snapshot of the scene on a quad sized to the screen. Capture renders every
 * camera in camerasToRenderFrom into a quarter-resolution texture with a widened field of view and
 * puts it on the quad at alpha 0. BlurInstant or the AnimateBlur coroutine then passes the image
 * back and forth between the two render textures through horizontal and vertical blur materials
 * while the quad zooms in. AnimateOut reverses the zoom and fades the quad out. Start must run
 * first, because it creates the material copies, the render textures and the mesh.
 */
using System.Collections;
using UnityEngine;
using Fenlera;

public class FullScreenBlur : Singleton<FullScreenBlur> {
    #region Inspector Variables

    public Camera[] camerasToRenderFrom;

    /// <summary>
    /// Runtime copies of the assigned blur materials, made in Start, so the per-pass SetFloat calls
    /// change the copies and not the shared material assets.
    /// </summary>
    private Material blurMaterialHorizontalInstance;
    private Material blurMaterialVerticalInstance;

    public Material blurMaterialHorizontal;
    public Material blurMaterialVertical;

    /// <summary>
    /// Ping-pong targets: renderTexture1 receives the capture and each vertical pass, and
    /// renderTexture2 receives each horizontal pass. Start replaces whatever is assigned here.
    /// </summary>
    public RenderTexture renderTexture1;
    public RenderTexture renderTexture2;
    /// <summary>
    /// blurSteps counts single-direction passes, so 20 gives ten horizontal and ten vertical
    /// passes. duration is the total time of the animated blur in seconds.
    /// </summary>
    public float blurAmount = 0.01f;
    public float duration = 1.0f;
    public int blurSteps = 20;
    /// <summary>
    /// The quad starts at scale fovMultiplier and ends blurred at fovMultiplier / zoomMultiplier,
    /// so the defaults zoom it from 2 to 1.
    /// </summary>
    public float fovMultiplier = 2f;
    public float zoomMultiplier = 2f;

    private CanvasRenderer canvasMesh;

    private CanvasGroup canvasGroup;

    private MeshRenderer meshRenderer;

    private MeshFilter meshFilter;

    #endregion Inspector Variables

    /// <summary>
    /// Handles that let a new capture stop a running fade-out, and let AnimateOut stop a running
    /// blur.
    /// </summary>
    private Coroutine m_blurCoroutine;
    private Coroutine m_animateOutCoroutine;

    private void Start() {
        blurMaterialHorizontalInstance = new Material(blurMaterialHorizontal);
        blurMaterialVerticalInstance = new Material(blurMaterialVertical);

        // Quarter-resolution targets, e.g. 480x270 on a 1920x1080 screen. Clamp wrap keeps offset
        // samples near one edge from pulling in the opposite edge.
        renderTexture1 = new RenderTexture(Screen.width / 4, Screen.height / 4, 8, RenderTextureFormat.ARGB32);
        renderTexture1.generateMips = false;
        renderTexture1.filterMode = FilterMode.Bilinear;
        renderTexture1.wrapMode = TextureWrapMode.Clamp;
        renderTexture1.Create();

        renderTexture2 = new RenderTexture(Screen.width / 4, Screen.height / 4, 8, RenderTextureFormat.ARGB32);
        renderTexture2.generateMips = false;
        renderTexture2.filterMode = FilterMode.Bilinear;
        renderTexture2.wrapMode = TextureWrapMode.Clamp;
        renderTexture2.Create();
        meshRenderer = GetComponent<MeshRenderer>();
        meshFilter = GetComponent<MeshFilter>();

        GenerateMesh();
    }

    public void CaptureAndBlurInstant(bool disableRenderCameras = false) {
        // Stop any fade-out first, or it would keep shrinking and fading the freshly captured
        // image.
        if (m_animateOutCoroutine != null) {
            StopCoroutine(m_animateOutCoroutine);
            m_animateOutCoroutine = null;
        }
        Capture();

        if (disableRenderCameras) {
            foreach (Camera camera in camerasToRenderFrom) {
                camera.gameObject.SetActive(false);
            }
        }

        BlurInstant(blurSteps);
    }

    private void Capture() {

        // The quad is hidden so it cannot show up in the cameras' renders.
        meshRenderer.enabled = false;
        meshRenderer.material.color = new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, 0f);
        // capture
        renderTexture1.DiscardContents();

        // Each camera renders into renderTexture1 in array order, with the tangent of its
        // half-angle scaled by fovMultiplier: 60 degrees with multiplier 2 becomes 2·atan(2·tan
        // 30°), about 98 degrees. The original FOV and target are restored afterwards.
        foreach (Camera camera in camerasToRenderFrom) {
            float fov = camera.fieldOfView;
            float newFov = Mathf.Atan(Mathf.Tan(fov * Mathf.Deg2Rad * 0.5f) * fovMultiplier)
                           * 2f * Mathf.Rad2Deg;
            camera.fieldOfView = newFov;
            camera.targetTexture = renderTexture1;
            camera.Render();
            camera.targetTexture = null;
            camera.fieldOfView = fov;
        }
        transform.localScale = new Vector3(fovMultiplier, fovMultiplier, fovMultiplier);
        meshRenderer.material.color = new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, 0f);
        meshRenderer.material.mainTexture = renderTexture1;
        meshRenderer.enabled = true;
    }

    /// <summary>
    /// With blockWholeAnimation the caller resumes only when AnimateBlur finishes. Otherwise it
    /// resumes after one step's time, duration / blurSteps (0.05 s with the defaults), while the
    /// blur keeps running.
    /// </summary>
    public IEnumerator CaptureAndBlurBackground(bool blockWholeAnimation = true, bool disableRenderCameras = false) {
        if (m_animateOutCoroutine != null) {
            StopCoroutine(m_animateOutCoroutine);
            m_animateOutCoroutine = null;
        }
        Capture();

        if (blockWholeAnimation) {
            yield return m_blurCoroutine = StartCoroutine(AnimateBlur(blurSteps, duration));
        } else {

            m_blurCoroutine = StartCoroutine(AnimateBlur(blurSteps, duration));
            yield return new WaitForSeconds(duration / blurSteps);
        }

        // The cameras are disabled only after the wait, so when blockWholeAnimation is false they
        // stop while the blur is still animating.
        if (disableRenderCameras) {
            foreach (Camera camera in camerasToRenderFrom) {
                camera.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Blurs whatever is already in renderTexture1, without capturing again.
    /// </summary>
    public void BlurTexture() {
        m_blurCoroutine = StartCoroutine(AnimateBlur(blurSteps, duration));
    }

    /// <summary>
    /// Runs every pass in a single frame and leaves the quad fully opaque at the final zoom.
    /// </summary>
    private void BlurInstant(int stepCount) {
        // Offsets start at one texel of the capture, e.g. 1/480 horizontally for a texture 480
        // pixels wide.
        float horizontalPixelSize = (1f / renderTexture1.width) * 1f;
        float verticalPixelSize = (1f / renderTexture1.height) * 1f;

        bool horiz = true;
        transform.localScale = new Vector3(fovMultiplier / zoomMultiplier, fovMultiplier / zoomMultiplier, fovMultiplier / zoomMultiplier);
        meshRenderer.material.color = new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, 1f);
        for (int i = 0; i < stepCount; i++) {

            blurMaterialHorizontalInstance.SetFloat("_PixelSize", horizontalPixelSize);
            blurMaterialVerticalInstance.SetFloat("_PixelSize", verticalPixelSize);
            blurMaterialVerticalInstance.SetFloat("_BlurAmount", blurAmount);
            blurMaterialHorizontalInstance.SetFloat("_BlurAmount", blurAmount);
            // A horizontal pass reads renderTexture1 into renderTexture2, and a vertical pass
            // reads it back, so each pair leaves its result in renderTexture1 for the next pair.
            if (horiz) {
                renderTexture2.DiscardContents();
                Graphics.Blit(renderTexture1, renderTexture2, blurMaterialHorizontalInstance);
                meshRenderer.material.mainTexture = renderTexture1;
            } else {
                renderTexture1.DiscardContents();
                Graphics.Blit(renderTexture2, renderTexture1, blurMaterialVerticalInstance);
                meshRenderer.material.mainTexture = renderTexture2;
            }
            horiz = !horiz;
            // After each vertical pass the offset grows by 1.33, so each pair reaches wider:
            // 1/480, then about 1/361, then about 1/271.
            if (horiz) {
                horizontalPixelSize *= 1.33f;
                verticalPixelSize *= 1.33f;
            }
        }
    }

    /// <summary>
    /// Each of the stepCount steps lasts duration / stepCount seconds and keeps one set of pixel
    /// sizes. A blit runs every frame, and its direction alternates from frame to frame.
    /// </summary>
    private IEnumerator AnimateBlur(int stepCount, float duration) {
        AnimationCurve zoomCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        float horizontalPixelSize = (1f / renderTexture1.width) * 1f;
        float verticalPixelSize = (1f / renderTexture1.height) * 1f;
        float timePerStep = duration / stepCount;
        bool horiz = true;
        for (int i = 0; i < stepCount; i++) {

            float time = 0f;
            blurMaterialHorizontalInstance.SetFloat("_PixelSize", horizontalPixelSize);
            blurMaterialVerticalInstance.SetFloat("_PixelSize", verticalPixelSize);

            // time runs from 0 to 1 within a step. With a 0.05 s step at 60 fps it gains about
            // 0.33 per frame, so a step spans about three frames.
            while (time < 1f) {
                time += Time.deltaTime / timePerStep;
                // The fourth root ramps the strength up quickly: at time 0.33 it is already about
                // 0.76 of blurAmount.
                blurMaterialVerticalInstance.SetFloat("_BlurAmount", Mathf.Sqrt(Mathf.Sqrt(time)) * blurAmount);
                blurMaterialHorizontalInstance.SetFloat("_BlurAmount", Mathf.Sqrt(Mathf.Sqrt(time)) * blurAmount);
                // Step 0 fades the quad in from alpha 0, and the later steps zoom it instead.
                if (i == 0) {
                    meshRenderer.material.color = new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, time);
                } else {
                    // zoomT spans steps 1 to stepCount - 1. With 20 steps it is 0 at the start of
                    // step 1 and 1 at the end of step 19. With a single step this branch is never
                    // reached, so the divisor is never zero.
                    float zoomT = (i - 1 + time) / (stepCount - 1);
                    float zoom = Mathf.Lerp(fovMultiplier, fovMultiplier / zoomMultiplier, zoomCurve.Evaluate(zoomT));
                    transform.localScale = new Vector3(zoom, zoom, zoom);
                }

                if (horiz) {
                    renderTexture2.DiscardContents();
                    Graphics.Blit(renderTexture1, renderTexture2, blurMaterialHorizontalInstance);
                    meshRenderer.material.mainTexture = renderTexture1;
                } else {
                    renderTexture1.DiscardContents();
                    Graphics.Blit(renderTexture2, renderTexture1, blurMaterialVerticalInstance);
                    meshRenderer.material.mainTexture = renderTexture2;
                }
                horiz = !horiz;
                yield return null;
            }

            // horiz flips every frame, so whether the offsets grow after a step depends on how
            // many frames that step took.
            if (horiz) {
                horizontalPixelSize *= 1.33f;
                verticalPixelSize *= 1.33f;
            }
        }
    }

    /// <summary>
    /// Stops any running blur so it cannot keep zooming against the reverse animation, then fades
    /// out over a fixed 0.5 s.
    /// </summary>
    public void AnimateOut() {
        if (m_blurCoroutine != null) {
            StopCoroutine(m_blurCoroutine);
            m_blurCoroutine = null;
        }
        m_animateOutCoroutine = StartCoroutine(AnimateOutBlur(0.5f));
    }

    public IEnumerator AnimateOutBlur(float duration) {
        // Cameras that were disabled after a capture are turned back on, so the scene renders
        // again under the fading quad.
        foreach (Camera camera in camerasToRenderFrom) {
            if (!camera.gameObject.activeSelf) {
                camera.gameObject.SetActive(true);
            }
        }

        // The curve runs from 1 at time 0 to 0 at time duration. The fade evaluates it at time *
        // 2, so its half of the duration covers the whole curve.
        AnimationCurve animationCurvle = AnimationCurve.EaseInOut(0f, 1f, duration, 0f);
        float time = 0f;

        // The first half zooms back up to fovMultiplier, e.g. duration 0.5 gives 0.25 s of zoom
        // and then 0.25 s of fade.
        while (time < duration / 2f) {
            time += Time.deltaTime;
            float zoom = Mathf.Lerp(fovMultiplier / zoomMultiplier, fovMultiplier, time * 2 / duration);
            transform.localScale = new Vector3(zoom, zoom, zoom);
            yield return null;
        }

        time = 0f;

        while (time < duration / 2f) {
            time += Time.deltaTime;
            meshRenderer.material.color = new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, animationCurvle.Evaluate(time * 2f));
            yield return null;
        }
        meshRenderer.enabled = false;
    }

    /// <summary>
    /// The quad is two units tall and as wide as the screen aspect, e.g. x runs from -1.778 to
    /// 1.778 at 1920x1080.
    /// </summary>
    private void GenerateMesh() {
        // Generate quad corners
        var k = 1f;
        var w = 1f * ((float) Screen.width / Screen.height);

        Vector3[] vertices = new Vector3[4];

        vertices[0] = new Vector3(-w, k, 0);
        vertices[1] = new Vector3(w, k, 0);
        vertices[2] = new Vector3(w, -k, 0);
        vertices[3] = new Vector3(-w, -k, 0);

        Vector2[] uvs = new Vector2[4];

        // UV (0,0) is at the bottom-left and (1,1) at the top-right, so the capture appears
        // upright.
        uvs[3] = new Vector2(0, 0);
        uvs[0] = new Vector2(0, 1);
        uvs[1] = new Vector2(1, 1);
        uvs[2] = new Vector2(1, 0);

        // The first triangle is top-left, top-right, bottom-right and the second is bottom-right,
        // bottom-left, top-left. Seen from the -z side this winding is clockwise, which Unity
        // treats as front-facing.
        int[] triangles = new int[6];

        // Set triangles
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 2;
        triangles[4] = 3;
        triangles[5] = 0;

        meshFilter.mesh = new Mesh();
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.triangles = triangles;
        meshFilter.mesh.RecalculateNormals();
    }
}
