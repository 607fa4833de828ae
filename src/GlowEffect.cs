using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The glow behind a reward, coloured by the reward's rarity with the game's rarity colours.
/// </summary>
public class GlowEffect : MonoBehaviour
{
    public Image Glow;

    public void InitializeGlow(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.Common:
                Glow.color = new Color32(176, 176, 176, 255); // #B0B0B0
                break;
            case Rarity.Uncommon:
                Glow.color = new Color32(53, 186, 35, 255); // #35BA23
                break;
            case Rarity.Rare:
                Glow.color = new Color32(0, 119, 255, 255); // #0077FF
                break;
            case Rarity.Epic:
                Glow.color = new Color32(148, 0, 255, 255); // #9400FF
                break;
            case Rarity.Legendary:
                Glow.color = new Color32(255, 64, 0, 255); // #FF4000
                break;
        }
        Glow.gameObject.SetActive(true);
    }
}
