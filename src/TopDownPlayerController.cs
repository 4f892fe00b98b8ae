/*
 * Update reads raw axis input and normalizes it so diagonal movement is not faster. FixedUpdate
 * sets the velocity to input times moveSpeed plus any dash velocity set from elsewhere. It skips
 * this while Health reports knockback.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class TopDownPlayerController : MonoBehaviour
{
    public float moveSpeed = 6f;
    private Rigidbody2D rb;
    private Vector2 input;

    private Vector2 dashVelocity;
    private Health health;

    public void SetDashVelocity(Vector2 v) { dashVelocity = v; }

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        rb.gravityScale = 0f;
        rb.freezeRotation = true;
        rb.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        health = GetComponent<Health>();
    }

    void Update()
    {
        input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
    }

    void FixedUpdate()
    {
        if (health != null && health.isKnockedBack)
        {
            // Returning early leaves the knockback velocity unchanged.
            return;
        }

        rb.velocity = input * moveSpeed + dashVelocity;
    }
}
