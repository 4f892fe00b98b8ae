using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Tracks health in half-hearts, so 2 half-hearts make one whole heart on the display.
/// </summary>
public class Health : MonoBehaviour
{
    //health
    [Header("Health")]
    public int MaxHalfHearts = 10;
    public int CurrentHalfHearts = 10;
    public LayerMask wallMask;

    //knockback
    [Header("KnockBack")]
    public float knockBackForce = 7f;
    public float knockBackDuration = 0.12f;
    public float knockBackSkin = 0.03f;

    //invulnerability frames
    [Header("I-Frames")]
    public float invulnerabilityDuration = .18f;
    public bool flashWhileInvulnerable = false;

    [Header("UI")]
    public HeartsUI heartsUI;


    //private variable
    private Rigidbody2D rb;
    public bool isKnockedBack;
    private bool isInvulnerable;

    private Coroutine knockRoutine;
    private Coroutine invulnerabilityRoutine;

    
    //intialisation
    public virtual void Awake()
    {
        // If there is no Rigidbody2D, rb stays null and takeDamage skips knockback.
        rb = GetComponent<Rigidbody2D>();   
    }

    private void Start()
    {
        if (heartsUI != null)
        {
            // Whole hearts are shown, so an odd max rounds down; for example 11 half-hearts show
            // as 5 hearts.
            heartsUI.SetMaxHearts(MaxHalfHearts / 2);
            heartsUI.SetHeartsHalf(CurrentHalfHearts);
        }
    }
    
    //damage function
    public void takeDamage(int halfHeartsDamage, Vector2 hitFrom)
    {
        //ignore damage if invulnerable or dashing
        if(isInvulnerable){ return;}
        
        // Without a component implementing IDashState, dashing never blocks damage.
        if(TryGetDashingState(out bool dashing) && dashing) {return;} //ignore when dashing

        //damage
        CurrentHalfHearts = Mathf.Max(0, CurrentHalfHearts - halfHeartsDamage);
        RefreshUI();
        // Invulnerability starts even on a lethal hit, before Death is called.
        StartInvulnerability(invulnerabilityDuration);

        //trigger death if dead
        if (CurrentHalfHearts <= 0) {Death();};

        //knockback
        if(rb != null){ StartKnockback(hitFrom);}
    }

    // ----- heal and Hearts functions -------//

    //healing health
    public void Heal(int halfHeartsHeal)
    {
        CurrentHalfHearts = Mathf.Clamp(CurrentHalfHearts + halfHeartsHeal, 0, MaxHalfHearts);
        RefreshUI();
    }

    // adding and removing Max hearts
    public void AddMaxHearts(int heartsToAdd, bool alsoHeal = true)
    {
        //how many extra points 
        int gained = heartsToAdd * 2;
        MaxHalfHearts += gained;

        //filling hearts
        if (alsoHeal) 
        {
            // Heals by the amount gained, capped at the new max; for example 7/10 plus 2 hearts
            // gives 11/14.
            CurrentHalfHearts = Mathf.Min(MaxHalfHearts, CurrentHalfHearts + gained);
        }
        RefreshUI();
    }

    public void RemoveMaxHearts(int heartsToRemove) //prevents going below 2 halfhearts (1 whole heart)
    {
        int heartsRemoval = heartsToRemove * 2;
        MaxHalfHearts = Mathf.Max(2, MaxHalfHearts - heartsRemoval);
        // Current health must never exceed the reduced max.
        CurrentHalfHearts = Mathf.Min(CurrentHalfHearts, MaxHalfHearts);
        RefreshUI();
    }
    
    // a bunch of getter functions

    public int CurrentHearts => CurrentHalfHearts / 2; 

    //used to check if player should get defeated
    public bool CanRemoveHearts(int heartsToRemove)
    {
        const int minimumHalfHearts = 2; //player must keep at least one full heart

        int newMax = MaxHalfHearts - (heartsToRemove * 2);

        //if removing too many hearts, return False
        if (newMax < minimumHalfHearts) {return false;} 
        // Also refuses when current health is one heart or less, whatever the new max would be.
        if (CurrentHalfHearts <= minimumHalfHearts) {return false;}

        return true;

    }

