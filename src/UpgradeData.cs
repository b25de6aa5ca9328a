using UnityEngine;

[CreateAssetMenu(fileName = "NewUpgrade", menuName = "Upgrades/UpgradeData")]
public class UpgradeData : ScriptableObject
{
    public UpgradeType type;
    public string titleToken; // Ej: UPG_CHEST_TITLE
    public string descriptionToken; // Ej: UPG_CHEST_DESC
    public Sprite icon;
    public Sprite bg;
    /// <summary>
    /// This is inserted into the description text through its {0} placeholder.
    /// </summary>
    public float value; // Cantidad o porcentaje de la mejora
}
