/*
 * A ranged enemy that, besides its base attacks, runs a looping special attack. After
 * bulletHellAttackTimer seconds it picks, with equal odds, either a ring of projectiles around the
 * fire point or one special projectile aimed at the target.
 */
using System.Collections;
using UnityEngine;

public class ActorEnemy : RangedEnemy
{

    public int bullets = 10;

    public float bulletHellAttackTimer = 0f;
    public float angleOffset = 0f;

    private Coroutine specialAttackRoutine;
    
    public bool CanUseSpecialAttack = false;

    public GameObject specialProjectile;

    public override void Start()
    {
        base.Start();
        canAttack = true;
        specialAttackRoutine = StartCoroutine(SpecialAttack());
    }

    IEnumerator SpecialAttack()
    {
        // The loop repeats by starting a fresh copy of this coroutine at the end of each pass;
        // when CanUseSpecialAttack is false on entry, the coroutine ends and no further pass is
        // scheduled.
        if(CanUseSpecialAttack){
        
            yield return new WaitForSeconds(bulletHellAttackTimer);

            // Integer Random.Range excludes the upper bound, so choice is 1 or 2.
            int choice = Random.Range(1, 3);

            if (isActive && target != null)
            {   
                if(choice == 1){
                    ShootCircle();
                }
                else
                ShootSpecialProjectile();
            }

        if (specialAttackRoutine != null)
            specialAttackRoutine = null;

            specialAttackRoutine = StartCoroutine(SpecialAttack());
        }
        
    }

    public void ShootSpecialProjectile()
    {
        GameObject projectileObject = Instantiate(
            specialProjectile,
            firePoint.position,
            Quaternion.identity
        );

        Projectile projectile = projectileObject.GetComponent<Projectile>();

        Vector2 dir = ((Vector2)target.position - rb.position).normalized;

        projectile.Init(dir);
    }

    public void ShootCircle()
    {
        angleOffset = Random.Range(0, 101);

        // Bullets are spread evenly: with 10 bullets each step is 36 degrees, starting from a
        // random whole offset of 0 to 100 degrees.
        float stepAngle = 360f / bullets;

        for (int i = 0; i < bullets; i++)
        {
            float angle = angleOffset + (stepAngle * i);
            Vector2 dir = AngleToDir(angle);
            
            GameObject projectileObject = Instantiate(
            projectilePrefab,
            firePoint.position,
            Quaternion.identity
            );

            Projectile projectile = projectileObject.GetComponent<Projectile>();

            projectile.Init(dir);
        }
    }

    Vector2 AngleToDir(float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        return new Vector2(Mathf.Cos(rad), Mathf.Sin(rad));
    }
}
