using System.Collections;
using UnityEngine;

/// <summary>
/// The example's stand-in for the piano's falling animation: when the fall is over, its animation
/// event sends "Explode", as Unity's Animator would.
/// </summary>
public class PianoFall : MonoBehaviour
{
    public float fallTime = 1f;

    void Start()
    {
        StartCoroutine(Fall());
    }

    IEnumerator Fall()
    {
        yield return new WaitForSeconds(fallTime);
        SendMessage("Explode");
    }
}
