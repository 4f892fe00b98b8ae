using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    [Fact]
    public void GenerationSpawnsLinkedRoomsAndPlacesThePlayer()
    {
        var scene = new GameScene(7);
        var rooms = scene.Rooms();
        var start = scene.Room(RoomType.Start);
        var distance = TestHelpers.DoorDistances(scene);

        Assert.InRange(rooms.Length, 10, scene.Generator.targetRooms + 1);
        Assert.Equal(distance.Values.Max(), distance[scene.Room(RoomType.Boss).gridPos]);
        foreach (var room in rooms)
        {
            Assert.Equal(new Vector3(room.gridPos.x * 20, room.gridPos.y * 12, 0), room.transform.position);
            // A doorway is open on both sides or on neither.
            foreach (var (door, dir) in TestHelpers.Doors(room))
                if (door.gameObject.activeSelf)
                    Assert.True(TestHelpers.Doors(scene.Room(room.gridPos.x + dir.x, room.gridPos.y + dir.y)).Single(d => d.dir == dir * -1).door.gameObject.activeSelf);
        }
        Assert.Equal(start.GetPlayerSpawnWorld(), scene.Player.transform.position);
        Assert.Equal(new Vector3(120, 72, -10), scene.Camera.transform.position);

        var layout = rooms.Select(r => $"{r.gridPos} {r.roomType}").ToList();
        scene.Generator.GenerateAndBuild();
        Assert.Equal(layout, scene.Rooms().Select(r => $"{r.gridPos} {r.roomType}"));
        Assert.Equal(layout.Count, scene.Generator.roomsParent.childCount);
    }
}
