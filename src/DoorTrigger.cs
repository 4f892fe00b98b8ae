/*
 * A door trigger that, once Configure has supplied the generator, the owning room and the
 * direction, asks the generator to move the player into the neighbouring room; before Configure it
 * ignores everything.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class DoorTrigger : MonoBehaviour {
    private DungeonGenerator generator;
    private RoomView room;
    private Vector2Int dir;

    public void Configure(DungeonGenerator gen, RoomView ownerRoom, Vector2Int direction) {
        generator = gen;
        room = ownerRoom;
        dir = direction;
    }

    private void Reset() {
        // Reset runs when the component is added or reset in the editor, so the collider starts
        // out as a trigger.
        GetComponent<Collider2D>().isTrigger = true;
    }

    private void OnTriggerEnter2D(Collider2D other) {
        if (generator == null || room == null) return;
        if (!other.CompareTag("Player")) return;

        // bloqueo global (primero)
        if (!generator.CanUseDoors())
            return;

        generator.TryMoveToNeighbor(room.gridPos, dir);
    }
}
