/*
 * On Start, locks the room's child doors by turning them red and disabling their colliders, and
 * registers the child enemies with the room. The first time a Player enters the trigger, it
 * activates those enemies. Each death removes an enemy through NotifyEnemyDeath, and the doors
 * unlock when none remain, which happens at once in an empty room.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoomTrigger : MonoBehaviour
{
    public DoorTrigger[] doors;

    private bool activated;
    public List<Enemy> enemiesInRoom = new();

    void Start()
    {
        doors = GetComponentsInChildren<DoorTrigger>();

        foreach (var door in doors)
        {
            door.gameObject.GetComponent<SpriteRenderer>().color = Color.red;
            door.gameObject.GetComponent<Collider2D>().enabled = false;
        }

        foreach (var e in gameObject.GetComponentsInChildren<Enemy>())
        {
            enemiesInRoom.Add(e);
            e.SetRoom(this);
        }

        if (enemiesInRoom.Count == 0)
            RoomCleared();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (activated) return;
        if (!collision.CompareTag("Player")) return;

        activated = true;

        // Unity reports destroyed enemies as null, so they are skipped.
        foreach (var enemy in enemiesInRoom)
        {
            if (enemy != null)
                enemy.Activate();
        }
    }

    public void NotifyEnemyDeath(Enemy enemy)
    {
        // Removing an enemy that is not in the list leaves the count unchanged. A count of zero
        // still re-runs RoomCleared.
        enemiesInRoom.Remove(enemy);

        if (enemiesInRoom.Count == 0)
        {
            RoomCleared();
        }
    }

    public void RoomCleared()
    {
        foreach (var door in doors)
        {
            door.gameObject.GetComponent<SpriteRenderer>().color = Color.white;
            door.gameObject.GetComponent<Collider2D>().enabled = true;
        }
    }
}
