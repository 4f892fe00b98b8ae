using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays the Unity editor's part: builds the game's scene and its prefabs in code on the stand-in,
/// loads the scene and runs its first frame. The game's logic stays in src/.
/// </summary>
public class GameScene
{
    public const int PlayerLayer = 8, EnemyLayer = 9, WallLayer = 10;

    public readonly Sprite FullHeart = new Sprite { name = "full" };
    public readonly Sprite HalfHeart = new Sprite { name = "half" };
    public readonly Sprite EmptyHeart = new Sprite { name = "empty" };
    public readonly GameObject Player, PlayerProjectile, EnemyProjectile, BossProjectile, Piano, Bomb;
    public readonly DungeonGenerator Generator;
    public readonly RoomCameraController Camera;
    public readonly HeartsUI Hearts;
    public readonly SceneController Menu;

    public GameScene(int? seed)
    {
        Engine.Reset();
        var explosion = new GameObject("Explosion");
        PlayerProjectile = Projectile("PlayerShot", false, 2, 0.3f);
        EnemyProjectile = Projectile("EnemyShot", true, 1, 0.3f);
        BossProjectile = Projectile("BossShot", true, 2, 0.6f);

        Piano = new GameObject("Piano");
        Trigger(Piano, new Vector2(1.5f, 1.5f));
        var piano = Piano.AddComponent<DestroyPiano>();
        piano.damageLayers = 1 << PlayerLayer;
        piano.explosionPrefab = explosion;
        Piano.AddComponent<PianoFall>();

        Bomb = new GameObject("JokerBomb");
        var bomb = Bomb.AddComponent<JokerBomb>();
        bomb.hitMask = 1 << PlayerLayer;
        bomb.explosionEffect = explosion;

        Player = new GameObject("Player") { tag = "Player", layer = PlayerLayer };
        Body(Player, 0.8f);
        Player.AddComponent<SpriteRenderer>();
        var health = Player.AddComponent<Health>();
        health.wallMask = 1 << WallLayer;
        Player.AddComponent<TopDownPlayerController>();
        Player.AddComponent<AbilitySlot>();

        var hud = new GameObject("Hearts");
        Hearts = hud.AddComponent<HeartsUI>();
        Hearts.fullHeart = FullHeart;
        Hearts.halfHeart = HalfHeart;
        Hearts.emptyHeart = EmptyHeart;
        Hearts.hearts = Enumerable.Range(0, 8).Select(i => Child(hud, "Heart" + i, Vector2.zero).AddComponent<Image>()).ToArray();
        health.heartsUI = Hearts;

        var cameraObject = new GameObject("Camera");
        cameraObject.transform.position = new Vector3(0, 0, -10);
        Camera = cameraObject.AddComponent<RoomCameraController>();

        var dungeon = new GameObject("Dungeon");
        Generator = dungeon.AddComponent<DungeonGenerator>();
        Generator.randomSeed = seed == null;
        Generator.seed = seed ?? 0;
        Generator.player = Player.transform;
        Generator.roomCamera = Camera;
        Generator.roomsParent = dungeon.transform;
        Generator.startRoomPrefab = Room("StartRoom");
        Generator.shopRoomPrefab = Room("ShopRoom");
        Generator.secretRoomPrefab = Room("SecretRoom");

        Generator.normalRoomPrefab = Room("NormalRoom");
        var loco = Enemy<ElLocoEnemy>(Generator.normalRoomPrefab, "ElLoco", new Vector2(4, 2), 0.8f, 2.5f, 2);
        loco.specialAttackPrefab = Piano;

        Generator.bossRoomPrefab = Room("BossRoom");
        var boss = Enemy<ActorEnemy>(Generator.bossRoomPrefab, "Boss", new Vector2(4, 0), 1.5f, 1.5f, 10);
        boss.stopDistance = 4;
        boss.CanUseSpecialAttack = true;
        boss.bulletHellAttackTimer = 2.5f;
        boss.timeBetweenShots = 1.5f;
        boss.projectilePrefab = EnemyProjectile;
        boss.specialProjectile = BossProjectile;
        boss.firePoint = Child(boss.gameObject, "FirePoint", Vector2.zero).transform;
        var mask = Child(Generator.bossRoomPrefab.gameObject, "RedMask", new Vector2(-6, 3));
        Trigger(mask, new Vector2(1, 1)).AddComponent<RedMaskCollider>();
        mask.AddComponent<SpriteRenderer>().color = Color.red;

        Generator.treasureRoomPrefab = Room("TreasureRoom");
        var pickup = Child(Generator.treasureRoomPrefab.gameObject, "DashPickup", new Vector2(3, 0));
        var dash = new GameObject("Dash").AddComponent<DashAbility>();
        dash.wallMask = 1 << WallLayer;
        Trigger(pickup, new Vector2(1, 1)).AddComponent<AbilityPickup>().abilityPrefab = dash;

        var menu = new GameObject("Menu");
        Menu = menu.AddComponent<SceneController>();

        Engine.Load("Dungeon", Player, hud, cameraObject, dungeon, menu);
        Engine.Frame();
    }

    public RoomView[] Rooms() => Generator.roomsParent.GetComponentsInChildren<RoomView>();

    public RoomView RoomAt(Vector2 position)
    {
        var size = Generator.roomWorldSize;
        var grid = new Vector2Int((int)System.MathF.Round(position.x / size.x), (int)System.MathF.Round(position.y / size.y));
        return Rooms().FirstOrDefault(room => room.gridPos == grid);
    }

    /// <summary>Holds the Horizontal and Vertical axes for that long, then lets go.</summary>
    public void Hold(float horizontal, float vertical, float seconds)
    {
        Input.SetAxis("Horizontal", horizontal);
        Input.SetAxis("Vertical", vertical);
        Engine.Run(seconds);
        Input.SetAxis("Horizontal", 0);
        Input.SetAxis("Vertical", 0);
    }

