/*
 * Holds the name label and portrait image that HallOfFameEntry fills.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HallOfFameUnit : MonoBehaviour
{
    public TextMeshProUGUI CharName;
    public Image CharPortrait;
}
