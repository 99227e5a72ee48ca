/*
 * Registers a room as an NPC route and counts it toward ValuablesInitial when no level rooms are
 * configured or the current level's room list contains its RoomKey. A LootRandomiser child is the
 * visible loot. Awake hides it and SpawnedOn shows it, and SpawnedOn can also open the Spawner's
 * window after a delay. Loot marks the valuable as picked up and hides it. Completed marks it
 * removed from the house and increments ValuablesTaken. Both refresh the in-game loot UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Room : MonoBehaviour
{
    public string RoomKey;
    public Transform[] Nodes = new Transform[] { };
    
    public Transform entrance;
    public Transform Spawn;
    [HideInInspector]
    public bool LootCollected;
    public bool LootRemovedFromHouse;
    private GameObject _lootFacade;
    public Transform LootObj;

    public int EscapeWindowId = 0;
    void Awake()
    {
        // CurrentLevel is one-based here: level 1 maps to index 0, and index 0 is also used when
        // GameUI.Instance is absent.
        int level = GameUI.Instance == null ? 0 : GameUI.CurrentLevel - 1;
        if (GameSystem.Instance.LevelConfig == null ||
            GameSystem.Instance.LevelConfig.Levels.Count < 1 ||
            GameSystem.Instance.LevelConfig.Levels[level].Rooms.Count < 1)
        {
            NPCManager.routes.Add(this);    
            GameSystem.Instance.ValuablesInitial++;
        }
        else
        {
            foreach (RoomKeys.RoomId rid in GameSystem.Instance.LevelConfig.Levels[level].Rooms)
            {
                // Each matching entry registers the room once, so a key listed twice adds the room
                // to routes and ValuablesInitial twice.
                if (rid.Key == RoomKey)
                {
                    NPCManager.routes.Add(this);
                    GameSystem.Instance.ValuablesInitial++;
                }
            }    
        }

        LootRandomiser lr = GetComponentInChildren<LootRandomiser>();

        if (lr != null)
        {
            _lootFacade = lr.gameObject;
            _lootFacade.SetActive(false);
        }
        
    }

    public void SpawnedOn(float delay, bool spawnFX)
    {
        // There is no null check here, so this relies on the room having a LootRandomiser child.
        _lootFacade.SetActive(true);
        if (spawnFX)
        {
            StartCoroutine(DelaySpawn(delay));
        }
    }

    IEnumerator DelaySpawn(float dur)
    {
        yield return new WaitForSeconds(dur);
        Spawn.GetComponent<Spawner>().OpenWindow();
    }
    
    public void Completed()
    {
        Debug.Log("Route Completed");
        InGameUI.Instance.UpdateLootUI();
        LootRemovedFromHouse = true;
        GameSystem.Instance.ValuablesTaken++;
    }

    public void Loot()
    {
        LootCollected = true;
        InGameUI.Instance.UpdateLootUI();
        InGameUI.Instance.FlashItemTakenAlert();

        if (_lootFacade != null)
        {
            _lootFacade.SetActive(false);
        }
    }
    
    public void OnDrawGizmosSelected()
    {
        if (Nodes.Length < 1) return;
        foreach(Transform n in Nodes)
        {
            if (n != null)
            {
                Gizmos.DrawCube(n.position, Vector3.one / 3.0f);
            }    
        }

        // Lines join consecutive nodes in array order, skipping any pair with a null end.
        if (Nodes.Length < 2) return;
        for (int i = 0; i < Nodes.Length - 1; i++)
        {
            if (Nodes[i] != null && Nodes[i + 1] != null)
            {
                Gizmos.DrawLine(Nodes[i].position, Nodes[i + 1].position);
            }
        }

        Gizmos.color = Color.blue;
        if (entrance != null)
        {
            Gizmos.DrawSphere(entrance.position, 0.2f);
        }

        Gizmos.color = Color.blue * 0.34f;
        if (Spawn != null)
        {
            Gizmos.DrawLine(entrance.position, Spawn.position);
        }

        if (Spawn != null && Nodes[0] != null)
        {
            Gizmos.DrawLine(entrance.position, Nodes[0].position);
        }
    }
}
