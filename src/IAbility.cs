/// <summary>
/// An ability the AbilitySlot can equip and use.
/// </summary>
public interface IAbility {
    void UseAbility();
}
