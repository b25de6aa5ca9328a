/*
 * Shows a pooled floating damage number. Setup writes the rounded amount, font, full alpha and
 * base scale, then sets color and size by popup type. It makes the text jump up with a random
 * sideways offset and punches its scale for critical and boss hits. Finally it fades the text out
 * and returns the object to the LeanPool. initialScale is read once in Awake, so a reused popup
 * resets to it instead of compounding earlier multipliers.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using Lean.Pool;

public enum DamagePopupType { Normal, Critical, Bleed, Boss }

public class DamagePopup : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI textMesh;
    [SerializeField] private CanvasGroup canvasGroup;

    private Vector3 initialScale;

    private void Awake()
    {
        initialScale = transform.localScale;
        
    }

    public void Setup(float amount, DamagePopupType type, TMP_FontAsset font)
    {
        textMesh.text = Mathf.RoundToInt(amount).ToString();
        textMesh.font = font;
        canvasGroup.alpha = 1f;
        // Reset before the switch so each type's multiplier applies to the base size, e.g.
        // Critical gives 1.8 times initialScale, not 1.8 times a prior popup's size.
        transform.localScale = initialScale;

        // Tipe göre renk ve boyut ayarı
        switch (type)
        {
            case DamagePopupType.Critical:
                textMesh.color = Color.red;
                transform.localScale = initialScale * 1.8f;
                break;
            case DamagePopupType.Bleed:
                textMesh.color = new Color(0.7f, 0f, 0f);
                transform.localScale = initialScale * 0.9f;
                break;
            case DamagePopupType.Boss:
                textMesh.color = new Color(1f, 0.6f, 0f);
                transform.localScale = initialScale * 1.5f;
                break;
            default:
                textMesh.color = Color.white;
                break;
        }

        // Sıçrayarak yukarı ve yan açılarak fırlama animasyonu
        Vector3 targetPos = transform.position + new Vector3(Random.Range(-0.7f, 0.7f), 1.5f, 0);
        transform.DOJump(targetPos, 0.5f, 1, 0.6f).SetEase(Ease.OutQuad);

        if (type == DamagePopupType.Critical || type == DamagePopupType.Boss)
        {
            transform.DOPunchScale(new Vector3(0.5f, 0.5f, 0), 0.4f, 10, 1f);
        }

        // The fade runs from 0.5 s to 0.8 s, after the 0.6 s jump and 0.4 s punch, so the despawn
        // comes once the motion is done.
        canvasGroup.DOFade(0f, 0.3f).SetDelay(0.5f).OnComplete(() =>
        {
            LeanPool.Despawn(gameObject);
        });
    }
}
