using UnityEngine;
using UnityEngine.SceneManagement;

public class RedMaskCollider : MonoBehaviour
{
   /// <summary>
   /// Only the player entering this trigger loads the win scene; enemies and projectiles are ignored.
   /// </summary>
   private void OnTriggerEnter2D(Collider2D collision) {
       if (!collision.CompareTag("Player")) return;
       SceneManager.LoadScene("YouWin");
   }
}
