/*
 * Drives the player's movement, ability slot, dash and health through a dungeon scene built from
 * seed 7, advancing time with Engine.Run and Engine.Frame. Each test reads results back from the
 * Rigidbody2D, the transform or the hearts string, and each builds its own scene, so no state
 * carries between tests.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
    [Fact]
    public void PlayerWalksAtMoveSpeedPlusDashAndKeepsItsKnockback()
    {
        var scene = new GameScene(7);
        var body = scene.Player.GetComponent<Rigidbody2D>();
        float y = scene.Player.transform.position.y;
        Input.SetAxis("Vertical", 1);
        Engine.Run(0.5f);
        // Full vertical input gives a velocity of exactly 6 upward, which is the move speed.
        Assert.Equal(new Vector2(0, 6), body.velocity);
        // Half a second at 6 units per second is 3 units; the lower bound leaves room for a little
        // less.
        Assert.InRange(scene.Player.transform.position.y - y, 2.8f, 3f);

        scene.Player.GetComponent<TopDownPlayerController>().SetDashVelocity(new Vector2(10, 0));
        Engine.Frame();
        // Dash velocity is added on top of walking, so (0, 6) plus (10, 0) gives (10, 6).
        Assert.Equal(new Vector2(10, 6), body.velocity);

        scene.Player.GetComponent<Health>().isKnockedBack = true;
        body.velocity = new Vector2(-3, 0);
        Engine.Frame();
        // While knocked back the controller leaves the velocity alone, even though vertical input
        // is still held.
        Assert.Equal(new Vector2(-3, 0), body.velocity);
    }

    [Fact]
    public void WalkingOntoAPickupEquipsACopyAndReplacesTheOldAbility()
    {
        var scene = new GameScene(7);
        var slot = scene.Player.GetComponent<AbilitySlot>();
        var pickup = scene.Room(RoomType.Treasure).GetComponentInChildren<AbilityPickup>();
        scene.PutPlayer(pickup.transform.position);
        var first = Assert.IsType<DashAbility>(slot.currentAbility);
        // The slot holds its own instance rather than the prefab, and the pickup object is
        // destroyed after use.
        Assert.NotSame(pickup.abilityPrefab, first);
        Assert.True(pickup == null);

        Object.Instantiate(scene.Generator.treasureRoomPrefab.GetComponentInChildren<AbilityPickup>(), scene.Player.transform.position, Quaternion.identity);
        Engine.Frame();
        // Picking up a second ability destroys the one already equipped.
        Assert.True(first == null);
        Assert.IsType<DashAbility>(slot.currentAbility);

        slot.Use();
        Assert.True(((DashAbility)slot.currentAbility).IsDashing);
    }

    [Fact]
    public void EquippingANonAbilityLogsAnErrorAndUseThenDoesNothing()
    {
        var scene = new GameScene(7);
        var slot = scene.Player.GetComponent<AbilitySlot>();
        var dash = Object.Instantiate(scene.Generator.treasureRoomPrefab.GetComponentInChildren<AbilityPickup>().abilityPrefab, slot.transform);
        slot.Equip(dash);
        // Equipping a component that is not an ability writes an error to the log.
        Assert.Contains("Error", TestHelpers.Log(() => slot.Equip(scene.Player.GetComponent<TopDownPlayerController>())));
        slot.Use();
        // After the failed equip, Use does not start the dash that was equipped before it.
        Assert.False(((DashAbility)dash).IsDashing);
    }

    [Fact]
    public void DashMovesFastStopsShortOfAWallAndBlocksDamage()
    {
        var scene = new GameScene(7);
        var slot = scene.Player.GetComponent<AbilitySlot>();
        var dash = (DashAbility)Object.Instantiate(scene.Generator.treasureRoomPrefab.GetComponentInChildren<AbilityPickup>().abilityPrefab, slot.transform);
        slot.Equip(dash);
        var health = scene.Player.GetComponent<Health>();

        slot.Use();
        health.takeDamage(2, Vector2.zero);
        Engine.Run(dash.dashDuration + 0.06f);
        // Damage taken during a dash is ignored, so health stays at 10 half-hearts.
        Assert.Equal(10, health.CurrentHalfHearts);
        Assert.InRange(scene.Player.transform.position.x - 120, 2.5f, 3.1f);

        // The start room's east wall has its inner face at x 129; no door at this height.
        scene.PutPlayer(new Vector2(127, 75));
        // Waiting out the cooldown lets the second dash start.
        Engine.Run(dash.cooldown);
        slot.Use();
        Engine.Run(dash.dashDuration + 0.06f);
        // The dash stops short of the wall face at 129 instead of passing through it.
        Assert.InRange(scene.Player.transform.position.x, 128f, 128.6f + 1e-3f);
        Assert.False(dash.IsDashing);
    }

    [Fact]
    public void DamageShowsOnTheHeartsAndZeroHeartsLoses()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        health.takeDamage(3, new Vector2(121, 72));
        // 10 minus 3 leaves 7 half-hearts: three full hearts, one half and one empty.
        Assert.Equal("FFFHE", scene.HeartsShown());
        health.Heal(1);
        health.AddMaxHearts(1);
        // Healing 1 gives 8; adding a heart also fills it, so 10 of 12 shows five full and one
        // empty.
        Assert.Equal("FFFFFE", scene.HeartsShown());

        // Waiting clears the invulnerability left by the first hit.
        Engine.Run(0.5f);
        health.takeDamage(10, Vector2.zero);
        Engine.Frame();
        Assert.Equal("YouLose", SceneManager.GetActiveScene().name);
        // At zero hearts the YouLose scene loads and the player object is destroyed.
        Assert.True(scene.Player == null);
    }

    [Fact]
    public void InvulnerabilityBlocksASecondHitAndKnockbackStopsAtAWall()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        // Two units right of the start room's west wall (inner face at x 111), away from its door.
        scene.PutPlayer(new Vector2(113, 75));
        health.takeDamage(1, new Vector2(114, 75));
        health.takeDamage(1, new Vector2(114, 75));
        // The second hit lands during invulnerability, so only one half-heart is lost.
        Assert.Equal(9, health.CurrentHalfHearts);
        Engine.Run(health.invulnerabilityDuration + 0.06f);
        health.takeDamage(1, new Vector2(114, 75));
        Assert.Equal(8, health.CurrentHalfHearts);

        Engine.Run(0.5f);
        health.takeDamage(1, new Vector2(114, 75));
        Engine.Run(0.5f);
        // A hit from the right pushes the player left, and the wall at 111 stops it; knockback has
        // ended by then.
        Assert.InRange(scene.Player.transform.position.x, 111.4f - 1e-3f, 112f);
        Assert.False(health.isKnockedBack);
    }

    [Fact]
    public void MaxHeartsKeepOneHeartAndCanRemoveHeartsRefuses()
    {
        var scene = new GameScene(7);
        var health = scene.Player.GetComponent<Health>();
        Assert.True(health.CanRemoveHearts(4));
        // The player has five hearts, and at least one must remain, so removing five is refused.
        Assert.False(health.CanRemoveHearts(5));
        health.RemoveMaxHearts(10);
        // Removing more hearts than allowed clamps to one heart, which is 2 half-hearts.
        Assert.Equal(2, health.MaxHalfHearts);
        Assert.Equal(2, health.CurrentHalfHearts);
        Assert.Equal("F", scene.HeartsShown());
        health.AddMaxHearts(3, false);
        Assert.False(health.CanRemoveHearts(1));
    }
}
