/*
 * Applies up to three optional anti-aliasing passes to the camera image, in this order: temporal
 * reprojection blending, edge blur, then FXAA. OnRenderImage caches the unjittered camera
 * transforms and, when temporal is on, sets a per-frame jittered projection for the next render.
 * It then chains the enabled passes through temporary render textures and blits the last result to
 * the destination. The temporal pass keeps a ring of three persistent history textures and two
 * cached transform sets, indexed by frameID modulo 3 and 2, so frameID must advance exactly once
 * per rendered frame.
 */
using UnityEngine;

public class FMAA : MonoBehaviour {
    public bool temporal = false;
    public bool edgeBlur = false;
    public bool fxaa = false;

    public bool temporalPerPixelOffset = true;
    public bool temporalMRTOptimization = true;

    public Material temporalMaterial;
    public Material temporalCopySourceMaterial;

    public Material edgeBlurMaterial;

    public Material fxaaMaterial;

    // prev output frame (2 + current frame which will be copied to 1 at the end of frame)
    const int historyFramesCount = 2;

    /// <summary>
    /// Draws a full-screen quad with one material pass into whatever target is currently bound,
    /// which lets AATemporal draw into targets it bound itself, including two colour buffers at
    /// once.
    /// </summary>
    private void Blit (Material material, int pass) {
        // this will replace camera projection matrix during rendering, so we save and restore it after:
        GL.PushMatrix ();
        // load orthogonal projection, this gives resolution-independent screen ranges [0..1]
        GL.LoadOrtho ();

        // setup material
        material.SetPass (pass);

        // draw a quad
        GL.Begin (GL.TRIANGLE_STRIP);

        // The vertex order top-left, top-right, bottom-left, bottom-right makes the strip two
        // triangles covering [0..1], with texture coordinates matching positions.
        GL.TexCoord2 (0f, 1f);
        GL.Vertex3 (0f, 1f, 0.1f);

        GL.TexCoord2 (1f, 1f);
        GL.Vertex3 (1f, 1f, 0.1f);

        GL.TexCoord2 (0f, 0f);
        GL.Vertex3 (0f, 0f, 0.1f);

        GL.TexCoord2 (1f, 0f);
        GL.Vertex3 (1f, 0f, 0.1f);

        GL.End ();

        // restore original projection matrix
        GL.PopMatrix ();
    }

    // camera frame history
    private RenderTexture[] prevRT = new RenderTexture[] { null, null, null };
    private struct CameraTransforms {
        public Matrix4x4 projTransform; // projection matrix (jitter-less)
        public Matrix4x4 viewProjTransform; // view * proj matrix (jitter-less)
    }
    /// <summary>
    /// Slot frameID % 2 holds this frame's transforms and the other slot holds the previous
    /// frame's.
    /// </summary>
    private CameraTransforms[] cameraTransforms = new CameraTransforms[historyFramesCount];
    /// <summary>
    /// Starts above 1 so (frameID - 2) % 3 is never negative, because C# % keeps the sign of a
    /// negative operand.
    /// </summary>
    private int frameID = 10;

    /// <summary>
    /// Each slot is rebuilt when it is missing, when force is set, or when its size no longer
    /// matches the camera's pixel size; the old texture is released first.
    /// </summary>
    private void RecreatePrevRT (RenderTextureFormat renderTextureFormat, bool force = false) {
        Camera cam = GetComponent<Camera> ();

        for (int i = 0; i < prevRT.Length; i++) if (force || prevRT[i] == null || (cam.pixelWidth != prevRT[i].width) || (cam.pixelHeight != prevRT[i].height)) {
            if (prevRT[i] != null) prevRT[i].Release ();
            prevRT[i] = new RenderTexture (cam.pixelWidth, cam.pixelHeight, 0, renderTextureFormat);
        }
    }

    private void AATemporal (bool useMRT, RenderBuffer depthBuffer, RenderTexture output, RenderTexture output_currFrameCopy, RenderTexture input_currFrame, RenderTexture input_prevFrame, RenderTexture input_prevFrame2, CameraTransforms cameraTransforms_currFrame, CameraTransforms cameraTransforms_prevFrame) {
        // Maps current clip space back to world through the inverse current view-projection, then
        // into the previous frame's clip space.
        Matrix4x4 reprojectTransform = cameraTransforms_prevFrame.viewProjTransform * cameraTransforms_currFrame.viewProjTransform.inverse;
        if (useMRT) {
            temporalCopySourceMaterial.SetTexture ("_MainTex", input_currFrame); // curr
            temporalCopySourceMaterial.SetTexture ("_PrevTex", input_prevFrame); // prev
            temporalCopySourceMaterial.SetTexture ("_PrevTex2", input_prevFrame2); // prev
            temporalCopySourceMaterial.SetMatrix ("_ReprojectTransform", reprojectTransform);
            // The MRT path writes the blended result and this frame's history copy in a single
            // pass.
            Graphics.SetRenderTarget (new RenderBuffer[] { output.colorBuffer, output_currFrameCopy.colorBuffer }, depthBuffer);
            Blit (temporalCopySourceMaterial, 0);
        } else {
            temporalMaterial.SetTexture ("_MainTex", input_currFrame); // curr
            temporalMaterial.SetTexture ("_PrevTex", input_prevFrame); // prev
            temporalMaterial.SetTexture ("_PrevTex2", input_prevFrame2); // prev
            temporalMaterial.SetMatrix ("_ReprojectTransform", reprojectTransform);
            Graphics.SetRenderTarget (output.colorBuffer, depthBuffer);
            Blit (temporalMaterial, 0);
            // Without MRT a second blit is needed to store the raw current frame as history.
            Graphics.Blit (input_currFrame, output_currFrameCopy);
        }
    }

