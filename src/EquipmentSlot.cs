/// <summary>
/// Equipment slots; GenerateRandomEquipment iterates them in declaration order.
/// </summary>
public enum EquipmentSlot
{
    HAIR,
    BODY,
    HANDS,
    PANTS,
    BOOTS,
    WEAPON
}
