/*
 * Runs a camera image effect that blends in a spirit world. After ToggleEffect turns it on, a
 * phase radius grows from Origin. Update advances PhaseDistance and publishes a global pyre
 * position array. OnRenderImage passes the origin, distance and active flag to EffectMaterial. It
 * then draws a full-screen quad whose corners carry the rays to the far-plane corners.
 */
using System;
using UnityEngine;

public class SpiritWorldEffect : MonoBehaviour
{
    public Transform Origin;
    public Material EffectMaterial;
    public float PhaseDistance;
    public float PhaseSpeed = 50f;
    private static float _fogDensity = 0.00055f;

    private Camera _camera;
    private bool _phasing;
    private int _phaseId = 0;
    
    private Vector3 _spiritWorldEnterLocation;
    private Quaternion _spiritWorldEnterRotation;
    private bool _spiritActive;

    private Vector4[] _PyrePositions = new Vector4[20];


    private void Update()
    {
        if (_phasing)
        {
            PhaseDistance += Time.deltaTime * PhaseSpeed;
            // At the default PhaseSpeed of 50 the radius reaches 100 after about two seconds and
            // then stops growing.
            if (PhaseDistance >= 100)
            {
                _phasing = false;
            }
        }

        Shader.SetGlobalVectorArray("_SicknessWorldPositions", _PyrePositions);
    }

    public void ToggleEffect()
    {
        if (_spiritActive)
        {
            DeactivateEffect();
            return;
        }
        
        _phasing = true;
        PhaseDistance = 0;
        _phaseId++;
        // This is only reached when the effect was off, so it always turns it on; a second toggle
        // goes to DeactivateEffect.
        _spiritActive = !_spiritActive;
    }
    
    public void DeactivateEffect()
    {
        _spiritActive = false;
        _phasing = false;
        PhaseDistance = 0;
        _phaseId = 0;
    }
    
    void OnEnable()
    {
        _camera = GetComponent<Camera>();
        // Makes the camera render a depth texture for the image effect to read.
        _camera.depthTextureMode = UnityEngine.DepthTextureMode.Depth;
    }

    // Raycasts for each frustum corner then sets up quad shader for screen space effect.
    [ImageEffectOpaque]
    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        EffectMaterial.SetVector("_WorldSpacePhasePos", Origin.position);
        EffectMaterial.SetFloat("_PhaseDistance", PhaseDistance);
        EffectMaterial.SetFloat("_SpiritWorld", _spiritActive ? 1 : 0);
        RaycastCornerBlit(src, dst, EffectMaterial);
    }

    void RaycastCornerBlit(RenderTexture source, RenderTexture dest, Material mat)
    {
        // Compute Frustum Corners
        float camFar = _camera.farClipPlane;
        float camFov = _camera.fieldOfView;
        float camAspect = _camera.aspect;

        float fovWHalf = camFov * 0.5f;

        // Unity's fieldOfView is vertical, so the horizontal half-extent scales by aspect. With a
        // 60 degree FOV and aspect 1, tan 30° ≈ 0.577 for both offsets.
        Vector3 toRight = _camera.transform.right * Mathf.Tan(fovWHalf * Mathf.Deg2Rad) * camAspect;
        Vector3 toTop = _camera.transform.up * Mathf.Tan(fovWHalf * Mathf.Deg2Rad);

        Vector3 topLeft = (_camera.transform.forward - toRight + toTop);
        // All four corner vectors share this length. In the example above it is about 1.29 times
        // far, which is the distance to a far-plane corner.
        float camScale = topLeft.magnitude * camFar;

        topLeft.Normalize();
        topLeft *= camScale;

        Vector3 topRight = (_camera.transform.forward + toRight + toTop);
        topRight.Normalize();
        topRight *= camScale;

        Vector3 bottomRight = (_camera.transform.forward + toRight - toTop);
        bottomRight.Normalize();
        bottomRight *= camScale;

        Vector3 bottomLeft = (_camera.transform.forward - toRight - toTop);
        bottomLeft.Normalize();
        bottomLeft *= camScale;

        // Custom Blit, encoding Frustum Corners as additional Texture Coordinates
        RenderTexture.active = dest;

        mat.SetTexture("_MainTex", source);

        GL.PushMatrix();
        GL.LoadOrtho();

        mat.SetPass(0);

        GL.Begin(GL.QUADS);

        GL.MultiTexCoord2(0, 0.0f, 0.0f);
        GL.MultiTexCoord(1, bottomLeft);
        GL.Vertex3(0.0f, 0.0f, 0.0f);

        GL.MultiTexCoord2(0, 1.0f, 0.0f);
        GL.MultiTexCoord(1, bottomRight);
        GL.Vertex3(1.0f, 0.0f, 0.0f);

        GL.MultiTexCoord2(0, 1.0f, 1.0f);
        GL.MultiTexCoord(1, topRight);
        GL.Vertex3(1.0f, 1.0f, 0.0f);

        GL.MultiTexCoord2(0, 0.0f, 1.0f);
        GL.MultiTexCoord(1, topLeft);
        GL.Vertex3(0.0f, 1.0f, 0.0f);

        GL.End();
        GL.PopMatrix();
    }
}
