/*
 * Draws a NavMeshAgent's current path with a LineRenderer made from a prefab and parented to
 * GameSystem. The line is destroyed together with this component. In invisible levels, the line is
 * hidden and updates stop.
 */
using UnityEngine;
using UnityEngine.AI;

public class PathVisualisation : MonoBehaviour {

    public GameObject PathVis;

    private LineRenderer path;

    public NavMeshAgent agent;

    void Start() {
        path = Instantiate(PathVis).GetComponent<LineRenderer>();
        path.transform.parent = GameSystem.Instance.transform;
        
        if (GameUI.InvisibleLevel) {
            enabled = false;
            path.gameObject.SetActive(false);
        }
    }

    void FixedUpdate() {
        if (!agent.hasPath) {
            // Without a path, the line is cleared by setting zero points.
            path.positionCount = 0;
            return;
        }

        path.positionCount = agent.path.corners.Length;

        for (int i = 0; i < path.positionCount; i++) {
            // Each corner is raised 0.25 units, so the line draws above the navmesh surface.
            path.SetPosition(i, agent.path.corners[i] + new Vector3(0, 0.25f, 0));
        }
    }

    void OnDestroy() {
        if (path != null) {
            Destroy(path.gameObject);
        }
    }
}
