/*
 * Flies the bomb along an arc, from where it was when Init ran to a target point, over flightTime
 * seconds. On landing it damages Player-tagged colliders in hitMask within explosionRadius, spawns
 * an effect and destroys itself. Update does nothing until one of the Init overloads has run.
 */
using UnityEngine;

public class JokerBomb : MonoBehaviour
{
    [Header("Arc")]
    public float flightTime = 0.8f;
    public float arcHeight = 2f;

    [Header("Explosion")]
    public float explosionRadius = 1.2f;
    public int damageHalfHearts = 2;

    public LayerMask hitMask;
    public GameObject explosionEffect;

    private Vector2 startPos;
    private Vector2 endPos;
    private float t;
    private bool inited;

    public void Init(Vector2 endPosition)
    {
        startPos = transform.position;
        endPos = endPosition;
        t = 0f;
        inited = true;
    }

    public void Init(Vector2 dir, float distance)
    {
        dir = dir.normalized;
        // This overload turns a direction and distance into a target point. For example, dir (3,4)
        // with distance 2 gives an offset of (1.2,1.6).
        Init((Vector2)transform.position + dir * distance);
    }

    private void Update()
    {
        if (!inited) return;
        // The Max guard keeps a zero or negative flightTime from dividing by zero by treating it
        // as 0.01 seconds.
        t += Time.deltaTime / Mathf.Max(0.01f, flightTime);
        float clampedT = Mathf.Clamp01(t);

        // linear horizontal travel + parabolic height
        Vector2 pos = Vector2.Lerp(startPos, endPos, clampedT);
        // At t 0.5 the factor is 4*0.5*0.5 = 1, so the bomb is at its full arcHeight above the
        // straight line. At t 0 and t 1 it is back on the line.
        float parabola = 4f * clampedT * (1f - clampedT); // 0..1..0
        pos.y += parabola * arcHeight;

        transform.position = pos;

        if (clampedT >= 1f)
        {
            Explode();
        }
    }

    private void Explode()
    {
        // damage
        foreach (var col in Physics2D.OverlapCircleAll(transform.position, explosionRadius, hitMask))
        {
            if (!col.CompareTag("Player")) continue;
            var hp = col.GetComponent<Health>();
            if (hp != null)
            {
                hp.takeDamage(damageHalfHearts, transform.position);
            }
        }


        Instantiate(explosionEffect, transform.position, Quaternion.identity);


        Destroy(gameObject);
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, explosionRadius);
    }
}
