/*
 * Refills the player's health by one per second, up to 3, while the player is within 0.45 units
 * and facing within 25° of the station. Each station gives two points in total.
 */
using UnityEngine;

public class ChargingStation : MonoBehaviour
{
    public Renderer rend;
    public bool playerInRange;
    private float dist;
    private float ang;
    private float chargeTimer;
    private int healthRefill = 2;

    void Update()
    {
        // The timer runs even when the player is away, so the first point can come on arrival.
        chargeTimer += Time.deltaTime;

        if (Player.Instance == null) return;

        dist = Vector3.Distance(transform.position, Player.Instance.transform.position);
        ang = Vector3.Angle(transform.forward, Player.Instance.transform.forward);

        playerInRange = dist < 0.45f && ang < 25;

        // Once both points are used, the station also shows as unpowered.
        if (healthRefill <= 0)
            playerInRange = false;

        if (chargeTimer >= 1f && healthRefill > 0 && Player.Instance.health < 3 && playerInRange)
        {
            chargeTimer = 0f;
            Player.Instance.health++;
            healthRefill--;
            InGameUI.Instance.UpdateHealth();
        }

        rend.material.SetInt("_Powered", playerInRange ? 1 : 0);
    }
}
