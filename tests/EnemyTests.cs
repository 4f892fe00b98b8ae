/*
 * Tests enemies and projectiles in the seed 7 dungeon: shots from both sides and how long they
 * last, walls, the boss's chase and its two attacks, the moves and piano drop of the enemy east of
 * the start room, the piano explosion and the bomb's arc. Fire spawns a projectile prefab and sets
 * its direction with Init. Each test checks results after a set number of frames or seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EnemyTests
{
    static Projectile Fire(GameObject prefab, Vector2 from, Vector2 dir)
    {
        var shot = Object.Instantiate(prefab, from, Quaternion.identity).GetComponent<Projectile>();
        shot.Init(dir);
        return shot;
    }

    [Fact]
    public void ProjectilesHurtTheOtherSideAndEndAfterTheirLifetime()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        // This enemy shot starts 3 units east of the start room's centre and flies west.
        var hit = Fire(scene.EnemyProjectile, new Vector2(123, 72), new Vector2(-1, 0));
        var enemy = scene.Room(7, 6).GetComponentInChildren<ElLocoEnemy>();
        var kill = Fire(scene.PlayerProjectile, (Vector2)enemy.transform.position - new Vector2(2, 0), Vector2.right);
        Engine.Run(0.5f);
        // The player loses one of 10 half hearts, leaving 9. Both shots and the enemy are
        // destroyed, and destroyed objects compare equal to null.
        Assert.Equal(9, health.CurrentHalfHearts);
        Assert.True(hit == null && kill == null && enemy == null);

        // This shot hits nothing. It must still exist at 2.9 seconds and be gone by 3.1, so its
        // lifetime falls between the two.
        var stray = Fire(scene.EnemyProjectile, new Vector2(-500, -500), new Vector2(-1, 0));
        Engine.Run(2.9f);
        Assert.False(stray == null);
        Engine.Run(0.2f);
        Assert.True(stray == null);
    }

    [Fact]
    public void WallsStopProjectilesOfBothSides()
    {
        var scene = new GameScene(7);
        // Toward the start room's east wall, three units above its door.
        var shots = new[] { scene.EnemyProjectile, scene.PlayerProjectile }.Select(p => Fire(p, new Vector2(120, 75), Vector2.right)).ToList();
        Engine.Run(1.5f);
        Assert.All(shots, shot => Assert.True(shot == null));
        // Neither shot reaches anyone, so the player keeps all 10 half hearts.
        Assert.Equal(10, scene.Player.GetComponent<Health>().CurrentHalfHearts);
    }

    [Fact]
    public void EnemyChasesOnceWokenStopsNearAndDiesWithoutLosingTheGame()
    {
        var scene = new GameScene(7);
        var room = scene.Room(RoomType.Boss);
        var boss = room.GetComponentInChildren<ActorEnemy>();
        var body = boss.GetComponent<Rigidbody2D>();
        Engine.Frame();
        // While the player is away, the boss stays still.
        Assert.Equal(Vector2.zero, body.velocity);

        // A player 6 units west of the boss room's centre wakes the boss. Half a second later it
        // heads straight at the player at EnemyStats.Speed.
        scene.PutPlayer(room.transform.position - new Vector3(6, 0, 0));
        Engine.Run(0.5f);
        Vector2 toPlayer = scene.Player.transform.position - boss.transform.position;
        TestHelpers.Near(toPlayer.normalized * boss.EnemyStats.Speed, body.velocity);

        scene.PutPlayer((Vector2)boss.transform.position + new Vector2(-3, 0));
        Engine.Frame();
        // At 3 units away it stops.
        Assert.Equal(Vector2.zero, body.velocity);

        boss.takeDamage(boss.CurrentHalfHearts, Vector2.zero);
        Engine.Frame();
        Assert.True(boss == null);
        Assert.Empty(room.GetComponent<RoomTrigger>().enemiesInRoom);
        // After the boss dies the room's list is empty, and the active scene is still Dungeon.
        Assert.Equal("Dungeon", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void RangedEnemyShootsAtThePlayerOnlyWhileAbleToAttack()
    {
        var scene = new GameScene(7);
        var room = scene.Room(RoomType.Boss);
        var boss = room.GetComponentInChildren<ActorEnemy>();
        scene.PutPlayer(room.transform.position - new Vector3(6, 0, 0));
        // Putting the player in range makes the boss fire exactly one shot right away, from
        // firePoint at the player at speed 8.
        var shot = Assert.Single(Object.FindObjectsOfType<Projectile>());
        Vector2 aim = scene.Player.transform.position - boss.firePoint.position;
        TestHelpers.Near(aim.normalized * 8, shot.GetComponent<Rigidbody2D>().velocity);

        boss.canAttack = false;
        // With canAttack false, after 1.5 seconds the first shot is gone and no new one has been
        // fired.
        Engine.Run(1.5f);
        Assert.Empty(Object.FindObjectsOfType<Projectile>());
    }

    [Fact]
    public void BossFiresARingOrASpecialShotEveryTimerPeriod()
    {
        var scene = new GameScene(7);
        var room = scene.Room(RoomType.Boss);
        var boss = room.GetComponentInChildren<ActorEnemy>();
        // With aimed shots turned off, only the timed attack is left. Nothing may appear before
        // bulletHellAttackTimer. Then there is either one shot with the boss projectile's stats,
        // or a ring of bullets shots with that many distinct velocities.
        boss.canAttack = false;
        scene.PutPlayer(room.transform.position - new Vector3(6, 0, 0));
        Engine.Run(boss.bulletHellAttackTimer - 0.1f);
        Assert.Empty(Object.FindObjectsOfType<Projectile>());

        Engine.Run(0.1f);
        var shots = Object.FindObjectsOfType<Projectile>();
        if (shots.Length == 1)
            Assert.Same(scene.BossProjectile.GetComponent<Projectile>().ProjectileStats, shots[0].ProjectileStats);
        else
            Assert.Equal(boss.bullets, shots.Select(s => s.GetComponent<Rigidbody2D>().velocity.ToString()).Distinct().Count());
    }

    [Fact]
    public void ElLocoZigzagsDashesJumpsBackAndDropsItsPianoUntilItDies()
    {
        var scene = new GameScene(7);
        var room = scene.Room(7, 6);
        var loco = room.GetComponentInChildren<ElLocoEnemy>();
        var body = loco.GetComponent<Rigidbody2D>();
        scene.PutPlayer(room.transform.position);
        bool zigzag = false, dashed = false, jumpedBack = false;
        DestroyPiano piano = null;
        // Each frame compares the velocity with the direction to the player measured just before
        // it. A zigzag is a speed of at most EnemyStats.Speed pointing off that direction. A dash
        // is exactly dashSpeed. A back jump is backJumpForce pointing straight away from the
        // player.
        for (int i = 0; i < 500 && piano == null; i++)
        {
            Vector2 toPlayer = (scene.Player.transform.position - loco.transform.position).normalized;
            Engine.Frame();
            Vector2 v = body.velocity;
            zigzag |= v.magnitude > 0.1f && v.magnitude < loco.EnemyStats.Speed + 0.01f && (v.normalized - toPlayer).magnitude > 0.1f;
            dashed |= System.Math.Abs(v.magnitude - loco.dashSpeed) < 0.01f;
            jumpedBack |= (v.normalized + toPlayer).magnitude < 0.01f && System.Math.Abs(v.magnitude - loco.backJumpForce) < 0.01f;
            piano = Object.FindObjectsOfType<DestroyPiano>().FirstOrDefault();
        }
        Assert.True(zigzag && dashed && jumpedBack);
        Assert.NotNull(piano);
        Assert.Equal(scene.Player.transform.position, piano.transform.position);

        // The piano is gone after 1.1 seconds, and no new one appears until
        // SpecialAttackCooldownTime has passed.
        Engine.Run(1.1f);
        Assert.True(piano == null);
        Engine.Run(loco.SpecialAttackCooldownTime - 1.1f);
        Assert.Empty(Object.FindObjectsOfType<DestroyPiano>());

        loco.takeDamage(loco.CurrentHalfHearts, Vector2.zero);
        // A dead enemy must drop no piano during the next 400 frames.
        for (int i = 0; i < 400; i++, Engine.Frame())
            Assert.Empty(Object.FindObjectsOfType<DestroyPiano>());
    }

    [Fact]
    public void PianoExplodesOnThePlayerWithTwoHeartsOfDamageAndKnockback()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        var piano = Object.Instantiate(scene.Piano, new Vector3(121, 72, 0), Quaternion.identity);
        Engine.Run(piano.GetComponent<PianoFall>().fallTime + 0.1f);
        Assert.True(piano == null);
        // The piano takes two hearts, from 10 half hearts down to 6, and knocks the player west
        // past x 120. The explosion appears 0.8 below the piano at 1.5 times its scale.
        Assert.Equal(6, health.CurrentHalfHearts);
        Assert.True(scene.Player.transform.position.x < 120);
        var effect = Object.FindObjectsOfType<Transform>().Single(t => t.name == "Explosion(Clone)");
        Assert.Equal(new Vector3(121, 71.2f, 0), effect.position);
        Assert.Equal(Vector3.one * 1.5f, effect.localScale);
    }

    [Fact]
    public void JokerBombArcsToItsLandingPointAndHurtsThePlayerThere()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        var bomb = scene.ThrowBomb(new Vector2(124, 72));
        Engine.Run(bomb.flightTime / 2);
        // Halfway through flightTime the bomb is near x 122, and the y range expects about two
        // units of rise above 72.
        Assert.InRange(bomb.transform.position.x, 121.8f, 122.2f);
        Assert.InRange(bomb.transform.position.y, 73.8f, 74.01f);
        // The player moves to the landing point before the bomb lands and loses 2 half hearts.
        scene.PutPlayer(new Vector2(124.5f, 72));
        Engine.Run(bomb.flightTime / 2);
        Assert.True(bomb == null);
        Assert.Equal(8, health.CurrentHalfHearts);
    }
}
