/*
 * Moves a projectile in a straight line as a kinematic body and styles it from a ProjectileStats
 * asset in Awake. Init must be called after Awake to set the velocity and start a timer that
 * destroys it after timeToBeDestroyed seconds. On trigger contact a Wall destroys it. Otherwise it
 * damages an Enemy or the Player, depending on isEnemy, and is destroyed.
 */
using System.Collections;
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public ProjectileStats ProjectileStats;
    private Vector3 direction;
    private Rigidbody2D rb;

    /// <summary>
    /// ProjectileStats must be assigned on the prefab, because Awake reads it with no null check.
    /// </summary>
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.interpolation = RigidbodyInterpolation2D.Interpolate;

        var sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.sprite = this.ProjectileStats.sprite;
            sr.color = this.ProjectileStats.spriteColor;
        }
        // A scale of 0 keeps the prefab's own scale.
        if (this.ProjectileStats.scale != 0)
        {
            this.gameObject.transform.localScale = Vector3.one * this.ProjectileStats.scale;
        }
    }

    public void Init(Vector2 dir)
    {
        direction = dir.normalized;
        rb.velocity = direction * this.ProjectileStats.speed;
        StartCoroutine(DestroyCoroutine());
    }

    private void OnDisable()
    {
        if (rb != null) rb.velocity = Vector2.zero;
    }

    IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(this.ProjectileStats.timeToBeDestroyed);
        Destroy(this.gameObject);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision != null && collision.gameObject.CompareTag("Wall"))
        {
            Destroy(this.gameObject);
            return;
        }

        // The Wall check above runs first. After it, friendly projectiles react only to
        // Enemy-tagged colliders.
        if (collision != null && !this.ProjectileStats.isEnemy && collision.gameObject.CompareTag("Enemy"))
        {
            collision.GetComponent<Enemy>().takeDamage(this.ProjectileStats.damage, this.transform.position);
            Destroy(this.gameObject);
            return;
        }
        if (collision != null && this.ProjectileStats.isEnemy && collision.CompareTag("Player"))
        {
            collision.GetComponent<Health>().takeDamage(this.ProjectileStats.damage, this.transform.position);
            Destroy(this.gameObject);
        }
    }
}
