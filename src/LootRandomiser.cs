/*
 * At Start, puts a random mesh from options on the MeshFilter, and hands selected-gizmo drawing to
 * a Room on the parent.
 */
using UnityEngine;

public class LootRandomiser : MonoBehaviour {

    private MeshFilter filter;

    public Mesh[] options;

    void Start () {
        filter = GetComponent<MeshFilter>();

        // The integer Random.Range excludes its upper bound, so every index it returns is valid.
        filter.mesh = options[Random.Range(0, options.Length)];
    }

    void OnDrawGizmosSelected() {
        Room r = transform.parent.GetComponent<Room>();
        if (r != null) {
            r.OnDrawGizmosSelected();
        }
    }
}
