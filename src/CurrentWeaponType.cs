/// <summary>
/// The player's weapon. Melee is the sword, the weapon whose stamina regenerates and whose bar
/// fades.
/// </summary>
public enum CurrentWeaponType
{
    Melee,
    Crossbow,
    Hammer
}
