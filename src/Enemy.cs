using UnityEngine;

public class Enemy : Health
{
    [Header("Enemy")]
    public EnemyStats EnemyStats;
    public float stopDistance = 1f;

    [HideInInspector] public Rigidbody2D rb;
    [HideInInspector] public Transform target;
    [HideInInspector] public bool isActive;
    [HideInInspector] public Vector2 moveDir;

    private RoomTrigger room;

    public override void Awake()
    {
        base.Awake();
        rb = GetComponent<Rigidbody2D>();

        var player = GameObject.FindGameObjectWithTag("Player");
        if (player != null) target = player.transform;
    }

    public void SetRoom(RoomTrigger roomTrigger)
    {
        room = roomTrigger;
    }

    /// <summary>
    /// Wakes the enemy; RoomTrigger calls it on the player's first entry into the room.
    /// </summary>
    public virtual void Activate()
    {
        isActive = true;
    }

    protected virtual void FixedUpdate()
    {
        Move();
    }

    /// <summary>
    /// Plain chase: still while asleep, knocked back or within stopDistance, else straight at the
    /// target at EnemyStats.Speed.
    /// </summary>
    public virtual void Move()
    {
        if (target == null || !isActive || isKnockedBack)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        Vector2 toTarget = target.position - transform.position;
        if (toTarget.magnitude <= stopDistance)
        {
            rb.velocity = Vector2.zero;
            return;
        }

        moveDir = toTarget.normalized;
        rb.velocity = moveDir * EnemyStats.Speed;
    }

    /// <summary>
    /// An enemy's death tells its room and removes the enemy; unlike the player's, it loads no scene.
    /// </summary>
    public override void Death()
    {
        isActive = false;
        if (room != null) room.NotifyEnemyDeath(this);
        Destroy(gameObject);
    }
}
