/*
 * Tints each graphic in Targets to NewColor while the pointer is over this object and restores a
 * remembered color when it leaves.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ChangeColorOnSelect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Color _oldColor;

    public MaskableGraphic[] Targets;

    public Color NewColor;

    private void Awake()
    {
        // Only the first target's color is stored. On exit every target gets that color, so
        // targets that started with different colors all end up matching the first.
        if (Targets.Length > 0)
            _oldColor = Targets[0].color;

    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        foreach (MaskableGraphic graphic in Targets)
        {
            graphic.color = NewColor;
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        foreach (MaskableGraphic graphic in Targets)
        {
            graphic.color = _oldColor;
        }
    }
}
