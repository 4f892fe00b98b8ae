/*
 * Builds a grid dungeon and moves the player between its rooms. GenerateAndBuild clears old rooms,
 * seeds Random and carves a room graph by a random walk from the grid centre. It then marks boss,
 * treasure, shop and secret rooms, instantiates a prefab per room with doors where neighbours are
 * linked, and places the player and camera in the start room. Door triggers call
 * TryMoveToNeighbor, which teleports the player and camera and blocks door use for doorCooldown
 * seconds through the transitioning flag.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DungeonGenerator : MonoBehaviour {
    public bool randomSeed = true;
    [Header("Generation")]
    public int seed;

    public int gridSize = 13;
    public int targetRooms = 18;
    public int maxSteps = 600;

    private static readonly Vector2Int[] DIRS = {
        Vector2Int.up, Vector2Int.right, Vector2Int.down, Vector2Int.left
    };

    [Header("Room Prefabs")]
    public RoomView startRoomPrefab;
    public RoomView normalRoomPrefab;
    public RoomView bossRoomPrefab;
    public RoomView treasureRoomPrefab;
    public RoomView shopRoomPrefab;
    public RoomView secretRoomPrefab;

    [Header("Room Placement (world units)")]
    public Vector2 roomWorldSize = new Vector2(20, 12);

    [Header("References")]
    public Transform roomsParent;

    // Player & Camera (referencias)
    public Transform player;
    public RoomCameraController roomCamera;

    [Header("Door Transition")]
    public float doorCooldown = 0.25f;


    // Estado de runtime
    private bool transitioning;
    /// <summary>
    /// Both maps are keyed by grid cell and replaced on each GenerateAndBuild; spawnedRooms lacks
    /// any cell whose prefab is null.
    /// </summary>
    private Dictionary<Vector2Int, RoomNode> roomGraph;
    private Dictionary<Vector2Int, RoomView> spawnedRooms;
    private Vector2Int currentRoomPos;

    // Llamado por DoorTrigger y por el sistema de transición
    public bool CanUseDoors() => !transitioning;

    public void Start() {
        GenerateAndBuild();
    }
    [ContextMenu("Generate And Build")]
    public void GenerateAndBuild() {
        ClearExisting();

        // Seed
        Random.InitState(randomSeed ? Random.Range(int.MinValue, int.MaxValue) : seed);

        // 1) Layout en memoria
        roomGraph = GenerateLayout();

        // 2) Spawn salas (+ puertas que existen)
        spawnedRooms = BuildRooms(roomGraph);

        // 3) Player + Cámara iniciales
        var startPos = GetStartPos();
        currentRoomPos = startPos;

        if (spawnedRooms.TryGetValue(startPos, out var startView)) {
            // Spawn del player en la sala inicial
            Vector3 spawnWorld = startView.GetPlayerSpawnWorld();
            if (player != null) player.position = spawnWorld;

            // Cámara en la sala inicial
            if (roomCamera != null)
                roomCamera.SetRoomCenter(startView.transform.position);
        }
    }

    private void ClearExisting() {
        if (roomsParent == null) roomsParent = transform;

        // Iterates backwards because DestroyImmediate removes each child at once and shifts later
        // indices; it also works outside play mode from the context menu.
        for (int i = roomsParent.childCount - 1; i >= 0; i--)
            DestroyImmediate(roomsParent.GetChild(i).gameObject);
    }

    // ----------------------------
    // 1) LAYOUT (en memoria)
    // ----------------------------
    private Dictionary<Vector2Int, RoomNode> GenerateLayout() {
        var rooms = new Dictionary<Vector2Int, RoomNode>();

        var center = new Vector2Int(gridSize / 2, gridSize / 2);
        CreateRoom(rooms, center, RoomType.Start);

        var cur = center;
        int steps = 0;

        // Every attempt counts toward maxSteps, including ones that leave the grid or revisit a
        // room, so fewer than targetRooms rooms can result.
        while (rooms.Count < targetRooms && steps < maxSteps) {
            steps++;

            var dir = DIRS[Random.Range(0, DIRS.Length)];
            var next = cur + dir;

            if (!InBounds(next)) continue;

            // Revisiting an existing room still links it to the previous one, which can add loops
            // to the graph.
            if (!rooms.ContainsKey(next))
                CreateRoom(rooms, next, RoomType.Normal);

            Connect(rooms, cur, next);
            cur = next;
        }

        AssignSpecialRooms(rooms, center);
        return rooms;
    }

    private void CreateRoom(Dictionary<Vector2Int, RoomNode> rooms, Vector2Int pos, RoomType type) {
        rooms[pos] = new RoomNode { pos = pos, type = type };
    }

    private void Connect(Dictionary<Vector2Int, RoomNode> rooms, Vector2Int a, Vector2Int b) {
        rooms[a].neighbors.Add(b);
        rooms[b].neighbors.Add(a);
    }

    private bool InBounds(Vector2Int p) => p.x >= 0 && p.x < gridSize && p.y >= 0 && p.y < gridSize;

    // ----------------------------
    // 2) ASIGNACIÓN TIPOS
    // ----------------------------
    private void AssignSpecialRooms(Dictionary<Vector2Int, RoomNode> rooms, Vector2Int startPos) {
        // Each room was linked to the one before it during the walk, so the BFS reaches all of
        // them and dist has an entry for every room.
        var dist = BFS(rooms, startPos);

        // Types are changed in place on these same nodes, so the treasure and shop picks re-filter
        // this list for rooms that are still Normal.
        var normals = rooms.Values.Where(r => r.type == RoomType.Normal).ToList();

        // Boss = más lejos
        var boss = normals.OrderByDescending(r => dist[r.pos]).FirstOrDefault();
        // Boss is the Normal room with the most links between it and the start; FirstOrDefault
        // yields null only when no Normal room exists.
        if (boss != null) boss.type = RoomType.Boss;

        // Treasure = dead-end lejos
        var treasure = normals
            .Where(r => r.type == RoomType.Normal)
            .OrderByDescending(r => (r.neighbors.Count == 1 ? 1000 : 0) + dist[r.pos])
            .FirstOrDefault();
        // A dead end gets +1000, so any dead end beats any other room; for example, a dead end at
        // distance 3 scores 1003, and a corridor at distance 9 scores 9.
        if (treasure != null) treasure.type = RoomType.Treasure;

        // Shop = cerca del centro
        var shop = normals
            .Where(r => r.type == RoomType.Normal)
            .OrderByDescending(r => (r.neighbors.Count <= 2 ? 1000 : 0) - Mathf.Abs(dist[r.pos] - 4))
            .FirstOrDefault();
        // Rooms with at most two links get +1000, minus their distance from 4 steps; a two-link
        // room at distance 6 scores 998.
        if (shop != null) shop.type = RoomType.Shop;

        // The secret room is added after the BFS and gets no links, so it has no distance entry,
        // and its view is set up with no open sides.
        TryPlaceSecret(rooms);
    }

    private Dictionary<Vector2Int, int> BFS(Dictionary<Vector2Int, RoomNode> rooms, Vector2Int start) {
        var dist = new Dictionary<Vector2Int, int>();
        var q = new Queue<Vector2Int>();
        q.Enqueue(start);
        dist[start] = 0;

        while (q.Count > 0) {
            var p = q.Dequeue();
            int d = dist[p];

            foreach (var n in rooms[p].neighbors) {
                if (dist.ContainsKey(n)) continue;
                dist[n] = d + 1;
                q.Enqueue(n);
            }
        }

        return dist;
    }

    private void TryPlaceSecret(Dictionary<Vector2Int, RoomNode> rooms) {
        var best = default(Vector2Int);
        int bestScore = -1;

        // Secreta: hueco en el grid con 2-3 vecinos existentes
        for (int x = 1; x < gridSize - 1; x++) {
            // Only interior cells are scanned, so p + d never leaves the grid.
            for (int y = 1; y < gridSize - 1; y++) {
                var p = new Vector2Int(x, y);
                if (rooms.ContainsKey(p)) continue;

                int neigh = 0;
                foreach (var d in DIRS)
                    if (rooms.ContainsKey(p + d)) neigh++;

                if (neigh < 2 || neigh > 3) continue;

                // Three neighbours score 30 to 34 and always beat two, which score 20 to 24; the
                // random part only orders equal counts, and on equal scores the earlier cell is
                // kept.
                int score = neigh * 10 + Random.Range(0, 5);
                if (score > bestScore) {
                    bestScore = score;
                    best = p;
                }
            }
        }

        // bestScore stays -1 when no empty cell has two or three neighbours, and then no secret
        // room is made.
        if (bestScore >= 0)
            CreateRoom(rooms, best, RoomType.Secret);
    }

    // ----------------------------
    // 3) SPAWN SALAS + PUERTAS
    // ----------------------------
    private Dictionary<Vector2Int, RoomView> BuildRooms(Dictionary<Vector2Int, RoomNode> rooms) {
        var spawned = new Dictionary<Vector2Int, RoomView>();

        foreach (var kv in rooms) {
            var node = kv.Value;
            var prefab = PrefabFor(node.type);
            // Types without a prefab are skipped, leaving no view and no door target for that
            // cell.
            if (prefab == null) continue;

            Vector3 worldPos = GridToWorld(node.pos);
            var view = Instantiate(prefab, worldPos, Quaternion.identity, roomsParent);
            view.name = $"Room_{node.type}_{node.pos.x}_{node.pos.y}";

            // A side is open only where the graph links this room to the cell on that side.
            bool up    = node.neighbors.Contains(node.pos + Vector2Int.up);
            bool right = node.neighbors.Contains(node.pos + Vector2Int.right);
            bool down  = node.neighbors.Contains(node.pos + Vector2Int.down);
            bool left  = node.neighbors.Contains(node.pos + Vector2Int.left);

            view.Setup(this, node.pos, node.type, up, right, down, left);

            spawned[node.pos] = view;
        }

        return spawned;
    }

    private RoomView PrefabFor(RoomType type) => type switch {
        RoomType.Start    => startRoomPrefab,
        RoomType.Normal   => normalRoomPrefab,
        RoomType.Boss     => bossRoomPrefab,
        RoomType.Treasure => treasureRoomPrefab,
        RoomType.Shop     => shopRoomPrefab,
        RoomType.Secret   => secretRoomPrefab,
        _ => normalRoomPrefab
    };

    private Vector3 GridToWorld(Vector2Int gridPos) {
        // With the default size of 20 by 12, cell (6, 6) lands at (120, 72, 0).
        return new Vector3(gridPos.x * roomWorldSize.x, gridPos.y * roomWorldSize.y, 0f);
    }

    // ----------------------------
    // Transición Player + Cámara
    // ----------------------------
    private Vector2Int GetStartPos() {
        // First throws if no Start room exists; GenerateLayout always creates one at the centre.
        return roomGraph.Values.First(r => r.type == RoomType.Start).pos;
    }

    /// <summary>
    /// Llamar desde DoorTrigger cuando el player entra por una puerta.
    /// Te devuelve true si el movimiento fue válido.
    /// </summary>
    public bool TryMoveToNeighbor(Vector2Int fromRoom, Vector2Int dir) {
        if (!CanUseDoors()) return false;

        var nextPos = fromRoom + dir;

        if (spawnedRooms == null || !spawnedRooms.TryGetValue(nextPos, out var nextView))
            return false;

        // StartCoroutine runs the routine up to its first yield at once, so transitioning is
        // already true before the player is moved, and a door touched on arrival is ignored for
        // doorCooldown seconds.
        StartCoroutine(DoorTransitionRoutine());

        // Mover player a la sala destino (con offset según dirección)
        if (player != null) {
            // Si venís por la puerta derecha de la sala anterior, entrás por la izquierda, etc.
            var entryOffset = dir * -1;
            player.position = nextView.GetPlayerSpawnWorld(entryOffset);
        }

        // Mover cámara a la sala destino
        if (roomCamera != null)
            roomCamera.SetRoomCenter(nextView.transform.position);

        return true;
    }
    
    private System.Collections.IEnumerator DoorTransitionRoutine() {
        transitioning = true;

        // cooldown de puertas
        yield return new WaitForSeconds(doorCooldown);

        transitioning = false;
    }
}
