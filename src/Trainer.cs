/*
 * Runs a training seat UI in which one seated character can spend gold to raise a stat or heal an
 * injury. A character arrives through AddCharacterToSeat and leaves through
 * RemoveCharacterFromSeat or CharacterRemovedByDragging, and every path ends in UpdateVisuals,
 * which redraws the seat from Character. SelectedStat is shared state: ActivateStat sets it and
 * prices the choice into GoldCost, UpdateVisuals reapplies it while a character is seated and
 * clears it when the seat is empty, and TrainCharacter spends GoldCost on it. A short cooldown
 * drops repeated train presses.
 */
using I2.Loc;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Trainer : MonoBehaviour
{
    /// <summary>
    /// Global access point; Awake assigns it to the first instance only, so later copies keep
    /// running but are not reachable through it.
    /// </summary>
    public static Trainer instance;
    public CharacterTemplate Character;
    public Transform TrainBar;

    /// <summary>
    /// Selection code: 1 STR, 2 AGI, 3 WIS, 4 VIT, 5 heal, and 0 for none, which hides the train
    /// button and blocks training.
    /// </summary>
    public int SelectedStat;
    /// <summary>
    /// Price of the current selection, set in ActivateStat and charged by TrainCharacter without
    /// checking gold again.
    /// </summary>
    public int GoldCost;

    [Header("Training UI")]
    public TextMeshProUGUI STR;
    public TextMeshProUGUI AGI;
    public TextMeshProUGUI WIS;
    public TextMeshProUGUI VIT;
    public TextMeshProUGUI Heal;

    public TextMeshProUGUI TrainButtonText;
    public TextMeshProUGUI GoldCostText;

    public TextMeshProUGUI Name;

    public Button STRButton;
    public Button AGIButton;
    public Button WISButton;
    public Button VITButton;
    public Button HealButton;

    public Button TrainButton;

    public CanvasGroup STRCanvas;
    public CanvasGroup AGICanvas;
    public CanvasGroup WISCanvas;
    public CanvasGroup VITCanvas;
    public CanvasGroup HealCanvas;


    void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of AudienceManager found!");
            return;
        }
        instance = this;
    }

    /// <summary>
    /// Clearing listeners before adding keeps each button bound to exactly one ActivateStat call,
    /// even if Start runs again.
    /// </summary>
    void Start()
    {
        STRButton.onClick.RemoveAllListeners();
        STRButton.onClick.AddListener(() => { ActivateStat(1); });
        AGIButton.onClick.RemoveAllListeners();
        AGIButton.onClick.AddListener(() => { ActivateStat(2); });
        WISButton.onClick.RemoveAllListeners();
        WISButton.onClick.AddListener(() => { ActivateStat(3); });
        VITButton.onClick.RemoveAllListeners();
        VITButton.onClick.AddListener(() => { ActivateStat(4); });
        HealButton.onClick.RemoveAllListeners();
        HealButton.onClick.AddListener(() => { ActivateStat(5); });

        UpdateVisuals();
    }

    /// <summary>
    /// Enables every stat button at a neutral alpha; UpdateVisuals then reselects any stat that was
    /// chosen before.
    /// </summary>
    public void AddCharacterToSeat(CharacterTemplate SeatedCharacter)
    {
        Character = SeatedCharacter;

        STRButton.interactable = true;
        AGIButton.interactable = true;
        WISButton.interactable = true;
        VITButton.interactable = true;
        HealButton.interactable = true;

        STRCanvas.alpha = 0.85f;
        AGICanvas.alpha = 0.85f;
        WISCanvas.alpha = 0.85f;
        VITCanvas.alpha = 0.85f;
        HealCanvas.alpha = 0.85f;

        UpdateVisuals();
    }

    /// <summary>
    /// Needs a seated Character, because the cost comes from it. All buttons are reset first, then
    /// the chosen one is highlighted and made non-interactable so it cannot be reselected.
    /// </summary>
    public void ActivateStat(int stat)
    {
        SelectedStat = stat;

        STRButton.interactable = true;
        AGIButton.interactable = true;
        WISButton.interactable = true;
        VITButton.interactable = true;
        HealButton.interactable = true;

        STRCanvas.alpha = 0.3f;
        AGICanvas.alpha = 0.3f;
        WISCanvas.alpha = 0.3f;
        VITCanvas.alpha = 0.3f;
        HealCanvas.alpha = 0.3f;

        // A value outside 1 to 5 leaves every button dimmed and the button text unchanged, yet a
        // cost is still computed and shown.
        if (stat == 1) {
            STRButton.interactable = false;
            STRCanvas.alpha = 1;
            TrainButtonText.SetText(LocalizationManager.GetTranslation("TRAINER/TRAINER_trainstr"));
        }
        else if (stat == 2) {
            AGIButton.interactable = false;
            AGICanvas.alpha = 1;
            TrainButtonText.SetText(LocalizationManager.GetTranslation("TRAINER/TRAINER_trainagi"));
        }
        else if (stat == 3) {
            WISButton.interactable = false;
            WISCanvas.alpha = 1;
            TrainButtonText.SetText(LocalizationManager.GetTranslation("TRAINER/TRAINER_trainwis"));
        }
        else if (stat == 4) {
            VITButton.interactable = false;
            VITCanvas.alpha = 1;
            TrainButtonText.SetText(LocalizationManager.GetTranslation("TRAINER/TRAINER_trainvit"));
        }
        else if (stat == 5) {
            HealButton.interactable = false;
            HealCanvas.alpha = 1;
            TrainButtonText.SetText(LocalizationManager.GetTranslation("TRAINER/TRAINER_heal"));
        }

        GoldCost = Character.CalculateTrainingCost(stat, 60);
        GoldCostText.SetText(GoldCost.ToString());

        // The train button is disabled when the player can't afford it, or when healing is picked
        // for a character with no injuries (InjuryCount 0 or below).
        if (GoldCost > ProgressManager.instance.GetGold() || (stat == 5 && Character.InjuryCount <= 0))
        {
            TrainButton.interactable = false;
        }
        else
        {
            TrainButton.interactable = true;
        }

        TrainButton.gameObject.SetActive(true);

    }

    /// <summary>
    /// With a character, fills the portrait, name, injury badge and stat texts. Without one, greys
    /// out and disables the buttons and clears the selection and all texts.
    /// </summary>
    public void UpdateVisuals()
    {
        if (Character != null)
        {
            // Passing the character to the portrait's drag handler lets it be dragged out of the
            // seat.
            TrainBar.Find("PortraitPicture").GetComponent<DragHandlerCharacter>().Character = Character;
            TrainBar.Find("PortraitPicture/Character").GetComponent<Image>().sprite = Character.Portrait;
            TrainBar.Find("PortraitPicture").gameObject.SetActive(true);
            TrainBar.Find("PortraitPicture").GetComponent<CanvasGroup>().blocksRaycasts = true;
            Name.SetText(Character.Charname);
            TrainBar.Find("PortraitPicture").GetComponent<DragHandlerCharacter>().AdjustBorders();

            if (Character.InjuryCount > 0)
            {
                TrainBar.Find("PortraitPicture/InjuryImage").gameObject.SetActive(true);
                TrainBar.Find("PortraitPicture/InjuryImage/InjuryCounter").GetComponent<TextMeshProUGUI>().text = Character.InjuryCount.ToString();
            }
            else
            {
                TrainBar.Find("PortraitPicture/InjuryImage").gameObject.SetActive(false);
            }


            // Pairs each stat label with its stat so that a single loop can set both the text and
            // the colour.
            var NameAndStatMapping = new System.Collections.Generic.Dictionary<TextMeshProUGUI, Stat>
            {
                {STR, Character.STR },
                {AGI, Character.AGI },
                {WIS, Character.WIS },
                {VIT, Character.VIT },
            };

            foreach (var pair in NameAndStatMapping)
            {
                pair.Key.SetText(pair.Value.GetValue().ToString());

                // The value is scaled to 0–1 over 0 to 10. For example, 7 gives 0.7, which is
                // above 0.5, so (0.7-0.5)*2=0.4 blends 40% of the way from yellow to green. A 3
                // gives 0.3*2=0.6, which blends from red towards yellow.
                float percentage = Mathf.Clamp(pair.Value.GetValue() / 10f, 0f, 1f);
                if (percentage > 0.5f)
                {
                    pair.Key.color = Color32.Lerp(new Color32(255, 255, 0, 255), new Color32(0, 255, 0, 255), (percentage - 0.5f) * 2);
                }
                else
                {
                    pair.Key.color = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(255, 255, 0, 255), percentage * 2);
                }
            }

            Heal.SetText(Character.InjuryCount.ToString());

            // Reselecting recomputes the cost and the affordability after any change to gold,
            // injuries or stats.
            if (SelectedStat != 0)
            {
                ActivateStat(SelectedStat);
            }

        } else {

            STRButton.interactable = false;
            AGIButton.interactable = false;
            WISButton.interactable = false;
            VITButton.interactable = false;
            HealButton.interactable = false;

            STRCanvas.alpha = 0.2f;
            AGICanvas.alpha = 0.2f;
            WISCanvas.alpha = 0.2f;
            VITCanvas.alpha = 0.2f;
            HealCanvas.alpha = 0.2f;

            // Resetting here keeps a stale selection from carrying over to the next seated
            // character.
            SelectedStat = 0;

            Name.SetText("");
            TrainBar.Find("PortraitPicture").GetComponent<DragHandlerCharacter>().Character = null;
            TrainBar.Find("PortraitPicture").gameObject.SetActive(false);

            STR.SetText("");
            AGI.SetText("");
            WIS.SetText("");
            VIT.SetText("");
            Heal.SetText("");

            TrainButton.gameObject.SetActive(false);
        }

    }

    /// <summary>
    /// Returns the character to the team first, else to the roster; if neither has room the
    /// character stays in the seat.
    /// </summary>
    public void RemoveCharacterFromSeat() {

        if (ProgressManager.instance.IsThereRoomInTeam())
        {
            ProgressManager.instance.AddToTeam(Character, 0);

        } else if (RosterManager.instance.IsThereRoom()) {
            RosterManager.instance.AddToRoster(Character);
        } else {
            UIManager.instance.ShowErrorMessage(LocalizationManager.GetTranslation("MESSAGE/MESSAGE_rosterfull"));
            return;
        }

        // Reached only when a team or roster slot accepted the character.
        Character = null;

        UpdateVisuals();
    }

    /// <summary>
    /// Unlike RemoveCharacterFromSeat, it does not place the character anywhere; it only clears the
    /// seat.
    /// </summary>
    public void CharacterRemovedByDragging()
    {
        Character = null;
        UpdateVisuals();
    }

    /// <summary>
    /// Set for 0.2 seconds after each train so that rapid clicks cannot repeat the purchase.
    /// </summary>
    private bool Cooldown;
    public void TrainCharacter()
    {
        if (Cooldown || SelectedStat == 0) { return; }

        // Selections 1 to 4 map to the GainRandomStat arguments 0 to 3; for example, AGI (2)
        // passes 1.
        if (SelectedStat < 5)
        {
            Character.GainRandomStat(1, SelectedStat - 1);
        } else if (SelectedStat == 5)
        {
            Character.HealInjury(1);
        }

        // Gold is taken after the stat change, using the cost from the last ActivateStat call.
        ProgressManager.instance.ChangeGold(-GoldCost);
        AudioManager.instance.AudioEffect("Coin");
        UpdateVisuals();
        // UpdateVisuals has already reselected the stat; this runs ActivateStat again on the
        // updated gold.
        ActivateStat(SelectedStat);

        StartCoroutine(ButtonCooldown(0.2f));
    }

    /// <summary>
    /// Returns at once if a cooldown is already running, so overlapping starts never shorten or
    /// extend it.
    /// </summary>
    public IEnumerator ButtonCooldown(float duration)
    {
        if (Cooldown) { yield break; }

        Cooldown = true;
        yield return new WaitForSeconds(duration);
        Cooldown = false;
    }
}
