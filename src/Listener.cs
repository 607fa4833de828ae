/*
 * Each frame, toggles one of four GameObjects on or off when its KeyBindingManager direction (up,
 * down, left or right) is pressed.
 */
using UnityEngine;


public class Listener : MonoBehaviour
{
    public GameObject box1;
    public GameObject box2;
    public GameObject box3;
    public GameObject box4;

    private void Update()
    {
        // Each direction is checked on its own, so several boxes can flip in the same frame.
        if (KeyBindingManager.GetKeyDown(KeyAction. up))
        {
            box1.SetActive(!box1.activeSelf);
        }
        if (KeyBindingManager.GetKeyDown(KeyAction.down))
        {
            box2.SetActive(!box2.activeSelf);
        }
        if (KeyBindingManager.GetKeyDown(KeyAction.left))
        {
            box3.SetActive(!box3.activeSelf);
        }
        if (KeyBindingManager.GetKeyDown(KeyAction.right))
        {
            box4.SetActive(!box4.activeSelf);
        }
    }
}
