/*
 * Shows the current I2 Localization language's native name in a TextMeshPro label, swapping to a
 * font and material able to draw that script. It also opens and closes the language pick menu with
 * a sound. SelectLanguage only reads LocalizationManager.CurrentLanguageCode, so the language must
 * already be switched before it is called. It then refreshes the label and the main menu's
 * translations, toggles the menu and empties the main menu's team name text.
 */
using UnityEngine;
using TMPro;
using I2.Loc;




public class LanguageSelector : MonoBehaviour
{

	/// <summary>
	/// Panel holding the language choices, shown and hidden by ToggleSelectMenu.
	/// </summary>
	public GameObject SelectMenu;
    public TextMeshProUGUI CurrentLanguageText;

    /// <summary>
    /// Only the EN, RU, JA, KR and CN assets are used; every Latin-script language shares EN_Font.
    /// </summary>
    public TMP_FontAsset EN_Font;
    public TMP_FontAsset RU_Font;
    public TMP_FontAsset CN_Font;
    public TMP_FontAsset KR_Font;
    public TMP_FontAsset JA_Font;
    
    /// <summary>
    /// Each material is assigned together with its font, so the label's font and material always
    /// change as a pair.
    /// </summary>
    public Material EN_Material;
    public Material RU_Material;
    public Material CN_Material;
    public Material KR_Material;
    public Material JA_Material;


    void Start()
    {
        UpdateSelectorText();
    }


    public void ToggleSelectMenu()
    {

        // The sound is picked before toggling, while activeSelf still holds the old state: an open
        // menu plays "Back" as it closes, and a closed one plays "ButtonClick" as it opens.
        if (SelectMenu.activeSelf)  AudioManager.instance.AudioEffect("Back");
		else AudioManager.instance.AudioEffect("ButtonClick");

        SelectMenu.SetActive(!SelectMenu.activeSelf);
    }


    public void UpdateSelectorText()
    {
        // Codes match exactly, so "es-ES" and "es-US" get separate labels, while an unlisted code
        // such as "es" leaves the previous font, material and text untouched.
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "en":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("English");
                break;
            // Finnish, like French, German, Spanish, Italian, Portuguese and Polish, is drawn with
            // the EN font and material.
            case "fi":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Suomi");
                break;
            case "ru":
                CurrentLanguageText.font = RU_Font;
                CurrentLanguageText.fontSharedMaterial = RU_Material;
                CurrentLanguageText.SetText("Русский");
                break;
            case "ja":
                CurrentLanguageText.font = JA_Font;
                CurrentLanguageText.fontSharedMaterial = JA_Material;
                CurrentLanguageText.SetText("日本語");
                break;
            case "fr":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Français");
                break;
            case "de":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Deutsch");
                break;
            case "ko":
                CurrentLanguageText.font = KR_Font;
                CurrentLanguageText.fontSharedMaterial = KR_Material;
                CurrentLanguageText.SetText("한국어");
                break;
            case "es-ES":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Español (España)");
                break;
            case "es-US":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Español (Latinoamérica)");
                break;
            case "it":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Italiano");
                break;
            case "pt-BR":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Português (Brasil)");
                break;
            case "zh-CN":
                CurrentLanguageText.font = CN_Font;
                CurrentLanguageText.fontSharedMaterial = CN_Material;
                CurrentLanguageText.SetText("简体中文");
                break;
            case "pl":
                CurrentLanguageText.font = EN_Font;
                CurrentLanguageText.fontSharedMaterial = EN_Material;
                CurrentLanguageText.SetText("Polski");
                break;
        }

    }

    public void SelectLanguage()
    {
        UpdateSelectorText();
      
        MainMenuScript.instance.RefreshMenuTranslations();

        // Called with the menu open, this closes it and plays "Back".
        ToggleSelectMenu();

        MainMenuScript.instance.TeamName.text = "";
    }

}
