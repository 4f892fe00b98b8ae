/*
 * Grid cell data: position, room type and neighbouring cell positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomNode
{
    public Vector2Int pos;
    public RoomType type;
    public HashSet<Vector2Int> neighbors = new HashSet<Vector2Int>();
}
