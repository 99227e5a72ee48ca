/*
 * Awake caches the required Light and keeps its range as the base radius, replacing the default of
 * 10. It also creates a fresh property block and draws a per-instance cycle variance between 0.9
 * and 1.1. Update does nothing, so the curve, colour, loop, emissive and hackable settings are
 * only stored here.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class LightFlicker : MonoBehaviour {

	public float BaseIntensity = 1;
	public float RadiusMult = 1;
	public AnimationCurve IntensityCurve;

    private float timer;
    private float currentTime;
    private Light L;
	private float CycleVariance;
	private float baseRadius = 10;

    public float LoopTime = 3;

	public Color Color02;
    public enum FlickerType {lerp, hard};
    public FlickerType flickerType;
    public enum ColorType { SingleColor, TwoColors };
    public ColorType colorType;
	public MeshRenderer[] EmissiveTargets;
	public MaterialPropertyBlock PropertyBlock;
	[Header("Hackables")]
	[SerializeField] private Hackable _hackable;
	[SerializeField] private bool _onWhenInUse;
	private Color[] _eColor;
	public float EmissiveMultiplier = 1;

	void Awake(){
		PropertyBlock = new MaterialPropertyBlock ();

        L = GetComponent<Light>();
        baseRadius = L.range;

		// The random factor is drawn once per light, so lights placed side by side get slightly
		// different values.
		CycleVariance = Random.Range (0.9f, 1.1f);
    }
	
	// Update is called once per frame
	void Update () {
	}
}
