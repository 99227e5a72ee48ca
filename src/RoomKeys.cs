/*
 * Unity asset, created from the Create menu, holding an editable list of Key and Name string
 * pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "RoomKeys")]
public class RoomKeys : ScriptableObject
{
    public List<RoomId> RoomIds = new List<RoomId>();

    [Serializable]
    public class RoomId
    {
        public string Key;
        public string Name;
    }
}
