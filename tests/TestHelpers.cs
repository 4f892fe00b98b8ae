using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's world is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestHelpers
{
    public static RoomView Room(this GameScene scene, int x, int y) => scene.Rooms().Single(r => r.gridPos == new Vector2Int(x, y));
    public static RoomView Room(this GameScene scene, RoomType type) => scene.Rooms().Single(r => r.roomType == type);

    /// <summary>Puts the player there and runs a frame, so the room it stands in notices it.</summary>
    public static void PutPlayer(this GameScene scene, Vector2 position)
    {
        scene.Player.transform.position = position;
        Engine.Frame();
    }

    public static (DoorTrigger door, Vector2Int dir)[] Doors(RoomView room) => new[] {
        (room.doorN, Vector2Int.up), (room.doorE, Vector2Int.right), (room.doorS, Vector2Int.down), (room.doorW, Vector2Int.left)
    };

    /// <summary>Door hops from the start room, following the open doorways.</summary>
    public static Dictionary<Vector2Int, int> DoorDistances(GameScene scene)
    {
        var distance = new Dictionary<Vector2Int, int> { [scene.Room(RoomType.Start).gridPos] = 0 };
        var queue = new Queue<Vector2Int>(distance.Keys);
        while (queue.Count > 0)
        {
            var pos = queue.Dequeue();
            foreach (var (door, dir) in Doors(scene.Rooms().Single(r => r.gridPos == pos)))
                if (door.gameObject.activeSelf && distance.TryAdd(pos + dir, distance[pos] + 1))
                    queue.Enqueue(pos + dir);
        }
        return distance;
    }

    public static void Near(Vector2 expected, Vector2 actual, float tolerance = 0.01f) =>
        Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");

    /// <summary>What the game logs while the action runs.</summary>
    public static string Log(Action action)
    {
        var original = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(original); }
        return log.ToString();
    }
}
