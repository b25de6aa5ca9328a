/// <summary>
/// Anything the weapons and bolts can hit and the healer can heal. Targets flagged IsBase are
/// passed through by the bolts.
/// </summary>
public interface IDamageable
{
    bool IsDead { get; }
    bool IsBase { get; }
    void TakeDamage(float damageValue, bool isCritical, bool ignoreInvul = false);
    void Heal(float healValue);
}
