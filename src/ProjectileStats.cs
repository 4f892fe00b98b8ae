/*
 * Data asset that sets a projectile's damage, speed, appearance, lifetime and which side it hurts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Projectiles", menuName = "Projectiles/ProjectileStats")]
public class ProjectileStats : ScriptableObject
{
    public int damage;
    public float speed;
    public Sprite sprite;
    public float scale;
    public Color spriteColor;
    public float timeToBeDestroyed;
    public bool isEnemy;

    public GameObject projectilePrefab;
}
