/*
 * Mouse callbacks for a town collider, linked through Char to a character drag handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class SelectionDetectorTown : MonoBehaviour
{
  public DragHandlerCharacter Char;

  public void OnMouseOver()
  {
    if (Input.GetMouseButtonDown(0)){
      if (this.Char.Character != null){
      }
    }
  }

  public void OnMouseExit()
  {
  }

  public void OnMouseEnter()
  {
  }
}