    //death

    public virtual void Death() 
    {
        SceneManager.LoadScene("YouLose");
    }

    public void RefreshUI()
    {
        if (heartsUI == null) { return; }

        int maxFull = MaxHalfHearts / 2;

        heartsUI.SetMaxHearts(maxFull);
        heartsUI.SetHeartsHalf(CurrentHalfHearts);
    }

    //coroutine function for knockback
    private IEnumerator KnockbackRoutine(Vector2 hitFrom)
    {
        isKnockedBack = true;                              // disable control for player movements
        rb.velocity = Vector2.zero;

        // If hitFrom equals the position, normalized gives a zero vector and the knockback does
        // not move.
        Vector2 dir = ((Vector2)transform.position - hitFrom).normalized;

        float t = 0;

        while (t < knockBackDuration)
        {
            // Distance per physics tick; with force 7 and a 0.02 tick that is 0.14 units, about 6
            // ticks over 0.12 seconds.
            float step = knockBackForce * Time.fixedDeltaTime;

            //cast a short ray to check a wall is hit
            RaycastHit2D hit = Physics2D.Raycast(rb.position, dir, step + knockBackSkin, wallMask);

            if (hit.collider != null)
            {
                //move a little in front of the hit surface so we do not pass through it
                rb.MovePosition(hit.point - dir * knockBackSkin);
                rb.velocity = Vector2.zero;
                break;
            }

            // move normally if no wall in the way
            rb.MovePosition(rb.position + dir * step);
            // Time is counted in fixed ticks, matching the WaitForFixedUpdate below.
            t += Time.fixedDeltaTime;

            yield return new WaitForFixedUpdate();

        }

        rb.velocity= Vector2.zero;
        isKnockedBack = false;                              // enable control for player movements
        knockRoutine = null;
    }


    private void StartInvulnerability(float duration)
    {
        //stopping other coroutines when called
        if (invulnerabilityRoutine != null) StopCoroutine(invulnerabilityRoutine);
        // A new hit restarts the full window instead of adding to it.
        invulnerabilityRoutine = StartCoroutine(InvulnRoutine(duration));
    }

    //coroutine function for invulnerability
    private IEnumerator InvulnRoutine(float duration)
    {
        isInvulnerable = true;

        //change visual while invulnerable for better feedback

        SpriteRenderer[] sr = null;
        if (flashWhileInvulnerable)
        {
            sr = GetComponentsInChildren<SpriteRenderer>();
        }

        float t = 0;

        while(t < duration)
        {
            //toggling the sprite renderer components
            if (sr != null)
            {
                foreach (var r in sr)
                {
                    if (flashWhileInvulnerable && sr != null)
                    {
                        r.enabled = !r.enabled;
                    }
                }
            }
            
            //wait before loop
            t += .06f;
            // Each toggle flips the sprites every 0.06 seconds, so an odd number of toggles would
            // leave them hidden.
            yield return new WaitForSeconds(.06f);
        }

        // resetting sprites that were toggled
        if (sr != null)
        {
            // Forces the sprites back on, whatever state the last toggle left.
            foreach (var r in sr){
                if (flashWhileInvulnerable && sr != null)
                {
                    r.enabled = true;
                }
            }
        }

        isInvulnerable = false;
        invulnerabilityRoutine = null;

    }

    //making call for the IDashSTate script
    private bool TryGetDashingState(out bool isDashing)
    {
        isDashing = false;

        // The dash is picked up as a child of the AbilitySlot, so children are searched too.
        var scripts = GetComponentsInChildren<MonoBehaviour>();

        foreach (var s in scripts)
        {
            // Only the first component implementing IDashState is read.
            if (s is IDashState ds)
            {
                isDashing = ds.IsDashing;
                return true;
            }
        }
        return false;
    }

    //starting and stopping Coroutines
    private void StartKnockback(Vector2 hitFrom)
    {
        if (knockRoutine != null)
        {
            StopCoroutine(knockRoutine);
        }

        knockRoutine = StartCoroutine(KnockbackRoutine(hitFrom));
    }

    //interface for dashing state
    public interface IDashState { bool IsDashing {get;} }
    
}
