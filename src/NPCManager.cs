/*
 * Static registries of thieves, routes, escape points and per-thief threat are shared across the
 * game and outlive scene loads. Knocking out or killing a thief moves it between lists. This
 * triggers the win check when no live thieves remain, and final cleaning when no thieves of either
 * kind remain. Reset clears state between games.
 */
using System.Collections.Generic;
using UnityEngine;

public static class NPCManager
{
    public static List<Thief> liveNPCs = new List<Thief>();
    public static List<Thief> knockedOutNPCs = new List<Thief>();
    
    public static List<EscapePoint> escapePoints = new List<EscapePoint>();
    
    
    public static List<Room> routes = new List<Room>();
    public static List<Room> usedRoutes = new List<Room>();
    
    public static List<int> ThiefThreat = new List<int>();
    
    public static void ReAddRoute(Room route) {
        usedRoutes.Remove(route);
        routes.Add(route);
    }
    
    public static Room GetRoute() {
        if (routes.Count > 0)
        {
            // The chosen route moves to usedRoutes, so no other thief gets it until ReAddRoute
            // returns it. An empty pool gives null.
            var thatRoute = routes[Random.Range(0, routes.Count)];
            
            routes.Remove(thatRoute);
            usedRoutes.Add(thatRoute);
            return thatRoute;
        }

        return null;
    }

    public static void ClearThiefs() {
        foreach (var thief in liveNPCs) {
            // Live thieves get GameOverDestroy before the list is cleared. Knocked-out thieves are
            // not touched here.
            thief.GameOverDestroy();
        }
        
        liveNPCs.Clear();
    }

    public static void KnockOutNPC(Thief t) {
        liveNPCs.Remove(t);
        knockedOutNPCs.Add(t);

        if (liveNPCs.Count <= 0) {
            GameSystem.Instance.CheckWin();
        }
    }

    public static void KillNPC(Thief t)
    {
        knockedOutNPCs.Remove(t);

        if (knockedOutNPCs.Count <= 0 && liveNPCs.Count <= 0)
        {
            GameSystem.Instance.FinalCleaningPhase(true);
        }
    }
    
    public static void ClearSuspsicionAll(){
        foreach(Thief t in liveNPCs){
            if(t._state == Thief.State.fullyAlert){
                t.LosePlayer();
            }
        }
    }

    public static Transform GetExitPoint() {
        // Always the first escape point. An empty list throws ArgumentOutOfRangeException.
        return escapePoints[0].transform;
    }

    public static void Reset() {
        for (int i = 0; i < ThiefThreat.Count; i++)
        {
            // Threat entries are zeroed rather than removed, so the list keeps its length while
            // the other lists are emptied.
            ThiefThreat[i] = 0;
        }
        routes.Clear();
        usedRoutes.Clear();
        liveNPCs.Clear();
        escapePoints.Clear();
        knockedOutNPCs.Clear();
    }
}
