/*
 * When Explode runs, it finds every collider on damageLayers within radius of the piano. Only
 * those tagged Player take halfHeartDamage and get an outward impulse. It then spawns a larger,
 * lowered explosion effect and destroys the piano.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class DestroyPiano : MonoBehaviour
{
    [Header("Explosion")]
    public float radius = 2f;
    public int halfHeartDamage = 4; // 2 hearts = 4 half-hearts
    public float force = 8f;

    [Header("Layers")]
    public LayerMask damageLayers;

    [Header("Prefab")]
    public GameObject explosionPrefab;

    void Explode()
    {
        // damage + knockback
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, radius, damageLayers))
        {
            var hp = col.GetComponent<Health>();
            if (hp != null && col.CompareTag("Player"))
                hp.takeDamage(halfHeartDamage, transform.position);

            var rb = col.attachedRigidbody;
            if(rb != null && col.CompareTag("Player"))
            {
                // The direction runs from the blast centre to the player, so the impulse pushes
                // the player away. If both positions are the same, normalized gives zero and no
                // push is applied.
                Vector2 dir = (col.transform.position - transform.position).normalized;
                rb.AddForce(dir * force, ForceMode2D.Impulse);
            }
        }

        var explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        explosion.transform.localScale = Vector3.one * 1.5f;
        // The effect is placed 0.8 units below the piano's position.
        explosion.transform.position = new Vector3(explosion.transform.position.x, explosion.transform.position.y - 0.8f, explosion.transform.position.z);
        Destroy(gameObject);
    }
}
