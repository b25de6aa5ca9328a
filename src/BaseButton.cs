using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the menu's buttons. The event system calls OnPointerUp on release, and subclasses
/// override it to act.
/// </summary>
public class BaseButton : MonoBehaviour, IPointerUpHandler
{
    public virtual void Awake()
    {
    }

    public virtual void OnPointerUp(PointerEventData eventData)
    {
    }
}
