using System.Collections;
using UnityEngine;

public class RangedEnemy : Enemy
{
    [Header("Ranged")]
    public GameObject projectilePrefab;
    public Transform firePoint;
    public float timeBetweenShots = 1f;
    public bool canAttack = true;

    public virtual void Start()
    {
        StartCoroutine(ShootLoop());
    }

    IEnumerator ShootLoop()
    {
        while (true)
        {
            if (isActive && canAttack && target != null)
            {
                Shoot();
                yield return new WaitForSeconds(timeBetweenShots);
            }
            else
                yield return null;
        }
    }

    public void Shoot()
    {
        GameObject projectileObject = Instantiate(
            projectilePrefab,
            firePoint.position,
            Quaternion.identity
        );

        Projectile projectile = projectileObject.GetComponent<Projectile>();

        Vector2 dir = ((Vector2)target.position - rb.position).normalized;

        projectile.Init(dir);
    }
}
