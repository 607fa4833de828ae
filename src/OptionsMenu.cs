using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options window, its button and the tutorial screen. Kept across scenes: the options
/// button is hidden in the main menu (MainMenuScript toggles it when the menu loads) and shown
/// again when a game starts or continues.
/// </summary>
public class OptionsMenu : MonoBehaviour
{
    public static OptionsMenu instance;

    public GameObject OptionsButton;
    public GameObject OptionsWindow;
    public GameObject TutorialScreen;

    [Header("Options")]
    public Toggle BloodToggle;
    public Toggle ScreenShakeToggle;
    public Toggle TurnIndicatorsToggle;
    public Toggle SkipBattleIntroToggle;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(transform.gameObject);
        }
    }

    /// <summary>
    /// Applies the loaded preferences: the volumes go to AudioManager and the option toggles show
    /// the profile's settings.
    /// </summary>
    public void ActivatePresets()
    {
        AudioManager.instance.OptionsSetSFXVolume(ProfileManager.instance.LatestSoundVolume);
        AudioManager.instance.OptionsSetMusicVolume(ProfileManager.instance.LatestMusicVolume);

        BloodToggle.isOn = ProfileManager.instance.BloodEnabled;
        ScreenShakeToggle.isOn = ProfileManager.instance.ScreenShakeEnabled;
        TurnIndicatorsToggle.isOn = ProfileManager.instance.TurnIndicatorsEnabled;
        SkipBattleIntroToggle.isOn = ProfileManager.instance.SkipBattleIntro;
    }

    public void ToggleOptionsButtonVisibility()
    {
        OptionsButton.SetActive(!OptionsButton.activeSelf);
    }

    /// <summary>
    /// Opens or closes the options window. Closing it saves the preferences, so changed options
    /// are kept for the next start.
    /// </summary>
    public void ToggleOptionsWindow()
    {
        OptionsWindow.SetActive(!OptionsWindow.activeSelf);
        if (!OptionsWindow.activeSelf)
        {
            SaveManager.instance.SavePreferences();
        }
    }

    public void ToggleTutorialScreen()
    {
        TutorialScreen.SetActive(!TutorialScreen.activeSelf);
    }

    // Bound to the option toggles' value change.
    public void ToggleBlood(bool toggle)
    {
        ProfileManager.instance.BloodEnabled = toggle;
    }

    public void ToggleScreenShake(bool toggle)
    {
        ProfileManager.instance.ScreenShakeEnabled = toggle;
    }

    public void ToggleTurnIndicators(bool toggle)
    {
        ProfileManager.instance.TurnIndicatorsEnabled = toggle;
    }

    public void ToggleSkipBattleIntro(bool toggle)
    {
        ProfileManager.instance.SkipBattleIntro = toggle;
    }
}
