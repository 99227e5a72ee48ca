/*
 * Scene component that only holds a public, editable list of Room objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomLayout : MonoBehaviour
{
    public List<Room> Rooms = new List<Room>();
}
