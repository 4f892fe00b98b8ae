using UnityEngine;

public class AbilityPickup : MonoBehaviour {
    public MonoBehaviour abilityPrefab;

    private void OnTriggerEnter2D(Collider2D other) {
        if (!other.CompareTag("Player")) return;

        // Buscar AbilitySlot en el player
        var slot = other.GetComponentInChildren<AbilitySlot>();
        if (slot == null) return;

        // Equipar: destruir current si existe
        if (slot.currentAbility != null) {
            // The old ability is removed before the new one is equipped, so the slot never holds
            // two abilities at once; a picked-up one goes with the child object it was cloned on.
            Destroy(slot.currentAbility.transform.parent == slot.transform ? slot.currentAbility.gameObject : slot.currentAbility);
        }

        var newAbility = Instantiate(abilityPrefab, slot.transform);
        slot.Equip(newAbility);

        // The pickup is consumed after one successful equip.
        Destroy(gameObject);
    }
}
