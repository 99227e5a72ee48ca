using System.Collections.Generic;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Measures how much blood is left on the level and turns cleaning into player energy. Two cameras
/// draw into runtime render textures that every world material samples as _BloodTex and _DirtTex.
/// Each frame a compute kernel sums the blood canvas into a small buffer. OnRenderImage queues
/// async readbacks of that buffer, and Update later turns finished readbacks into a coverage
/// reading. Awake must create the canvases before Start binds the kernel to them.
/// </summary>
public class BloodMaster : MonoBehaviour
{
    public static BloodMaster Instance;
    public Renderer[] WorldMeshes;
    public Shader CoreShader;
    public Camera RCam;
    public Camera GCam;
    public RenderTexture bloodCanvas;
    public RenderTexture dirtCanvas;
    public Texture2D bloodTex;
    private Texture2D dirtTex;
    private Texture2D DefaultTex;

    /// <summary>
    /// Outside the final phase, with MaxCoverable 0.55 and a reading of 0.275, this returns 50. In
    /// the final phase the reading at win is the baseline: with a baseline of 0.4 and a reading of
    /// 0.1 it returns (1 - 0.25) × 100 / 0.8 = 93.75, and it reaches 100 once the reading falls to
    /// a fifth of the baseline.
    /// </summary>
    public float PercentClean
    {
        get
        {
            if (GameSystem.Instance.IsFinalCleaningPhase && _percentWhenWon > 0)
            {
                // A reading above the baseline moves the baseline up to it, which then yields 0.
                if (_lastPercent > _percentWhenWon)
                {
                    SetWinPercent();
                }
                return Mathf.Clamp(Mathf.Min((1f - _lastPercent / _percentWhenWon) * 100 / 0.8f, 100), 0, 100);
            }
            return Mathf.Clamp((1f - _lastPercent / MaxCoverable) * 100, 0, 100);
        }
    }

    float _lastPercent;
    float _percentWhenWon;

    public void SetWinPercent()
    {
        _percentWhenWon = _lastPercent;
    }

    [ContextMenu("Cache Renderers")]
    private void CacheRenderers()
    {

        List<Renderer> rendererList = new List<Renderer>();

        foreach (var rend in FindObjectsOfType<Renderer>())
        {
            if (rend.sharedMaterial.shader == CoreShader)
            {
                rendererList.Add(rend);
            }
        }

        WorldMeshes = rendererList.ToArray();
    }

    /// <summary>
    /// The reading treated as fully dirty in the normal percent. Readings above it clamp to 0.
    /// </summary>
    [Range(0, 1f)] public float MaxCoverable = .55f;

    void Awake()
    {
        // With none assigned, every renderer whose shared material uses CoreShader is collected.
        // Index 0 must exist for the line below.
        if (WorldMeshes.Length == 0)
        {
            CacheRenderers();
        }

        Instance = this;
        DefaultTex = WorldMeshes[0].material.GetTexture("_BloodTex") as Texture2D;
        // Each canvas is replaced by a new texture of the same size, so the serialized asset is
        // left as is, and Start binds the runtime copy.
        bloodCanvas = new RenderTexture(bloodCanvas.width, bloodCanvas.height, 0);
        RCam.targetTexture = bloodCanvas;
        dirtCanvas = new RenderTexture(dirtCanvas.width, dirtCanvas.height, 0);
        GCam.targetTexture = dirtCanvas;
        dirtTex = new Texture2D(dirtCanvas.width, dirtCanvas.height, TextureFormat.ARGB32, false);

        foreach (var rend in WorldMeshes)
        {
            // .material gives each renderer its own material instance, which then samples the live
            // canvases.
            rend.material.SetTexture("_BloodTex", bloodCanvas);
            rend.material.SetTexture("_DirtTex", dirtCanvas);
        }

        StartCoroutine(SwapCameraMode());
    }

