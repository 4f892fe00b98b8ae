/*
 * A melee enemy that chases the target in a zig-zag and, once activated, runs two independent
 * coroutines. One jumps back from the target, pauses, spawns a special attack at the target's
 * position and waits out a cooldown; the other dashes toward or away from the target at random
 * intervals. The isJumpingBack and isDashing flags keep the base physics update from overriding
 * velocity while either move runs, and keep a dash from starting during the jump or during another
 * dash.
 */
using System.Collections;
using UnityEngine;

public class ElLocoEnemy : Enemy
{
    [Header("Shoot Timing")]
    public float minTimeBetweenShots = 1.5f;

    [Header("Special Attack")]
    public GameObject specialAttackPrefab;
    public float windupAfterJump = 0.15f;
    public float SpecialAttackCooldownTime = 3f;
    private bool CanUseSpecialAttack = true;

    [Header("Back Jump (before special)")]
    public float backJumpForce = 6f;
    public float backJumpDuration = 0.08f;

    [Header("ZigZag (Melee Chase)")]
    public float strafeStrength = 0.7f;
    public float strafeChangeInterval = 0.25f;
    public float strafeSmoothing = 10f;
    private float strafeSign = 1f;

    private Coroutine specialRoutine;
    private Coroutine dashRoutine;
    private bool isJumpingBack;
    private bool isDashing;

    [Header("Dash")]
    public float dashSpeed = 12f;
    public float dashDuration = 0.10f;
    public float dashCooldownMin = 0.35f;
    public float dashCooldownMax = 0.80f;
    [Range(0f, 1f)] public float dashForwardChance = 0.6f; // 1 = siempre adelante, 0 = siempre atrás
    public float minDistanceToDash = 0.6f;

    private float nextStrafeSwitchTime;
    private float strafeCurrent;

    public override void Awake()
    {
        base.Awake();
        if (rb == null) rb = GetComponent<Rigidbody2D>();
    }

    protected override void FixedUpdate()
    {
        // While either move runs, base.FixedUpdate is skipped, so the velocity set by BackJump or
        // DoDash is left alone.
        if (!isJumpingBack && !isDashing)
            base.FixedUpdate();
    }

    public override void Activate()
    {
        base.Activate();
        TryStartSpecialRoutine();
        TryStartDashRoutine();
    }

    public override void Death()
    {
        if (specialRoutine != null) StopCoroutine(specialRoutine);
        if (dashRoutine != null) StopCoroutine(dashRoutine);
        base.Death();
    }

    public override void Move()
    {
        if (target == null || !isActive)
        {
            rb.velocity = Vector2.zero;
            return;
        }
        
        if (isKnockedBack)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        Vector2 toTarget = target.position - transform.position;
        float dist = toTarget.magnitude;

        if (dist <= stopDistance)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        Vector2 dirToTarget = toTarget.normalized;
        // strafeDir is dirToTarget rotated 90 degrees counterclockwise; dirToTarget (1, 0) gives
        // (0, 1).
        Vector2 strafeDir = new Vector2(-dirToTarget.y, dirToTarget.x);

        if (Time.time >= nextStrafeSwitchTime)
        {
            // The next switch comes after 0.7 to 1.4 times strafeChangeInterval, which is 0.175 to
            // 0.35 s at the default; the new sign is random, so it can stay the same.
            nextStrafeSwitchTime = Time.time + strafeChangeInterval * Random.Range(0.7f, 1.4f);
            strafeSign = Random.value < 0.5f ? -1f : 1f;
        }

        float strafeTarget = strafeSign * strafeStrength;
        // strafeCurrent eases toward the chosen side; at a fixedDeltaTime of 0.02 and smoothing of
        // 10, it closes 20 percent of the gap each step.
        strafeCurrent = Mathf.Lerp(
            strafeCurrent,
            strafeTarget,
            Time.fixedDeltaTime * strafeSmoothing
        );

        // For example, (1, 0) plus (0, 1) * 0.7 gives (1, 0.7), which normalizes to about (0.82,
        // 0.57), so the speed stays EnemyStats.Speed.
        Vector2 finalDir = (dirToTarget + strafeDir * strafeCurrent).normalized;
        moveDir = finalDir;

        rb.velocity = finalDir * EnemyStats.Speed;
    }
    