    private void AAEdgeBlur (RenderTexture output, RenderTexture input) {
        edgeBlurMaterial.SetFloat ("_Strength", 2f);
        Graphics.Blit (input, output, edgeBlurMaterial);
    }

    private void FXAA (RenderTexture output, RenderTexture input) {
        Graphics.Blit (input, output, fxaaMaterial);
    }

    private void OnRenderImage (RenderTexture src, RenderTexture dest) {
        Camera cam = GetComponent<Camera> ();
        cam.depthTextureMode = DepthTextureMode.Depth;

        // cache current non-jittered transforms
        cam.ResetProjectionMatrix ();
        // The projection is reset first so the cached matrices carry no jitter left over from the
        // previous frame's offset.
        cameraTransforms[frameID % 2].projTransform = cam.projectionMatrix;
        cameraTransforms[frameID % 2].viewProjTransform = cam.projectionMatrix * cam.worldToCameraMatrix;

        // offset projection matrix with half-pixel
        Matrix4x4 origProj = cam.projectionMatrix;
        if (temporal) {
            Vector2 cameraPixelSize = new Vector2 (1f / cam.pixelWidth, 1f / cam.pixelHeight);
            // assuming [cur pixel, next pixel, prev pixel] sequence of pixels - each next/previous pixel is at 0.5 pixel distance, each new frame changes this swapping it's direction
            Vector2 camOffset = frameID % 2 == 0 ? new Vector2 (0.25f * cameraPixelSize.x, -0.25f * cameraPixelSize.y) : new Vector2 (-0.25f * cameraPixelSize.x, 0.25f * cameraPixelSize.y);

            Matrix4x4 transMatrix = new Matrix4x4 ();
            Vector3 scaleTranslate = new Vector3 (camOffset.x, camOffset.y, 0);
            Vector3 scaleTranslate2 = new Vector3 (1f - camOffset.x, 1f - camOffset.y, 1f); // dirty, but hey, works :o
            // With temporalPerPixelOffset the scale shrinks by the offset; otherwise the matrix is
            // a pure translation.
            transMatrix.SetTRS (scaleTranslate, Quaternion.identity, temporalPerPixelOffset ? scaleTranslate2 : Vector3.one);

            // Left-multiplying applies the offset after projection, in clip space.
            origProj = transMatrix * origProj;
        }
        // This is assigned even when temporal is off, which leaves the reset, unjittered
        // projection for the next render.
        cam.projectionMatrix = origProj;

        RecreatePrevRT (src.format, false);

        // All three temporaries are taken every frame, even for disabled passes, and released
        // below.
        RenderTexture tempPostAA = RenderTexture.GetTemporary (src.width, src.height, 0, src.format);
        RenderTexture tempEdgeBlur = RenderTexture.GetTemporary (src.width, src.height, 0, src.format);
        RenderTexture tempFXAA = RenderTexture.GetTemporary (src.width, src.height, 0, src.format);
        // Each enabled pass reads lastRTUsed and replaces it with its output; if none is enabled,
        // src is copied straight to dest.
        RenderTexture lastRTUsed = src;

        if (temporal) {
            // With frameID 10, the current frame is copied into prevRT[1], while prevRT[0] (frame
            // 9) and prevRT[2] (frame 8) are read; transforms [0] are current and [1] previous.
            AATemporal (temporalMRTOptimization, lastRTUsed.depthBuffer, tempPostAA, prevRT[frameID % 3], lastRTUsed, prevRT[(frameID - 1) % 3], prevRT[(frameID - 2) % 3], cameraTransforms[frameID % 2], cameraTransforms[(frameID - 1) % 2]);
            lastRTUsed = tempPostAA;
        }

        if (edgeBlur) {
            AAEdgeBlur (tempEdgeBlur, lastRTUsed);
            lastRTUsed = tempEdgeBlur;
        }

        if (fxaa) {
            FXAA (tempFXAA, lastRTUsed);
            lastRTUsed = tempFXAA;
        }

        // output anti-aliased stuff
        Graphics.Blit (lastRTUsed, dest);

        RenderTexture.ReleaseTemporary (tempPostAA);
        RenderTexture.ReleaseTemporary (tempEdgeBlur);
        RenderTexture.ReleaseTemporary (tempFXAA);

        // Incremented last so every index in this frame uses the same value.
        frameID++;
    }

}
