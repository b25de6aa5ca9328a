/*
 * Holds the selected weapon type and a guldanDefeted flag; the reset clears only the flag.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CurrentWeapon", menuName = "Scriptable Objects/CurrentWeapon")]
public class GameParameters : ScriptableObject
{
    public CurrentWeaponType weaponType;
    public bool guldanDefeted;
    
    public void ResetToDefaults()
    {
        guldanDefeted = false;
    }
}
