/*
 * Holds one equipped ability as a MonoBehaviour and keeps it cast to IAbility; Use forwards to it
 * and does nothing when nothing is equipped or the cast failed.
 */
using UnityEngine;

public class AbilitySlot : MonoBehaviour {
    public MonoBehaviour currentAbility;
    private IAbility ability;

    private void Awake() {
        ability = currentAbility as IAbility;
    }

    public void Equip(MonoBehaviour newAbility) {
        currentAbility = newAbility;
        ability = currentAbility as IAbility;

        if (ability == null) {
            Debug.LogError("La habilidad equipada no implementa IAbility");
        }
    }

    public void Use() {
        ability?.UseAbility();
    }
}
