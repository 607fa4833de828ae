using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The key bound to each action. SaveManager saves and loads keyDict with the preferences, and
/// InitializeKeybindings sets the defaults for a new user.
/// </summary>
public static class KeyBindingManager
{
    public static Dictionary<KeyAction, KeyCode> keyDict = new Dictionary<KeyAction, KeyCode>();

    /// <summary>
    /// Default bindings, the same keys as InputManager: the eight directions on the keys around S,
    /// Space to submit, Escape to cancel, 1 to 4 for the skills and P to pass.
    /// </summary>
    public static void InitializeKeybindings()
    {
        keyDict = new Dictionary<KeyAction, KeyCode>();

        keyDict[KeyAction.upleft] = KeyCode.Q;
        keyDict[KeyAction.up] = KeyCode.W;
        keyDict[KeyAction.upright] = KeyCode.E;
        keyDict[KeyAction.right] = KeyCode.D;
        keyDict[KeyAction.downright] = KeyCode.C;
        keyDict[KeyAction.down] = KeyCode.S;
        keyDict[KeyAction.downleft] = KeyCode.Z;
        keyDict[KeyAction.left] = KeyCode.A;
        keyDict[KeyAction.submit] = KeyCode.Space;
        keyDict[KeyAction.cancel] = KeyCode.Escape;
        keyDict[KeyAction.skill1] = KeyCode.Alpha1;
        keyDict[KeyAction.skill2] = KeyCode.Alpha2;
        keyDict[KeyAction.skill3] = KeyCode.Alpha3;
        keyDict[KeyAction.skill4] = KeyCode.Alpha4;
        keyDict[KeyAction.pass] = KeyCode.P;
    }

    /// <summary>
    /// True on the frame the key bound to the action is pressed.
    /// </summary>
    public static bool GetKeyDown(KeyAction key)
    {
        return Input.GetKeyDown(keyDict[key]);
    }
}
