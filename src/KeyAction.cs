/// <summary>
/// The bindable actions. KeyBindingManager maps each to a KeyCode.
/// </summary>
public enum KeyAction
{
    up,
    down,
    left,
    right,
    upleft,
    upright,
    downright,
    downleft,
    pass,
    skill1,
    skill2,
    skill3,
    skill4,
    submit,
    cancel
}