    public Projectile Shoot(Vector2 direction)
    {
        var shot = Object.Instantiate(PlayerProjectile, Player.transform.position, Quaternion.identity).GetComponent<Projectile>();
        shot.Init(direction);
        return shot;
    }

    /// <summary>A joker bomb thrown from the centre of the player's room to the landing point.</summary>
    public JokerBomb ThrowBomb(Vector2 landing)
    {
        var from = RoomAt(Player.transform.position).transform.position;
        var bomb = Object.Instantiate(Bomb, from, Quaternion.identity).GetComponent<JokerBomb>();
        bomb.Init(landing);
        return bomb;
    }

    /// <summary>The hearts as the display's images show them: F full, H half, E empty.</summary>
    public string HeartsShown() =>
        string.Concat(Hearts.hearts.Where(h => h.gameObject.activeSelf).Select(h => h.sprite == FullHeart ? 'F' : h.sprite == HalfHeart ? 'H' : 'E'));

    public string Status()
    {
        string line = $"t={Time.time:0.00}";
        var room = Player != null ? RoomAt(Player.transform.position) : null;
        if (room != null)
        {
            var trigger = room.GetComponent<RoomTrigger>();
            var enemies = trigger.enemiesInRoom.Where(e => e != null).Select(e => ((Vector2)e.transform.position).ToString());
            bool open = trigger.doors.All(door => door.GetComponent<Collider2D>().enabled);
            line += $" room={room.gridPos} {room.roomType} player={(Vector2)Player.transform.position} hearts={HeartsShown()}"
                + $" doors={(open ? "open" : "locked")} enemies={enemies.Count()}{string.Concat(enemies.Select(e => " " + e))}";
        }
        return line + $" scene={SceneManager.GetActiveScene().name}";
    }

    RoomView Room(string name)
    {
        var size = Generator.roomWorldSize;
        float w = size.x / 2, h = size.y / 2;
        var room = new GameObject(name);
        var view = room.AddComponent<RoomView>();
        Trigger(room, size - new Vector2(2, 2)).AddComponent<RoomTrigger>();
        view.playerSpawn = Child(room, "Spawn", Vector2.zero).transform;
        view.wallN = Wall(room, new Vector2(0, h - 0.5f), new Vector2(size.x, 1));
        view.wallE = Wall(room, new Vector2(w - 0.5f, 0), new Vector2(1, size.y));
        view.wallS = Wall(room, new Vector2(0, 0.5f - h), new Vector2(size.x, 1));
        view.wallW = Wall(room, new Vector2(0.5f - w, 0), new Vector2(1, size.y));
        // Each door reaches half a unit past the wall's inner face, so the player touches it first.
        view.doorN = Door(room, new Vector2(0, h - 0.75f), new Vector2(2, 1.5f));
        view.doorE = Door(room, new Vector2(w - 0.75f, 0), new Vector2(1.5f, 2));
        view.doorS = Door(room, new Vector2(0, 0.75f - h), new Vector2(2, 1.5f));
        view.doorW = Door(room, new Vector2(0.75f - w, 0), new Vector2(1.5f, 2));
        return view;
    }

    static GameObject Wall(GameObject room, Vector2 position, Vector2 size)
    {
        var wall = Child(room, "Wall", position);
        wall.tag = "Wall";
        wall.layer = WallLayer;
        wall.AddComponent<BoxCollider2D>().size = size;
        return wall;
    }

    static DoorTrigger Door(GameObject room, Vector2 position, Vector2 size)
    {
        var door = Trigger(Child(room, "Door", position), size);
        door.AddComponent<SpriteRenderer>();
        return door.AddComponent<DoorTrigger>();
    }

    static T Enemy<T>(RoomView room, string name, Vector2 position, float size, float speed, int halfHearts) where T : Enemy
    {
        var enemyObject = Child(room.gameObject, name, position);
        enemyObject.tag = "Enemy";
        enemyObject.layer = EnemyLayer;
        Body(enemyObject, size).gravityScale = 0;
        var enemy = enemyObject.AddComponent<T>();
        enemy.EnemyStats = ScriptableObject.CreateInstance<EnemyStats>();
        enemy.EnemyStats.Speed = speed;
        enemy.MaxHalfHearts = enemy.CurrentHalfHearts = halfHearts;
        enemy.wallMask = 1 << WallLayer;
        return enemy;
    }

    static GameObject Projectile(string name, bool isEnemy, int damage, float scale)
    {
        var shot = Trigger(new GameObject(name), new Vector2(1, 1));
        shot.AddComponent<Rigidbody2D>();
        shot.AddComponent<SpriteRenderer>();
        var stats = ScriptableObject.CreateInstance<ProjectileStats>();
        stats.isEnemy = isEnemy;
        stats.damage = damage;
        stats.scale = scale;
        stats.speed = isEnemy ? 8 : 15;
        stats.spriteColor = isEnemy ? Color.red : Color.white;
        stats.timeToBeDestroyed = 3;
        shot.AddComponent<Projectile>().ProjectileStats = stats;
        return shot;
    }

    static GameObject Child(GameObject parent, string name, Vector2 localPosition)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        child.transform.localPosition = localPosition;
        return child;
    }

    static Rigidbody2D Body(GameObject owner, float size)
    {
        owner.AddComponent<BoxCollider2D>().size = new Vector2(size, size);
        return owner.AddComponent<Rigidbody2D>();
    }

    static GameObject Trigger(GameObject owner, Vector2 size)
    {
        var box = owner.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = size;
        return owner;
    }
}
