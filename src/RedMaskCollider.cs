using UnityEngine;
using UnityEngine.SceneManagement;

public class RedMaskCollider : MonoBehaviour
{
   /// <summary>
   /// Any collider entering this trigger loads the win scene; there is no tag check, so enemies or
   /// projectiles can trigger it too.
   /// </summary>
   private void OnTriggerEnter2D(Collider2D collision) {
       SceneManager.LoadScene("YouWin");
   }
}
