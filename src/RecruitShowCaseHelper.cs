/*
 * Hovering this element sets the UI manager's active character to whatever character the linked
 * showcase window currently shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RecruitShowCaseHelper : MonoBehaviour, IPointerEnterHandler
{
    public void OnPointerEnter(PointerEventData eventData)
    {
        UIManager.instance.ActiveCharacter = showcasewindow.CurrentlyShownCharacter;
    }

    public RecruitShowcaseWindow showcasewindow;
}
