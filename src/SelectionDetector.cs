/*
 * Left-clicking this collider picks its parent object as the skill controller's target.
 */
using UnityEngine;

public class SelectionDetector : MonoBehaviour
{
  public void OnMouseOver()
  {
    if (Input.GetMouseButtonDown(0)){
      SkillController.instance.ChooseTarget(gameObject.transform.parent.gameObject);
    }
  
  }

  public void OnMouseExit()
  {
  }

  public void OnMouseEnter()
  {
  }
}
