/*
 * Tweens the object's local Y to endPos.y over LoopTime seconds with in-out quadratic easing, and
 * loop count -1 repeats it without end.
 */
using UnityEngine;

public class LightMovement : MonoBehaviour {

    public Vector3 endPos;
    public float LoopTime = 1;

    // Use this for initialization
    void Start () {
        LeanTween.moveLocalY(gameObject, endPos.y, LoopTime).setEaseInOutQuad().setLoopCount(-1);
    }
}
