/// <summary>
/// Anything the shared tooltip can show: UIManager asks it for its text when the tooltip opens.
/// </summary>
public interface ITooltippable
{
    string GetDescription();
}