    /// <summary>
    /// For three frames the cameras clear as configured. After that only depth is cleared, so
    /// colour drawn into the canvases builds up over frames.
    /// </summary>
    System.Collections.IEnumerator SwapCameraMode()
    {
        yield return null;
        yield return null;
        yield return null;

        RCam.clearFlags = CameraClearFlags.Depth;
        GCam.clearFlags = CameraClearFlags.Depth;
    }

    Queue<AsyncGPUReadbackRequest> _requests = new Queue<AsyncGPUReadbackRequest>();

    void Update()
    {
        // Until the player moves, nothing is dispatched and no readings are taken, so no energy is
        // granted.
        if (!Player.Instance.StartedMoving) return;


        // The group count matches the sum buffer's length. Its results are picked up by a readback
        // queued in OnRenderImage.
        shader.Dispatch(handleSumMain, (bloodCanvas.height + 63) / 64, 1, 1);

        // Requests are handled oldest first, and processing stops at the first one still pending.
        // A failed request is dropped.
        while (_requests.Count > 0)
        {
            AsyncGPUReadbackRequest req = _requests.Peek();
            if (req.hasError)
            {
                Debug.Log("GPU readback error detected.");
                _requests.Dequeue();
            }
            else if (req.done)
            {
                // Copied into the persistent array, which OnDestroy disposes.
                req.GetData<uint>(0).CopyTo(groupSumData);
                groupSum = 0;

                for (int i = 0; i < groupSumData.Length; i++)
                {
                    groupSum += (groupSumData[i]);
                }

                // On a 512 by 512 canvas there are 8 groups and max is 32768, so p is the total of
                // all groups divided by 32768.
                uint max = (uint)(bloodCanvas.width * bloodCanvas.height) / (uint)groupSumData.Length;
                float p = (float)groupSum / max;

                // Only a falling reading grants energy: going from 0.30 to 0.28 adds 2.
                if (p < _lastPercent)
                {
                    Player.Instance.UpdateEnergy((_lastPercent - p) * 100);
                }

                _lastPercent = p;

                if (GameSystem.Instance.IsFinalCleaningPhase)
                {
                    InGameUI.Instance.UpdateDirtPercentage();
                }

                _requests.Dequeue();
            }
            else
            {
                break;
            }
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {

        // No more than two readbacks are in flight at once. Unity calls this only on a component
        // attached to a camera.
        if (_requests.Count < 2)
        {
            _requests.Enqueue(AsyncGPUReadback.Request(groupSumBuffer));
        }

        Graphics.Blit(source, destination);
    }

    public ComputeShader shader;
    public NativeArray<uint> groupSumData;
    public uint groupSum;
    ComputeBuffer groupSumBuffer;
    int handleSumMain;

    void Start()
    {
        if (null == shader || null == bloodCanvas)
        {
            Debug.Log("Shader or input texture missing.");
            return;
        }

        handleSumMain = shader.FindKernel("SumMain");

        // The length is the height divided by 64, rounded up: a height of 500 gives 8. Update
        // dispatches the same count.
        groupSumBuffer = new ComputeBuffer((bloodCanvas.height + 63) / 64, sizeof(uint));
        groupSumData = new NativeArray<uint>((bloodCanvas.height + 63) / 64, Allocator.Persistent,
            NativeArrayOptions.UninitializedMemory);

        if (handleSumMain < 0 || groupSumBuffer == null || !groupSumData.IsCreated)
        {
            Debug.Log("Initialization failed.");
            return;
        }

        shader.SetTexture(handleSumMain, "BloodTexture", bloodCanvas);
        shader.SetInt("InputTextureWidth", bloodCanvas.width);
        shader.SetBuffer(handleSumMain, "GroupSumBuffer", groupSumBuffer);
    }

    private void OnDestroy()
    {
        bloodCanvas.Release();
        dirtCanvas.Release();
        groupSumBuffer?.Release();
        // Start can return before allocating, so the array is checked first.
        if (groupSumData.IsCreated) groupSumData.Dispose();
        _requests.Clear();
        Instance = null;
    }

    public void ClearAll()
    {
        // After this reset the next reading cannot fall below it, so that reading grants no
        // energy.
        _lastPercent = 0f;
    }
}
