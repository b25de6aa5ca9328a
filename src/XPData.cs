/*
 * Experience and level counters with the threshold for the next level and a modifier; the reset
 * sets all four numbers back to their initializers but not lvlTextToken.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "XPData", menuName = "PlayerData/XPData")]
public class XPData : ScriptableObject
{
    public float XpToLvlUp = 5f;
    public float levelUpModifier = 1.5f;
    public float currentXp = 0f;
    public float currentLvl = 0f;

    public string lvlTextToken; //задается автоматически
    
    public void ResetToDefaults()
    {
        currentXp = 0f;
        XpToLvlUp = 5f;
        currentLvl = 0f;
        levelUpModifier = 1.5f; 
    }
}
