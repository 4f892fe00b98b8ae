/*
 * A player dash. UseAbility starts a coroutine that drives the parent controller's dash velocity
 * for dashDuration seconds, then holds canDash false for cooldown seconds. Each frame a raycast
 * against wallMask looks one step ahead and halts the dash at a wall, and a collision with a wall
 * layer also ends it early. IsDashing exposes the dash state.
 */
using System.Collections;
using UnityEngine;
using static Health;

public class DashAbility : MonoBehaviour, IAbility, IDashState 
{
    [Header("Refs")]
    public Rigidbody2D rb;
    public TopDownPlayerController movement;
    public LayerMask wallMask;

    [Header("Dash")]
    public float dashSpeed = 18f;
    public float dashDuration = 0.15f;
    public float cooldown = 0.4f;
    public float skin = 0.03f;

    bool canDash = true;
    bool isDashing;
    Vector2 lastMoveDir = Vector2.right;
    
    public bool IsDashing => isDashing;
    
    private void Awake() {
        if (rb == null) rb = GetComponentInParent<Rigidbody2D>();
        if (movement == null) movement = GetComponentInParent<TopDownPlayerController>();

        if (movement == null)
            Debug.LogError("DashAbility: No encontre TopDownPlayerController en el padre");
    }
    
    private void Update() {
        var input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
        // Tiny stick input is ignored, so lastMoveDir keeps the last real direction, which is used
        // when a dash starts with no input.
        if (input.sqrMagnitude > 0.01f) lastMoveDir = input.normalized;
    }

    public void UseAbility() {
        Debug.Log("Dash "+canDash +" "+isDashing);
        if (!canDash || isDashing) return;
        if (movement == null) return;

        var input = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical")).normalized;
        Vector2 dir = (input == Vector2.zero) ? lastMoveDir : input;

        StartCoroutine(DashRoutine(dir));
    }

    private IEnumerator DashRoutine(Vector2 dir) {
        canDash = false;
        isDashing = true;

        float endTime = Time.time + dashDuration;

        // isDashing is also cleared by OnCollisionEnter2D, which ends this loop on the next frame.
        while (Time.time < endTime && isDashing) {
            // The ray covers this frame's travel plus skin; for example, 18 speed at 0.016 s gives
            // 0.288 + 0.03 = 0.318 units.
            float dist = dashSpeed * Time.deltaTime + skin;
            var hit = Physics2D.Raycast(rb.position, dir, dist, wallMask);

            if (hit.collider != null) {
                // frenamos antes de la pared
                rb.position = hit.point - dir * skin;
                movement.SetDashVelocity(Vector2.zero);
                break;
            }

            movement.SetDashVelocity(dir * dashSpeed);
            yield return null;
        }

        movement.SetDashVelocity(Vector2.zero);
        isDashing = false;

        yield return new WaitForSeconds(cooldown);
        canDash = true;
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (!isDashing) return;

        // Tests the bit for the collider's layer against the mask; layer 8, for example, tests bit
        // value 256.
        if (((1 << collision.gameObject.layer) & wallMask.value) != 0) {
            isDashing = false;
            if (movement != null) movement.SetDashVelocity(Vector2.zero);
        }
    }
}
