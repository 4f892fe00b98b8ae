/*
 * Checks the seed 7 dungeon that GameScene builds: how many rooms there are and where, whether
 * doorways match, where special rooms go, door moves and their cooldown, the camera glide, and
 * rooms locking until their enemies die. Each test builds its own scene and moves time forward
 * with Engine.Frame and Engine.Run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DungeonTests
{
    [Fact]
    public void GenerationSpawnsLinkedRoomsAndPlacesThePlayer()
    {
        // Seed 7 puts the start room at grid (6,6), which is world (120,72). East of it, at (7,6),
        // is a room with one enemy.
        var scene = new GameScene(7);
        var rooms = scene.Rooms();
        var start = scene.Room(RoomType.Start);
        var distance = TestHelpers.DoorDistances(scene);

        Assert.InRange(rooms.Length, 10, scene.Generator.targetRooms + 1);
        // Only the largest door distance is compared, so other rooms may tie with the boss room.
        Assert.Equal(distance.Values.Max(), distance[scene.Room(RoomType.Boss).gridPos]);
        foreach (var room in rooms)
        {
            // Cells are 20 by 12 units, so cell (7,6) is centred at (140,72).
            Assert.Equal(new Vector3(room.gridPos.x * 20, room.gridPos.y * 12, 0), room.transform.position);
            // A doorway is open on both sides or on neither.
            foreach (var (door, dir) in TestHelpers.Doors(room))
                if (door.gameObject.activeSelf)
                    Assert.True(TestHelpers.Doors(scene.Room(room.gridPos.x + dir.x, room.gridPos.y + dir.y)).Single(d => d.dir == dir * -1).door.gameObject.activeSelf);
        }
        Assert.Equal(start.GetPlayerSpawnWorld(), scene.Player.transform.position);
        // The camera begins on the start room's centre, (6,6) times (20,12), set back to z -10.
        Assert.Equal(new Vector3(120, 72, -10), scene.Camera.transform.position);

        var layout = rooms.Select(r => $"{r.gridPos} {r.roomType}").ToList();
        // Building again must give the same layout and leave no old rooms under roomsParent.
        scene.Generator.GenerateAndBuild();
        Assert.Equal(layout, scene.Rooms().Select(r => $"{r.gridPos} {r.roomType}"));
        Assert.Equal(layout.Count, scene.Generator.roomsParent.childCount);
    }

    [Fact]
    public void SpecialRoomsFollowTheirRulesAndTheSecretRoomHasNoDoors()
    {
        var scene = new GameScene(7);
        var distance = TestHelpers.DoorDistances(scene);
        int Links(RoomView room) => TestHelpers.Doors(room).Count(d => d.door.gameObject.activeSelf);
        // A dead end (one open door) is worth 1000, and distance breaks ties. For the shop, two or
        // fewer doors are worth 1000, less the gap from distance 4. A dead end at distance 6
        // scores 1006 as treasure and 998 as a shop.
        int TreasureScore(RoomView room) => (Links(room) == 1 ? 1000 : 0) + distance[room.gridPos];
        int ShopScore(RoomView room) => (Links(room) <= 2 ? 1000 : 0) - Mathf.Abs(distance[room.gridPos] - 4);
        var normals = scene.Rooms().Where(r => r.roomType == RoomType.Normal).ToList();

        var treasure = scene.Room(RoomType.Treasure);
        var shop = scene.Room(RoomType.Shop);
        Assert.All(normals.Append(shop), r => Assert.True(TreasureScore(treasure) >= TreasureScore(r)));
        Assert.All(normals, r => Assert.True(ShopScore(shop) >= ShopScore(r)));

        var secret = scene.Room(RoomType.Secret);
        Assert.All(TestHelpers.Doors(secret), d => Assert.False(d.door.gameObject.activeSelf));
        // All of its doors stay closed, yet two or three of its door directions lead to an
        // existing room.
        Assert.InRange(TestHelpers.Doors(secret).Count(d => scene.Rooms().Any(r => r.gridPos == secret.gridPos + d.dir)), 2, 3);
    }

    [Fact]
    public void WalkingIntoADoorEntersTheNextRoomFromThatSide()
    {
        var scene = new GameScene(7);
        Input.SetAxis("Horizontal", 1);
        // Holding right walks the player east. The loop stops on the first frame the player is
        // outside the start room, or after 100 frames.
        for (int i = 0; i < 100 && scene.RoomAt(scene.Player.transform.position).roomType == RoomType.Start; i++)
            Engine.Frame();

        Assert.Equal(new Vector2Int(7, 6), scene.RoomAt(scene.Player.transform.position).gridPos);
        // The player arrives at x 133.5, which is 6.5 units from the new centre at 140 on the side
        // it came in.
        TestHelpers.Near(new Vector2(140 - 6.5f, 72), scene.Player.transform.position);
        Assert.False(scene.Generator.CanUseDoors());
        Engine.Run(1);
        Assert.Equal(new Vector3(140, 72, -10), scene.Camera.transform.position);
    }

    [Fact]
    public void DoorsAreRefusedDuringTheCooldownAndUnconfiguredDoorsIgnored()
    {
        var scene = new GameScene(7);
        // A second move right after the first is refused. It works again once doorCooldown has
        // passed.
        Assert.True(scene.Generator.TryMoveToNeighbor(new Vector2Int(6, 6), Vector2Int.right));
        Assert.False(scene.Generator.TryMoveToNeighbor(new Vector2Int(7, 6), Vector2Int.left));
        Engine.Run(scene.Generator.doorCooldown);
        Assert.True(scene.Generator.TryMoveToNeighbor(new Vector2Int(7, 6), Vector2Int.left));
        Engine.Run(scene.Generator.doorCooldown);

        // A loose copy of a door at the origin belongs to no room. Touching it must log nothing
        // and leave the player where it was put.
        var loose = Object.Instantiate(scene.Generator.startRoomPrefab.doorE, new Vector3(0, 0, 0), Quaternion.identity);
        Assert.Empty(TestHelpers.Log(() => scene.PutPlayer(loose.transform.position)));
        Assert.Equal(new Vector3(0, 0, 0), scene.Player.transform.position);
    }

    [Fact]
    public void CameraGlidesToTheNewRoomKeepingItsDepthOrSnapsWithoutSmoothing()
    {
        var scene = new GameScene(7);
        scene.Generator.TryMoveToNeighbor(new Vector2Int(6, 6), Vector2Int.right);
        Engine.Frame();
        // One frame into the glide, the camera sits strictly between the two room centres, x 120
        // and 140.
        Assert.InRange(scene.Camera.transform.position.x, 120.1f, 139.9f);
        Engine.Run(1);
        Assert.Equal(new Vector3(140, 72, -10), scene.Camera.transform.position);

        // With smoothTime 0 the camera must arrive in the very next frame.
        scene.Camera.smoothTime = 0;
        Engine.Run(scene.Generator.doorCooldown);
        scene.Generator.TryMoveToNeighbor(new Vector2Int(7, 6), Vector2Int.left);
        Engine.Frame();
        Assert.Equal(new Vector3(120, 72, -10), scene.Camera.transform.position);
    }

    [Fact]
    public void RoomStaysLockedUntilItsLastEnemyDies()
    {
        var scene = new GameScene(7);
        var room = scene.Room(7, 6).GetComponent<RoomTrigger>();
        var enemy = Assert.Single(room.enemiesInRoom);
        void AssertDoors(Color color, bool open) => Assert.All(room.doors, d => {
            Assert.Equal(color, d.GetComponent<SpriteRenderer>().color);
            Assert.Equal(open, d.GetComponent<Collider2D>().enabled);
        });
        // Until the player enters, the doors are red with their colliders off and the enemy is
        // inactive.
        AssertDoors(Color.red, false);
        Assert.False(enemy.isActive);

        scene.PutPlayer(room.transform.position);
        Assert.True(enemy.isActive);
        // Damage equal to its remaining half hearts kills the enemy. One frame later the list is
        // empty and the doors are white with their colliders on.
        enemy.takeDamage(enemy.CurrentHalfHearts, enemy.transform.position);
        Engine.Frame();
        Assert.Empty(room.enemiesInRoom);
        AssertDoors(Color.white, true);
        Assert.All(scene.Room(RoomType.Start).GetComponent<RoomTrigger>().doors, d => Assert.True(d.GetComponent<Collider2D>().enabled));
    }
}
