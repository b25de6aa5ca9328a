/// <summary>
/// Upgrade assets store the value's position, so new values go at the end and none are reordered.
/// </summary>
public enum UpgradeType
{
    SwordDamage,
    SwordAttackSpeed,
    SwordSize,
    StaminaMax,
    StaminaRegen,
    ArrowDamage,
    ArrowSize,
    HammerDamage,
    HammerSize,
    HammerSpeed,
    ArrowSpeed,
    PortalHeal,
    BleedChance,
    BleedDuration,
    BleedPower,
    FreezeChance,
    FreezeDuration,
    CurseChance,
    CurseDuration,
    StunChance,
    StunDuration,
    CritChance,
    CritPower,
    CritUnlock,
    BleedUnlock,
    StunUnlock,
    FreezeUnlock,
    CurseUnlock
}
