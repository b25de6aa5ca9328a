/// <summary>
/// The player's weapon. Melee, the sword, must stay first: StaminaManager compares the type with 0
/// for the weapon whose stamina regenerates and whose bar fades.
/// </summary>
public enum CurrentWeaponType
{
    Melee,
    Crossbow,
    Hammer
}
