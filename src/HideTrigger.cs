/*
 * Any trigger contact marks the player as hiding; entering also clears all NPC suspicion and spits
 * out an item held out.
 */
using UnityEngine;

public class HideTrigger : MonoBehaviour {

    void OnTriggerEnter() {
        Player.Instance.isHiding = true;
        NPCManager.ClearSuspsicionAll();
        if(Player.Instance.IsHoldingItemOut) Player.Instance.SpitOut(true);
    }
    void OnTriggerStay() {
        Player.Instance.isHiding = true;
    }
    void OnTriggerExit() {
        Player.Instance.isHiding = false;
    }
}
