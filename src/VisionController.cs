/*
 * Each frame, passes a renderer a depth texture and a world-to-clip matrix, then renders this
 * camera's view into that texture with a replacement shader.
 */
using UnityEngine;

public class VisionController : MonoBehaviour
{
    private Camera _camera;
    public Renderer _renderer;
    MaterialPropertyBlock _propertyBlock;
    RenderTexture _renderTexture;

    public Shader ReplacementShader;
    private void Awake()
    {
        _camera = gameObject.GetComponent<Camera>();
        // A 64×64 depth-only target with a 16-bit depth buffer, which the camera draws into
        // instead of the screen.
        _renderTexture = new RenderTexture(64, 64, 16, RenderTextureFormat.Depth);
        _renderTexture.name = "VisionDepth";
        _renderTexture.Create();
        _camera.targetTexture = _renderTexture;

        if (_propertyBlock == null)
        {
            _propertyBlock= new MaterialPropertyBlock();
        }
        _propertyBlock.SetTexture("_CullTex", _renderTexture);
    }

    private void OnDestroy()
    {
        _renderTexture.Release();
    }

    private void LateUpdate()
    {
        _propertyBlock.SetMatrix("_cullMatrix", GetMatrix());
        _renderer.SetPropertyBlock(_propertyBlock);
        _camera.RenderWithShader(ReplacementShader, "");

    }

    Matrix4x4 GetMatrix()
    {
        // Flipping Z gives a view matrix looking down -Z, and its inverse maps world to view. The
        // aspect is fixed at 1 to match the square texture, and passing true adapts the projection
        // for rendering into a texture.
        var camToWorld = Matrix4x4.LookAt(transform.position, transform.position + transform.forward, transform.up) * Matrix4x4.Scale(new Vector3(1, 1, -1));
        return (GL.GetGPUProjectionMatrix(Matrix4x4.Perspective(_camera.fieldOfView, 1.0f, _camera.nearClipPlane, _camera.farClipPlane) * Matrix4x4.Inverse(camToWorld), true));
    }
}