    public void SpecialAttack()
    {
        if (specialAttackPrefab == null || target == null){
            return;
        }
        GameObject.Instantiate(specialAttackPrefab, target.position, Quaternion.identity);
    }

    void TryStartSpecialRoutine()
    {
        // Each loop clears its handle when it ends, so a later Activate can start it again, while
        // a loop that is still running is not duplicated.
        if (specialRoutine == null)
            specialRoutine = StartCoroutine(SpecialLoop());
    }

    IEnumerator SpecialLoop()
    {
        yield return new WaitForSeconds(Random.Range(0.10f, 0.30f));

        while (isActive)
        {
            yield return new WaitForSeconds(minTimeBetweenShots);

            // A skipped pass goes back to waiting minTimeBetweenShots before checking again.
            if (!isActive
                || target == null
                || isKnockedBack
                || !CanUseSpecialAttack)
                continue;
            
            // saltar hacia atrás
            yield return StartCoroutine(BackJump());

            // para mostrar que ataca
            yield return new WaitForSeconds(windupAfterJump);

            // especial
            SpecialAttack();

            // cooldown antes de volver a atacar
            yield return StartCoroutine(SpecialAttackCooldown());
        }

        specialRoutine = null;
    }

    IEnumerator SpecialAttackCooldown()
    {
        // The loop already waits through this cooldown, so the flag matters only to the loop's own
        // check.
        CanUseSpecialAttack = false;
        yield return new WaitForSeconds(SpecialAttackCooldownTime);
        CanUseSpecialAttack = true;
    }

    IEnumerator BackJump()
    {
        if (target == null) yield break;

        isJumpingBack = true;

        // The direction runs from the target to this enemy, so the impulse pushes away from the
        // target.
        Vector2 jumpDir = (transform.position - target.position).normalized;

        rb.velocity = Vector2.zero;
        rb.AddForce(jumpDir * backJumpForce, ForceMode2D.Impulse);

        yield return new WaitForSeconds(backJumpDuration);

        isJumpingBack = false;
    }
    void TryStartDashRoutine()
    {
        if (dashRoutine == null)
            dashRoutine = StartCoroutine(DashLoop());
    }

    IEnumerator DashLoop()
    {
        yield return new WaitForSeconds(Random.Range(0.10f, 0.40f));

        while (isActive)
        {
            float wait = Random.Range(dashCooldownMin, dashCooldownMax);
            yield return new WaitForSeconds(wait);

            if (!isActive || target == null || isKnockedBack || isJumpingBack || isDashing)
                continue;

            Vector2 toTarget = target.position - transform.position;
            float dist = toTarget.magnitude;
            // Targets that are too close are skipped; the second check also keeps normalized from
            // running on a near-zero vector.
            if (dist < minDistanceToDash) continue;
            if (dist < 0.0001f) continue;

            Vector2 dirToTarget = toTarget.normalized;

            // With the default of 0.6, six dashes in ten head toward the target on average.
            bool dashForward = Random.value < dashForwardChance;
            Vector2 dashDir = dashForward ? dirToTarget : -dirToTarget;

            yield return StartCoroutine(DoDash(dashDir));
        }

        dashRoutine = null;
    }

    IEnumerator DoDash(Vector2 dashDir)
    {
        isDashing = true;
        rb.velocity = Vector2.zero;

        float t = 0f;
        // Time is counted in physics steps: 0.10 s at 0.02 s per step is five steps, with the
        // velocity reapplied each step.
        while (t < dashDuration)
        {
            rb.velocity = dashDir * dashSpeed;
            t += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }

        rb.velocity = Vector2.zero;
        isDashing = false;
    }
}
