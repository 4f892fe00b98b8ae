/*
 * Sets up one room from generator data. Setup stores the room's grid position and type, then for
 * each side activates the wall and shows a door only where a neighbour exists. It passes the
 * generator, this view and the side's direction to that door. Spawn points are the spawn marker,
 * or are pushed toward the side the player entered from.
 */
using UnityEngine;

public class RoomView : MonoBehaviour
{
    [Header("Spawn")]
    public Transform playerSpawn;

    [Header("North")]
    public GameObject wallN;
    public DoorTrigger doorN;

    [Header("East")]
    public GameObject wallE;
    public DoorTrigger doorE;

    [Header("South")]
    public GameObject wallS;
    public DoorTrigger doorS;

    [Header("West")]
    public GameObject wallW;
    public DoorTrigger doorW;

    [HideInInspector] public Vector2Int gridPos;
    [HideInInspector] public RoomType roomType;


    public void Setup(
        DungeonGenerator gen,
        Vector2Int pos,
        RoomType type,
        bool hasN, bool hasE, bool hasS, bool hasW)
    {
        generator = gen;

        gridPos = pos;
        roomType = type;

        SetupSide(hasN, wallN, doorN, Vector2Int.up);
        SetupSide(hasE, wallE, doorE, Vector2Int.right);
        SetupSide(hasS, wallS, doorS, Vector2Int.down);
        SetupSide(hasW, wallW, doorW, Vector2Int.left);

    }
    DungeonGenerator generator;
    /// <summary>
    /// Walls are activated on every side whatever the neighbours. An open side differs only in its
    /// door being active.
    /// </summary>
    void SetupSide(bool hasNeighbor, GameObject wall, DoorTrigger door, Vector2Int dir)
    {
        if (wall != null)
            wall.SetActive(true);

        if (hasNeighbor)
        {
            if (door != null)
            {
                door.gameObject.SetActive(true);
                // generator has to be set already, which is why Setup assigns it before the
                // SetupSide calls.
                door.Configure(generator, this, dir);
            }
        }
        else
        {
            if (door != null)
                door.gameObject.SetActive(false);
        }
    }

    public Vector3 GetPlayerSpawnWorld()
    {
        if (playerSpawn != null)
            return playerSpawn.position;


        return transform.position;
    }

    public Vector3 GetPlayerSpawnWorld(Vector2Int entryFromDir)
    {
        Vector3 roomCenter = GetPlayerSpawnWorld();


        // With a centre of (0,0,0), entering from up returns (0,3.5,0) and from left returns
        // (-6.5,0,0). Any non-cardinal vector returns the centre.
        float insetHorizontal = 6.5f;
        float insetVertical = 3.5f;

        if (entryFromDir == Vector2Int.up)
            return roomCenter + new Vector3(0, insetVertical, 0);

        if (entryFromDir == Vector2Int.down)
            return roomCenter + new Vector3(0, -insetVertical, 0);

        if (entryFromDir == Vector2Int.right)
            return roomCenter + new Vector3(insetHorizontal, 0, 0);

        if (entryFromDir == Vector2Int.left)
            return roomCenter + new Vector3(-insetHorizontal, 0, 0);

        return roomCenter;
    }

}
