/*
 * Checks that the boss room's red mask wins the game only for the player, and that the menu loads
 * scenes and quits. Each test builds a fresh scene from seed 7.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SceneTests
{
    static Vector2 MaskPosition(GameScene scene) => scene.Room(RoomType.Boss).GetComponentInChildren<RedMaskCollider>().transform.position;

    [Fact]
    public void TouchingTheRedMaskWins()
    {
        var scene = new GameScene(7);
        scene.PutPlayer(MaskPosition(scene));
        // PutPlayer runs a frame, so touching the mask loads YouWin at once.
        Assert.Equal("YouWin", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheRedMaskIgnoresAnythingButThePlayer()
    {
        var scene = new GameScene(7);
        UnityEngine.Object.Instantiate(scene.EnemyProjectile, MaskPosition(scene), Quaternion.identity);
        var enemy = scene.Room(RoomType.Boss).GetComponentInChildren<ActorEnemy>();
        enemy.transform.position = MaskPosition(scene);
        Engine.Frame();
        // A projectile and an enemy on the mask leave the game in the Dungeon scene.
        Assert.Equal("Dungeon", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void MenuButtonsLoadASceneAndQuit()
    {
        var scene = new GameScene(7);
        scene.Menu.LoadScene("Menu");
        Engine.Frame();
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        // Loading another scene destroys the player.
        Assert.True(scene.Player == null);

        bool quit = false;
        Action onQuit = () => quit = true;
        Application.quitting += onQuit;
        scene.Menu.QuitGame();
        // The handler is removed before the assert so it doesn't stay attached for later tests.
        Application.quitting -= onQuit;
        Assert.True(quit);
    }
}
