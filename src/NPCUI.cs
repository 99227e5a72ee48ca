/*
 * Floats a UI object above a thief at a fixed world height and turns it toward the camera. It
 * destroys itself on game over, a missing target or a dead thief.
 */
using UnityEngine;

public class NPCUI : MonoBehaviour {

	public Vector3 staticOffset = new Vector3 (0, 2, 0);
    public Transform followTarget;
    public Thief master;

	void Awake(){
		// Parenting to GameSystem keeps the UI from inheriting the thief's rotation and movement.
		transform.SetParent (GameSystem.Instance.transform);
	}
   
    void Update() {
        if (GameSystem.Instance.GameOver || followTarget == null || master.dead) {
            Destroy(gameObject);
            return;
        }

        // Height comes from staticOffset.y alone, not from the target, so by default the UI sits
        // at world height 2.
        transform.position = new Vector3(followTarget.position.x + staticOffset.x, staticOffset.y, followTarget.position.z + staticOffset.z);
        // When there is no main camera, the GameSystem's active camera is used.
        transform.LookAt(Camera.main ? Camera.main.transform:GameSystem.Instance.CurrentlyActiveCamera.transform);
    }
}
