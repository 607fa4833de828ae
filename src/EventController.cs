/*
 * Runs town events end to end: an event and an affected character are chosen, the event panel
 * shows up to four choice buttons, a clicked choice is rolled for success, and its action codes
 * change game state and add reward slots describing each change. The event and an encoded index of
 * its character are stored in ProgressManager, so a saved event resumes with the same character.
 * Calls go PrepareEvent, StartEvent, then ChooseChoice from a button, which runs ProcessAction and
 * either starts a follow-up event or shows the leave button; CloseEvent resets the panels and
 * fields afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.SceneManagement;
using I2.Loc;

/// <summary>
/// Scene singleton holding the UI references and the per-event state its methods share: NextEvent
/// and AffectedCharacter describe the event on screen, the Choice fields hold the last rolled
/// outcome, and two flags steer chaining into a follow-up event.
/// </summary>
public class EventController : MonoBehaviour
{
	/// <summary>
	/// Set by the first controller to run Awake; later copies destroy themselves and leave this
	/// reference unchanged.
	/// </summary>
	public static EventController instance;

	/// <summary>
	/// Root panel for the whole event; StartEvent turns it on, and CloseEvent or an early exit in
	/// StartEvent turns it off.
	/// </summary>
	public Transform EventPanel;
	/// <summary>
	/// Parent for the instantiated choice buttons; DestroyChoices empties it after a pick, before a
	/// follow-up event adds new buttons.
	/// </summary>
	public Transform ChoicesPanel;
	/// <summary>
	/// The event being prepared or shown. The special and random draws in PrepareEvent and
	/// StartEvent only run while this is null, so a value left here is reused instead of drawing a
	/// new event; CloseEvent and the early exits of StartEvent clear it.
	/// </summary>
	public TownEvent NextEvent;
	/// <summary>
	/// Shows the event description and, after a pick, the result text; its CanvasGroup is faded in
	/// first by FadeInChoices, at a slower rate than the buttons.
	/// </summary>
	public TextMeshProUGUI EventText;
	public TextMeshProUGUI Title;
	/// <summary>
	/// Set fully transparent at the start of each StartEvent call.
	/// </summary>
	public CanvasGroup TextCanvas;
	/// <summary>
	/// Faded in by FadeInEventBook only when an event starts fresh; a follow-up event leaves its
	/// alpha as it is.
	/// </summary>
	public CanvasGroup BookCanvas;
	/// <summary>
	/// Character the event text and most actions target. It may come from the team, the roster, the
	/// enemy team or the dead heroes, and CheckUniqueRequirements and the RANDOMIZESKILLSENEMY
	/// action can replace it during an event.
	/// </summary>
	public CharacterTemplate AffectedCharacter;

	public Transform EventTextPanel;
	public Transform EventPicturePanel;
	/// <summary>
	/// Hidden until CreateLeavebutton shows and fades it in; hidden again by CloseEvent.
	/// </summary>
	public Transform LeaveButton;
	/// <summary>
	/// Parent of the reward slots ProcessAction creates; shown once the event ends without a
	/// follow-up and emptied by CloseEvent.
	/// </summary>
	public Transform RewardsPanel;

	/// <summary>
	/// Instantiated once per non-empty choice; StartEvent and FadeInChoices fetch an Eventchoice, a
	/// Button, a CanvasGroup and a TextMeshProUGUI child from it, so the prefab needs all four.
	/// </summary>
	public GameObject EventChoicePrefab;
	/// <summary>
	/// Instantiated for each reward line; ProcessAction expects an EventRewardSlot and an Image on
	/// it, plus a child named RewardIcon with its own Image.
	/// </summary>
	public GameObject EventRewardSlotPrefab;

	/// <summary>
	/// Outcome of the last pick: ChooseChoice fills these five fields from the success or fail
	/// columns of the picked choice and from its static action, then passes them to ProcessAction.
	/// </summary>
	public string ChoiceAction;
	public int ChoiceValue;
	public string ChoiceResultText;
	public string ChoiceStaticAction;
	public int ChoiceStaticActionValue;
	/// <summary>
	/// Icon used for gold rewards, gold payments, luck changes and the full-space gold payout.
	/// </summary>
	public Sprite GoldReward;
	/// <summary>
	/// Set by a NEWEVENT action during ProcessAction; ChooseChoice reads it after all actions to
	/// chain into a follow-up event. StartEvent and CloseEvent reset it.
	/// </summary>
	public bool ContinuationEvent;
	/// <summary>
	/// Set by the flesh-for-gold actions when the character's HP ends at zero or below; it blocks
	/// the chain into a follow-up event even when ContinuationEvent is set. Reset at the start of
	/// StartEvent.
	/// </summary>
	public bool StopEvent;

	/// <summary>
	/// Guards FadeInChoices so only one run is active at a time; a call made during a run exits at
	/// once without fading its own list.
	/// </summary>
	private bool fadeStarted = false;
	/// <summary>
	/// Same guard for FadeInEventBook.
	/// </summary>
	private bool bookFadeStarted = false;

	// On instantiation
	void Awake()
	{
		// A second controller destroys its own GameObject and keeps the first one as the instance.
		if (instance != null)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		instance = this;
	}

    /// <summary>
    /// Picks the event and its character ahead of StartEvent and records both in ProgressManager so
    /// the pick survives a save. Priority: a saved CurrentEvent with its stored character, then an
    /// event queued with SetNextEvent, then a chance at an unlocked special event, then a random
    /// event. Nothing is recorded when no random event passes CheckUniqueRequirements within 30
    /// draws.
    /// </summary>
    public void PrepareEvent()
	{

		// A saved event takes its character back from the index encoded at the end of this method:
		// 1000 and up index DeadHeroes, 50 to 99 EnemyTeam, 10 to 49 Roster, below 10 Team. For
		// example 12 gives Roster[2] and 53 gives EnemyTeam[3].
		if (ProgressManager.instance.CurrentEvent != null)
		{
			NextEvent = ProgressManager.instance.CurrentEvent;

			// Load CharacterTemplate that was originally affected
			if (ProgressManager.instance.CurrentEventAffectedCharacter > 99)
			{
				AffectedCharacter = ProgressManager.instance.DeadHeroes[ProgressManager.instance.CurrentEventAffectedCharacter - 1000];
			}
			else if (ProgressManager.instance.CurrentEventAffectedCharacter > 49)
			{
				AffectedCharacter = ProgressManager.instance.EnemyTeam[ProgressManager.instance.CurrentEventAffectedCharacter - 50];
			}
			else if (ProgressManager.instance.CurrentEventAffectedCharacter > 9)
			{
				AffectedCharacter = RosterManager.instance.Roster[ProgressManager.instance.CurrentEventAffectedCharacter - 10];
			}
			else
			{
				AffectedCharacter = ProgressManager.instance.Team[ProgressManager.instance.CurrentEventAffectedCharacter];
			}
			// Make sure that it's the Saved quest
		}
		else
		{
			// A character already set is kept; otherwise a random team member is taken, or a
			// random roster member when the team is empty. With both empty it stays null.
			if (AffectedCharacter == null)
			{
				if (ProgressManager.instance.GetTeamSize() > 0)
				{
					AffectedCharacter = ProgressManager.instance.GetRandomTeamMember();
				}
				else if (RosterManager.instance.Roster.Count > 0)
				{
					AffectedCharacter = RosterManager.instance.Roster[Random.Range(0, RosterManager.instance.Roster.Count)];
				}
			}

			// An event queued by a NEXTTURNEVENT action comes first and is cleared from
			// ProgressManager, so it is taken only once.
			if (ProgressManager.instance.NextEvent != null)
			{
				NextEvent = ProgressManager.instance.NextEvent;
				ProgressManager.instance.NextEvent = null;
			}
			// Check if there's any evennts unlocked for the future 
			if (NextEvent == null && ProgressManager.instance.UnlockedSpecialEvents.Count > 0)
			{
				// Random.Range(0, 100) gives 0 to 99, so a SpecialQuestActivationChance of 25
				// enters this branch on 25 of the 100 possible rolls. A drawn special event that
				// passes its requirements is removed from the unlocked pool, so each unlock yields
				// it at most once.
				if (Random.Range(0, 100) < ChangingVariables.instance.SpecialQuestActivationChance)
				{
					for (int i = 0; i < 30; i++)
					{
						NextEvent = ProgressManager.instance.UnlockedSpecialEvents[Random.Range(0, ProgressManager.instance.UnlockedSpecialEvents.Count)];
						// CheckUniqueRequirements may also set AffectedCharacter as a side effect,
						// even on a draw it then rejects.
						if (CheckUniqueRequirements(NextEvent.Title))
						{
							ProgressManager.instance.UnlockedSpecialEvents.Remove(NextEvent);
							break;
						}
						NextEvent = null;
					}
				}
			}
			// Get a random event, max of 30 attempts to find a good one, if not, continue
			if (NextEvent == null)
			{
				for (int i = 0; i < 30; i++)
				{
					NextEvent = DataTables.instance.GetRandomEvent();
					if (CheckUniqueRequirements(NextEvent.Title))
					{
						break;
					}
					NextEvent = null;
				}
				// When all 30 random draws fail, the method returns before recording anything, so
				// ProgressManager keeps no current event and the stored character index is
				// unchanged.
				if (NextEvent == null)
				{
					return;
				}
			}
		}

		// Encodes where the character lives so a reload can find it: team index as is, roster
		// index plus 10, enemy index plus 50, otherwise dead-hero index plus 1000. The encoding
		// only decodes back correctly while team indexes stay below 10, roster indexes below 40
		// and enemy indexes below 50.
		if (ProgressManager.instance.Team.Contains(AffectedCharacter))
		{
			ProgressManager.instance.CurrentEventAffectedCharacter = ProgressManager.instance.Team.IndexOf(AffectedCharacter);
		}
		else if (RosterManager.instance.Roster.Contains(AffectedCharacter))
		{
			ProgressManager.instance.CurrentEventAffectedCharacter = RosterManager.instance.Roster.IndexOf(AffectedCharacter) + 10;
		}
		else if (ProgressManager.instance.EnemyTeam.Contains(AffectedCharacter))
		{
			ProgressManager.instance.CurrentEventAffectedCharacter = ProgressManager.instance.EnemyTeam.IndexOf(AffectedCharacter) + 50;
		}
		else
		{
			ProgressManager.instance.CurrentEventAffectedCharacter = ProgressManager.instance.DeadHeroes.IndexOf(AffectedCharacter) + 1000;
		}

        // Remove event from the overall progress if it's an unique event
        if (!GlobalVariables.instance.EndlessModeActivated && ProgressManager.instance.CurrentEvent == null && NextEvent.id < 2000)
        {
            // Outside endless mode, a freshly drawn event with an id below 2000 is added to
            // CompletedEvents when it is prepared, not when it ends; a resumed event, whose
            // CurrentEvent was already set, is not added again.
            ProgressManager.instance.CompletedEvents.Add(NextEvent);
        }

        else if (GlobalVariables.instance.EndlessModeActivated)
		{
			// In endless mode only the events with ids 8, 30 and 41 are added to CompletedEvents.
			if (NextEvent.id == 8 || NextEvent.id == 30 || NextEvent.id == 41)
			{ 
                    ProgressManager.instance.CompletedEvents.Add(NextEvent);
			}
		}

		// Save the Event for this character
		ProgressManager.instance.CurrentEvent = NextEvent;
			


		Debug.Log("Prepared Event: " + NextEvent.id);
	}


	// This function starts the whole event
	public void StartEvent(bool continuationevent = false)
	{
		// Shows the current event. It repeats PrepareEvent's selection so it also works without a
		// prior PrepareEvent, but unlike that method it writes nothing to CurrentEvent,
		// CurrentEventAffectedCharacter or CompletedEvents. The TownManager flag is set even when
		// the method exits early below.
		TownManager.instance.EventStarted = true;

		// Both chaining flags are cleared for every shown event, including each follow-up started
		// from ChooseChoice, so a NEWEVENT in the follow-up must set ContinuationEvent again.
		ContinuationEvent = false;
		StopEvent  = false;
		// Guaranteed Quest first!
		if (ProgressManager.instance.CurrentEvent != null)
		{
			// Same decoding as in PrepareEvent; after PrepareEvent has run, this path restores
			// exactly the event and character it recorded.
			NextEvent = ProgressManager.instance.CurrentEvent;

			// Load CharacterTemplate that was originally affected
			if (ProgressManager.instance.CurrentEventAffectedCharacter > 99)
			{
				AffectedCharacter = ProgressManager.instance.DeadHeroes[ProgressManager.instance.CurrentEventAffectedCharacter - 1000];
			}
			else if (ProgressManager.instance.CurrentEventAffectedCharacter > 49)
			{
				AffectedCharacter = ProgressManager.instance.EnemyTeam[ProgressManager.instance.CurrentEventAffectedCharacter - 50];
			}
			else if (ProgressManager.instance.CurrentEventAffectedCharacter > 9)
			{
				AffectedCharacter = RosterManager.instance.Roster[ProgressManager.instance.CurrentEventAffectedCharacter - 10];
			}
			else
			{
				AffectedCharacter = ProgressManager.instance.Team[ProgressManager.instance.CurrentEventAffectedCharacter];
			}
			// Make sure that it's the Saved quest
		}
		else
		{
			// A character already set is kept, such as the one a follow-up event inherits from the
			// event before it; otherwise a random team or roster member is used.
			if (AffectedCharacter == null)
			{
				if (ProgressManager.instance.GetTeamSize() > 0)
				{
					AffectedCharacter = ProgressManager.instance.GetRandomTeamMember();
				}
				else if (RosterManager.instance.Roster.Count > 0)
				{
					AffectedCharacter = RosterManager.instance.Roster[Random.Range(0, RosterManager.instance.Roster.Count)];
				}
			}

			// A queued event is taken even when NextEvent is already set, so during a follow-up
			// chain an event queued by NEXTTURNEVENT replaces the follow-up.
			if (ProgressManager.instance.NextEvent != null)
			{
				NextEvent = ProgressManager.instance.NextEvent;
				ProgressManager.instance.NextEvent = null;
			}
			// Check if there's any evennts unlocked for the future 
			if (NextEvent == null && ProgressManager.instance.UnlockedSpecialEvents.Count > 0)
			{
				if (Random.Range(0, 100) < ChangingVariables.instance.SpecialQuestActivationChance)
				{
					for (int i = 0; i < 30; i++)
					{
						NextEvent = ProgressManager.instance.UnlockedSpecialEvents[Random.Range(0, ProgressManager.instance.UnlockedSpecialEvents.Count)];
						if (CheckUniqueRequirements(NextEvent.Title))
						{
							ProgressManager.instance.UnlockedSpecialEvents.Remove(NextEvent);
							break;
						}
						NextEvent = null;
					}
				}
			}
			// Get a random event, max of 30 attempts to find a good one, if not, continue
			if (NextEvent == null)
			{
				// Unlike PrepareEvent, 30 failed draws do not return here; NextEvent stays null
				// and the check further down closes the panel.
				for (int i = 0; i < 30; i++)
				{
					NextEvent = DataTables.instance.GetRandomEvent();
					if (CheckUniqueRequirements(NextEvent.Title))
					{
						break;
					}
					NextEvent = null;
				}
			}
		}

		// Without a character, for example with no saved event and both team and roster empty, the
		// panel is closed, town music resumes and the game is saved.
		if (AffectedCharacter == null)
		{
			UIManager.instance.CloseAllTooltips();
			LeaveButton.gameObject.SetActive(false);
			RewardsPanel.gameObject.SetActive(false);
			EventPanel.gameObject.SetActive(false);
			NextEvent = null;
			ContinuationEvent = false;
			AffectedCharacter = null;
			AudioManager.instance.PlayMusic("Town");
			SaveManager.instance.Save(true);
			return;
		}

		// The same shutdown when no event could be picked, with a warning in the log.
		if (NextEvent == null)
		{
			UIManager.instance.CloseAllTooltips();
			LeaveButton.gameObject.SetActive(false);
			RewardsPanel.gameObject.SetActive(false);
			EventPanel.gameObject.SetActive(false);
			NextEvent = null;
			ContinuationEvent = false;
			AffectedCharacter = null;
			Debug.LogWarning("NextEvent was null when it was supposed to be shown");
			AudioManager.instance.PlayMusic("Town");
			SaveManager.instance.Save(true);
			return;
		}

		// Turn on Panel
		EventPanel.gameObject.SetActive(true);
		// Set Picture and Title and Flavor Text
		EventPicturePanel.gameObject.GetComponent<Image>().sprite = NextEvent.EventPicture;

		// Localization keys are built from the event id: id 12 reads EVENT/EVENT_12title and
		// EVENT/EVENT_12desc, and the choice and result texts follow the same pattern with
		// choice1, choice1success and so on.
		Title.SetText(LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "title"));
		// <Gladiator> in the description becomes the character's name wrapped in a color and a
		// Char link; the choice button texts below get the bare name.
		string eventDescripton = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "desc").Replace("<Gladiator>", "<color=#5AF1F0><link=Char>" + AffectedCharacter.Charname + "</link></color>");
		EventText.SetText(eventDescripton);

		TextCanvas.alpha = 0;


		// Maps each object to fade to its target alpha; FadeInChoices raises them one after
		// another as it enumerates the dictionary, with the description added first.
		Dictionary<GameObject, float> FadeInList = new Dictionary<GameObject, float>();
		FadeInList.Add(EventText.gameObject, 1);

		// Set Buttons for choices and set if NotEx - to 0 
		float choicealpha = 1;
		// Each of the four blocks below runs only when its choice text is not empty, so an event
		// shows between zero and four buttons. choicealpha is the fade target: 1 for a usable
		// choice, 0.6 for a disabled one, so disabled choices stay dimmed.
		if (NextEvent.Choice1Text != "")
		{
			GameObject eventchoice1 = GameObject.Instantiate(EventChoicePrefab);

			// The displayed chance adds the luck bonus only to chances below 100; 100 or more
			// shows as exactly 100. ChooseChoice rolls against the same sum, so a chance of 60
			// with a bonus of 10 shows 70 and succeeds on rolls 0 to 69.
			if (NextEvent.Choice1SuccessChance < 100)
			{
				eventchoice1.GetComponent<Eventchoice>().SuccessChance = NextEvent.Choice1SuccessChance + ProgressManager.instance.EventLuckBonusTotal;
			}
			else
			{
				eventchoice1.GetComponent<Eventchoice>().SuccessChance = 100;
			}

			// A non-empty fail action marks the button's Eventchoice as able to fail.
			if (NextEvent.Choice1FailAction != "")
			{
				eventchoice1.GetComponent<Eventchoice>().FailPossible = true;
			}

			string choiceText1 = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice1").Replace("<Gladiator>", AffectedCharacter.Charname);

			eventchoice1.GetComponentInChildren<TextMeshProUGUI>().text = choiceText1; ;
			// Each button passes its fixed number to ChooseChoice; events with a RANDOMCHOICE
			// quest action may replace that number there.
			eventchoice1.GetComponent<Button>().onClick.AddListener(delegate { ChooseChoice(1); });
			// worldPositionStays false keeps the prefab's local layout values under the panel
			// instead of preserving its world position.
			eventchoice1.transform.SetParent(ChoicesPanel, false);
			choicealpha = 1;
			// A PAYGOLD choice the player cannot afford is disabled and marked NotEnoughGold. Only
			// PAYGOLD choices get the space checks below: an item reward with a full inventory, or
			// a character reward with team and roster both full, disables the button too. Without
			// this, ProcessAction would still charge the PAYGOLD cost while replacing the missing
			// reward with a small gold payout.
			if (NextEvent.Choice1StaticAction == "PAYGOLD" && ProgressManager.instance.GetGold() < NextEvent.Choice1StaticActionValue)
			{
				eventchoice1.GetComponent<Button>().enabled = false;
				eventchoice1.GetComponent<Eventchoice>().NotEnoughGold = true;
				choicealpha = 0.6f;
			}
			else
			{
				if (NextEvent.Choice1StaticAction == "PAYGOLD" && !InventoryManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice1SuccessAction == "REWARDITEM" || NextEvent.Choice1SuccessAction == "REWARDEQUIPMENT" || NextEvent.Choice1SuccessAction == "REWARDSPECIALEQUIPMENT" || NextEvent.Choice1SuccessAction == "REWARDCURSEDEQUIPMENT")
					{
						eventchoice1.GetComponent<Button>().enabled = false;
						eventchoice1.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
				if (NextEvent.Choice1StaticAction == "PAYGOLD" && !ProgressManager.instance.IsThereRoomInTeam() && !RosterManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice1SuccessAction == "REWARDCHARACTER" || NextEvent.Choice1SuccessAction == "REWARDSPECIALCHARACTER")
					{
						eventchoice1.GetComponent<Button>().enabled = false;
						eventchoice1.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
			}





			FadeInList.Add(eventchoice1, choicealpha);
		}

		// Second choice, set up exactly like the first: displayed chance, fail flag, text, button
		// callback with number 2, then the same gold and space checks.
		if (NextEvent.Choice2Text != "")
		{
			GameObject eventchoice2 = GameObject.Instantiate(EventChoicePrefab);


			if (NextEvent.Choice2SuccessChance < 100)
			{
				eventchoice2.GetComponent<Eventchoice>().SuccessChance = NextEvent.Choice2SuccessChance + ProgressManager.instance.EventLuckBonusTotal;
			}
			else
			{
				eventchoice2.GetComponent<Eventchoice>().SuccessChance = 100;
			}

			if (NextEvent.Choice2FailAction != "")
			{
				eventchoice2.GetComponent<Eventchoice>().FailPossible = true;
			}


			string choiceText2 = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice2").Replace("<Gladiator>", AffectedCharacter.Charname);


			eventchoice2.GetComponentInChildren<TextMeshProUGUI>().text = choiceText2;
			eventchoice2.GetComponent<Button>().onClick.AddListener(delegate { ChooseChoice(2); });
			eventchoice2.transform.SetParent(ChoicesPanel, false);
			choicealpha = 1;

			// Same affordability and space checks as for choice 1, read from the Choice2 columns.
			if (NextEvent.Choice2StaticAction == "PAYGOLD" && ProgressManager.instance.GetGold() < NextEvent.Choice2StaticActionValue)
			{
				eventchoice2.GetComponent<Button>().enabled = false;
				eventchoice2.GetComponent<Eventchoice>().NotEnoughGold = true;
				choicealpha = 0.6f;
			}
			else
			{
				if (NextEvent.Choice2StaticAction == "PAYGOLD" && !InventoryManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice2SuccessAction == "REWARDITEM" || NextEvent.Choice2SuccessAction == "REWARDEQUIPMENT" || NextEvent.Choice2SuccessAction == "REWARDSPECIALEQUIPMENT" || NextEvent.Choice2SuccessAction == "REWARDCURSEDEQUIPMENT")
					{
						eventchoice2.GetComponent<Button>().enabled = false;
						eventchoice2.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
				if (NextEvent.Choice2StaticAction == "PAYGOLD" && !ProgressManager.instance.IsThereRoomInTeam() && !RosterManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice2SuccessAction == "REWARDCHARACTER" || NextEvent.Choice2SuccessAction == "REWARDSPECIALCHARACTER")
					{
						eventchoice2.GetComponent<Button>().enabled = false;
						eventchoice2.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
			}



			FadeInList.Add(eventchoice2, choicealpha);
		}

		// Third choice, same setup with the Choice3 columns and callback number 3.
		if (NextEvent.Choice3Text != "")
		{
			GameObject eventchoice3 = GameObject.Instantiate(EventChoicePrefab);


			if (NextEvent.Choice3SuccessChance < 100)
			{
				eventchoice3.GetComponent<Eventchoice>().SuccessChance = NextEvent.Choice3SuccessChance + ProgressManager.instance.EventLuckBonusTotal;
			}
			else
			{
				eventchoice3.GetComponent<Eventchoice>().SuccessChance = 100;
			}

			if (NextEvent.Choice3FailAction != "")
			{
				eventchoice3.GetComponent<Eventchoice>().FailPossible = true;
			}


			string choiceText3 = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice3").Replace("<Gladiator>", AffectedCharacter.Charname);

			eventchoice3.GetComponentInChildren<TextMeshProUGUI>().text = choiceText3;
			eventchoice3.GetComponent<Button>().onClick.AddListener(delegate { ChooseChoice(3); });
			eventchoice3.transform.SetParent(ChoicesPanel, false);
			choicealpha = 1;

			if (NextEvent.Choice3StaticAction == "PAYGOLD" && ProgressManager.instance.GetGold() < NextEvent.Choice3StaticActionValue)
			{
				eventchoice3.GetComponent<Button>().enabled = false;
				eventchoice3.GetComponent<Eventchoice>().NotEnoughGold = true;
				choicealpha = 0.6f;
			}
			else
			{
				if (NextEvent.Choice3StaticAction == "PAYGOLD" && !InventoryManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice3SuccessAction == "REWARDITEM" || NextEvent.Choice3SuccessAction == "REWARDEQUIPMENT" || NextEvent.Choice3SuccessAction == "REWARDSPECIALEQUIPMENT" || NextEvent.Choice3SuccessAction == "REWARDCURSEDEQUIPMENT")
					{
						eventchoice3.GetComponent<Button>().enabled = false;
						eventchoice3.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
				if (NextEvent.Choice3StaticAction == "PAYGOLD" && !ProgressManager.instance.IsThereRoomInTeam() && !RosterManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice3SuccessAction == "REWARDCHARACTER" || NextEvent.Choice3SuccessAction == "REWARDSPECIALCHARACTER")
					{
						eventchoice3.GetComponent<Button>().enabled = false;
						eventchoice3.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
			}






			FadeInList.Add(eventchoice3, choicealpha);

		}

		// Fourth choice, same setup with the Choice4 columns and callback number 4.
		if (NextEvent.Choice4Text != "")
		{
			GameObject eventchoice4 = GameObject.Instantiate(EventChoicePrefab);


			if (NextEvent.Choice4SuccessChance < 100)
			{
				eventchoice4.GetComponent<Eventchoice>().SuccessChance = NextEvent.Choice4SuccessChance + ProgressManager.instance.EventLuckBonusTotal;
			}
			else
			{
				eventchoice4.GetComponent<Eventchoice>().SuccessChance = 100;
			}

			if (NextEvent.Choice4FailAction != "")
			{
				eventchoice4.GetComponent<Eventchoice>().FailPossible = true;
			}


			string choiceText4 = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice4").Replace("<Gladiator>", AffectedCharacter.Charname);

			eventchoice4.GetComponentInChildren<TextMeshProUGUI>().text = choiceText4;
			eventchoice4.GetComponent<Button>().onClick.AddListener(delegate { ChooseChoice(4); });
			eventchoice4.transform.SetParent(ChoicesPanel, false);
			choicealpha = 1;

			if (NextEvent.Choice4StaticAction == "PAYGOLD" && ProgressManager.instance.GetGold() < NextEvent.Choice4StaticActionValue)
			{
				eventchoice4.GetComponent<Button>().enabled = false;
				eventchoice4.GetComponent<Eventchoice>().NotEnoughGold = true;
				choicealpha = 0.6f;
			}
			else
			{
				if (NextEvent.Choice4StaticAction == "PAYGOLD" && !InventoryManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice4SuccessAction == "REWARDITEM" || NextEvent.Choice4SuccessAction == "REWARDEQUIPMENT" || NextEvent.Choice4SuccessAction == "REWARDSPECIALEQUIPMENT" || NextEvent.Choice4SuccessAction == "REWARDCURSEDEQUIPMENT")
					{
						eventchoice4.GetComponent<Button>().enabled = false;
						eventchoice4.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
				if (NextEvent.Choice4StaticAction == "PAYGOLD" && !ProgressManager.instance.IsThereRoomInTeam() && !RosterManager.instance.IsThereRoom())
				{
					if (NextEvent.Choice4SuccessAction == "REWARDCHARACTER" || NextEvent.Choice4SuccessAction == "REWARDSPECIALCHARACTER")
					{
						eventchoice4.GetComponent<Button>().enabled = false;
						eventchoice4.GetComponent<Eventchoice>().NotEnoughSpace = true;
						choicealpha = 0.6f;
					}
				}
			}


			FadeInList.Add(eventchoice4, choicealpha);

		}



		// A fresh event plays the start sound and event music and fades the book in; a follow-up
		// keeps book and music as they are and only plays the choice sound.
		if (!continuationevent)
		{
			AudioManager.instance.AudioEffect("EventStart");
			AudioManager.instance.PlayMusic("Event");
			StartCoroutine(FadeInEventBook());

		}
		else
		{
			AudioManager.instance.AudioEffect("EventChoice");
		}
		// Choices start fading after 0.5 seconds; FadeInChoices sets the buttons interactable only
		// once the whole list has finished.
		StartCoroutine(FadeInChoices(FadeInList, 0.5f));

	}


	/// <summary>
	/// Queues an event for the next selection in PrepareEvent or StartEvent, which take it ahead of
	/// the special and random draws and then clear the queue.
	/// </summary>
	public void SetNextEvent(TownEvent Event)
	{
		ProgressManager.instance.NextEvent = Event;
	}

	/// <summary>
	/// Handles a click on a choice button: optionally remaps the number, rolls success against the
	/// choice's chance plus luck, stores the outcome in the Choice fields, replaces the buttons
	/// with the result text, applies up to three actions, then either chains into a follow-up event
	/// or ends with the leave button.
	/// </summary>
	public void ChooseChoice(int ChoiceNumber)
	{

		// This is used to overwrite quest's rolling of choices
		if (NextEvent.QuestStaticAction == "RANDOMCHOICE")
		{

			int choicecount;
			// The clicked number is ignored and a choice is drawn among those that exist, counted
			// by their success texts: 4 when a fourth exists, else 3 when a third exists, else 2.
			// Integer Random.Range excludes its upper bound, so a count of 3 yields 1, 2 or 3.
			if (NextEvent.Choice4SuccessText != "")
			{
				choicecount = 4;
			}
			else if (NextEvent.Choice3SuccessText != "")
			{
				choicecount = 3;
			}
			else
			{
				choicecount = 2;
			}

			ChoiceNumber = UnityEngine.Random.Range(1, choicecount+1);
		}

		// Special opening of the door
		if (NextEvent.QuestStaticAction == "RANDOMCHOICEWITHDECLINE" && ChoiceNumber != 2)
		{
			// Choice 2 is kept as the decline option and never drawn; any other click draws among
			// the rest. With a fourth success text the draw is 1 to 3, and 2 or 3 become 3 or 4,
			// giving 1, 3 or 4; otherwise a draw of 1 or 2 gives 1 or 3.
			int choicecount;
			if (NextEvent.Choice4SuccessText != "")
			{
				choicecount = 3;
			}
			else 
			{
				choicecount = 2;
			}

			ChoiceNumber = UnityEngine.Random.Range(1, choicecount + 1);
			if (ChoiceNumber > 1)
			{
				ChoiceNumber = ChoiceNumber + 1;
			}
		}

        Debug.Log("EventID: " + NextEvent.id + " | Choice: " + ChoiceNumber);

		switch (ChoiceNumber)
		{
			case 1:
				// Success when the 0 to 99 roll is below chance plus EventLuckBonusTotal; a sum of
				// 100 or more always succeeds and zero or less always fails. Choices 2 to 4 use
				// the same pattern. A number outside 1 to 4 matches no case and leaves the Choice
				// fields as the previous pick set them.
				if (UnityEngine.Random.Range(0, 100) < NextEvent.Choice1SuccessChance + ProgressManager.instance.EventLuckBonusTotal)
				{
					ChoiceAction = NextEvent.Choice1SuccessAction;
					ChoiceValue = NextEvent.Choice1SuccessValue;

					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice1success");
				}
				else
				{
					ChoiceAction = NextEvent.Choice1FailAction;
					ChoiceValue = NextEvent.Choice1FailValue;
					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice1fail");
				}

				// The static action and its value apply whatever the roll, such as a choice's
				// PAYGOLD cost.
				ChoiceStaticAction = NextEvent.Choice1StaticAction;
				ChoiceStaticActionValue = NextEvent.Choice1StaticActionValue;
				break;
			case 2:
				if (UnityEngine.Random.Range(0, 100) < NextEvent.Choice2SuccessChance + ProgressManager.instance.EventLuckBonusTotal)
				{
					ChoiceAction = NextEvent.Choice2SuccessAction;
					ChoiceValue = NextEvent.Choice2SuccessValue;

					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice2success");
				}
				else
				{
					ChoiceAction = NextEvent.Choice2FailAction;
					ChoiceValue = NextEvent.Choice2FailValue;
					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice2fail");
				}

				ChoiceStaticAction = NextEvent.Choice2StaticAction;
				ChoiceStaticActionValue = NextEvent.Choice2StaticActionValue;
				break;
			case 3:
				if (UnityEngine.Random.Range(0, 100) < NextEvent.Choice3SuccessChance + ProgressManager.instance.EventLuckBonusTotal)
				{
					ChoiceAction = NextEvent.Choice3SuccessAction;
					ChoiceValue = NextEvent.Choice3SuccessValue;

					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice3success");
				}
				else
				{
					ChoiceAction = NextEvent.Choice3FailAction;
					ChoiceValue = NextEvent.Choice3FailValue;
					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice3fail");
				}

				ChoiceStaticAction = NextEvent.Choice3StaticAction;
				ChoiceStaticActionValue = NextEvent.Choice3StaticActionValue;
				break;
			case 4:
				if (UnityEngine.Random.Range(0, 100) < NextEvent.Choice4SuccessChance + ProgressManager.instance.EventLuckBonusTotal)
				{
					ChoiceAction = NextEvent.Choice4SuccessAction;
					ChoiceValue = NextEvent.Choice4SuccessValue;

					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice4success");
				}
				else
				{
					ChoiceAction = NextEvent.Choice4FailAction;
					ChoiceValue = NextEvent.Choice4FailValue;
					ChoiceResultText = LocalizationManager.GetTranslation("EVENT/EVENT_" + NextEvent.id + "choice4fail");
				}

				ChoiceStaticAction = NextEvent.Choice4StaticAction;
				ChoiceStaticActionValue = NextEvent.Choice4StaticActionValue;
				break;
		}
		UIManager.instance.CloseAllTooltips();

		// Buttons are removed before the actions run, so a follow-up event started below adds its
		// buttons to a panel whose old ones are already marked for destruction.
		DestroyChoices();

		// The result text is set before the actions run, so a character swap by
		// RANDOMIZESKILLSENEMY does not change the name shown in it.
		if (ChoiceResultText != null)
		{
			// Check for <Gladiator>.
			string choiceResultText = ChoiceResultText.Replace("<Gladiator>", "<color=#5AF1F0><link=Char>" + AffectedCharacter.Charname + "</link></color>");
			EventText.SetText(choiceResultText);
		}

		// Start Choice Action
		ProcessAction(ChoiceAction, ChoiceValue);

		// Actions run in a fixed order: the rolled action, then the choice's static action, then
		// the event-wide QuestStaticAction. An empty rolled action, or a quest action such as
		// RANDOMCHOICE that is only read in this method, matches no case in ProcessAction and does
		// nothing.
		if (ChoiceStaticAction != "")
		{
			ProcessAction(ChoiceStaticAction, ChoiceStaticActionValue);
		}

		if (NextEvent.QuestStaticAction != "")
		{
			ProcessAction(NextEvent.QuestStaticAction, NextEvent.QuestStaticActionValue);
		}



		// If it's continuation event - start new event after an additional delay
		if (ContinuationEvent && !StopEvent)
		{
			// The follow-up index is ChoiceValue minus 2000, so a value of 2003 opens entry 3 of
			// ListOfContinuationEvents. The index always comes from ChoiceValue, the rolled
			// action's value, even when NEWEVENT arrived as the static or quest action.
			NextEvent = DataTables.instance.ListOfContinuationEvents[ChoiceValue - 2000];

			// Clearing CurrentEvent makes StartEvent keep this NextEvent instead of reloading the
			// saved one.
			ProgressManager.instance.CurrentEvent = null;
			StartEvent(true);
		}
		else
		{
			// Without a follow-up, the saved event state is cleared, the game is saved, and the
			// leave button and rewards are shown.
			CreateLeavebutton();
			RewardsPanel.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// Applies one action code with its value to game state and adds a slot to RewardsPanel
	/// describing it; green slots are gains for the player, red are losses, yellow are rerolls.
	/// Unknown or empty codes do nothing. Rewards that need inventory, team, roster or perk room
	/// set SpaceFullReward instead and are replaced by a gold payout after the switch.
	/// </summary>
	public void ProcessAction(string Action, int ActionValue)
	{

		Debug.Log("Processing quest action: " + Action);
		bool SpaceFullReward = false;

		switch (Action)
		{
			// Used in events that require additional quests after a new event is created!
			case "NEWEVENT":
				// Only flags the chain; ChooseChoice reads ContinuationEvent after all actions
				// have run.
				ContinuationEvent = true;
				break;
			case "NEXTTURNEVENT":
				// Queues the special event DataTables returns for ActionValue, so the next
				// selection takes it without the activation chance roll.
				SetNextEvent(DataTables.instance.GetSpecificSpecialEvent(ActionValue));
				break;
			case "UNLOCKEVENT":
				// Adds the event to the pool PrepareEvent and StartEvent draw from when a
				// SpecialQuestActivationChance roll succeeds.
				ProgressManager.instance.UnlockedSpecialEvents.Add(DataTables.instance.GetSpecificSpecialEvent(ActionValue));
				break;
			case "REWARDGOLD":
				// Green slot showing the gold amount, which is added after the slot is built;
				// exact payouts of 1200 and 1500 also unlock achievements.
				GameObject rewardgold = GameObject.Instantiate(EventRewardSlotPrefab);
				rewardgold.GetComponent<EventRewardSlot>().RewardType = Action;
				rewardgold.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				rewardgold.transform.SetParent(RewardsPanel, false);
				rewardgold.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rewardgold.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				// Lucky Win
				if (ActionValue == 1200)
				{
					SteamAchievements.instance.UnlockSteamAchievement("ACH_LotteryWin");
				}
				else if (ActionValue == 1500)
				{
					SteamAchievements.instance.UnlockSteamAchievement("ACH_PrinceHappy");
				}

				ProgressManager.instance.ChangeGold(ActionValue);

				break;

			case "REWARDITEM":
				// A full inventory skips the item and falls through to the gold payout after the
				// switch. The DataTables entry is copied with Instantiate before Initialize, so
				// the table entry itself is not changed.
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				Item itemreward = Instantiate(DataTables.instance.GetRandomItemNonEquip());
				itemreward.Initialize(ActionValue);
				GameObject rewarditem = GameObject.Instantiate(EventRewardSlotPrefab);
				rewarditem.GetComponent<EventRewardSlot>().RewardType = Action;
				rewarditem.transform.SetParent(RewardsPanel, false);
				rewarditem.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rewarditem.GetComponent<EventRewardSlot>().RewardItem = itemreward;
				rewarditem.transform.Find("RewardIcon").GetComponent<Image>().sprite = itemreward.icon;
				InventoryManager.instance.AddToInventory(itemreward);
				break;
			case "REWARDEQUIPMENT":
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				// Random equipment for any slot with the Balanced class type, copied and
				// initialized with ActionValue like REWARDITEM.
				Equipment gearreward = Instantiate(DataTables.instance.GetRandomEquipment(EquipmentSlot.Random, classType.Balanced));
				gearreward.Initialize(ActionValue);
				GameObject rewardequipment = GameObject.Instantiate(EventRewardSlotPrefab);
				rewardequipment.GetComponent<EventRewardSlot>().RewardType = Action;
				rewardequipment.transform.SetParent(RewardsPanel, false);
				rewardequipment.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rewardequipment.GetComponent<EventRewardSlot>().RewardItem = gearreward;
				rewardequipment.transform.Find("RewardIcon").GetComponent<Image>().sprite = gearreward.icon;
				InventoryManager.instance.AddToInventory(gearreward);
				break;


			case "REWARDCHARACTER":
				// Needs room in the team or the roster; the new character goes into the team first
				// and into the roster only when the team is full.
				if (!RosterManager.instance.IsThereRoom() && !ProgressManager.instance.IsThereRoomInTeam())
				{
					SpaceFullReward = true;
					break;
				}

				CharacterTemplate randomnewcharacter = Instantiate(DataTables.instance.GetRandomCharacter());
				randomnewcharacter.Initialize(ActionValue);
				GameObject rewardnewcharacter = GameObject.Instantiate(EventRewardSlotPrefab);
				rewardnewcharacter.GetComponent<EventRewardSlot>().RewardType = Action;
				rewardnewcharacter.transform.SetParent(RewardsPanel, false);
				rewardnewcharacter.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rewardnewcharacter.GetComponent<EventRewardSlot>().RewardCharacter = randomnewcharacter;
				rewardnewcharacter.transform.Find("RewardIcon").GetComponent<Image>().sprite = randomnewcharacter.Sprite;
				if (ProgressManager.instance.IsThereRoomInTeam())
				{
					ProgressManager.instance.AddToTeam(randomnewcharacter);
				}
				else if (RosterManager.instance.IsThereRoom())
				{
					RosterManager.instance.AddToRoster(randomnewcharacter);
				}
				else
				{
					Debug.Log("This should never happen");
					SpaceFullReward = true;
					return;
				}
				break;

			case "REWARDSPECIALCHARACTER":
				// Same room rule and placement as REWARDCHARACTER, but the special character is
				// not initialized with ActionValue.
				if (!RosterManager.instance.IsThereRoom() && !ProgressManager.instance.IsThereRoomInTeam())
				{
					SpaceFullReward = true;
					break;
				}

				CharacterTemplate SpecialRandomnewcharacter = Instantiate(DataTables.instance.GetRandomSpecialCharacter());
				// Because we are using special characters, we need to initialize skills and perks
				SpecialRandomnewcharacter.CreateListOfCharacterSkills();
				SpecialRandomnewcharacter.CreateListOfCharacterPerks();
				SpecialRandomnewcharacter.ApplyCurrentPerkEffects();
				GameObject specialrewardnewcharacter = GameObject.Instantiate(EventRewardSlotPrefab);
				specialrewardnewcharacter.GetComponent<EventRewardSlot>().RewardType = Action;
				specialrewardnewcharacter.transform.SetParent(RewardsPanel, false);
				specialrewardnewcharacter.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				specialrewardnewcharacter.GetComponent<EventRewardSlot>().RewardCharacter = SpecialRandomnewcharacter;
				specialrewardnewcharacter.transform.Find("RewardIcon").GetComponent<Image>().sprite = SpecialRandomnewcharacter.Sprite;
				if (ProgressManager.instance.IsThereRoomInTeam())
				{
					ProgressManager.instance.AddToTeam(SpecialRandomnewcharacter);
				}
				else if (RosterManager.instance.IsThereRoom())
				{
					RosterManager.instance.AddToRoster(SpecialRandomnewcharacter);
				}
				else
				{
					Debug.Log("This should never happen");
					SpaceFullReward = true;
					return;
				}
				break;

			case "REWARDSTEALCHARACTER":
				// The first enemy is removed before the room check, so with no space the enemy is
				// still lost and only the gold payout is given. The recruit is a new random
				// character, not the removed enemy, and its slot is labelled REWARDCHARACTER.
				ProgressManager.instance.EnemyTeam.RemoveAt(0);
				if (!RosterManager.instance.IsThereRoom() && !ProgressManager.instance.IsThereRoomInTeam())
				{
					SpaceFullReward = true;
					break;
				}

				CharacterTemplate reward_newcharacter = Instantiate(DataTables.instance.GetRandomCharacter());
				reward_newcharacter.Initialize(ActionValue);
				GameObject rward_newcharacter = GameObject.Instantiate(EventRewardSlotPrefab);
				rward_newcharacter.GetComponent<EventRewardSlot>().RewardType = "REWARDCHARACTER";
				rward_newcharacter.transform.SetParent(RewardsPanel, false);
				rward_newcharacter.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rward_newcharacter.GetComponent<EventRewardSlot>().RewardCharacter = reward_newcharacter;
				rward_newcharacter.transform.Find("RewardIcon").GetComponent<Image>().sprite = reward_newcharacter.Sprite;
				if (ProgressManager.instance.IsThereRoomInTeam())
				{
					ProgressManager.instance.AddToTeam(reward_newcharacter);
				}
				else if (RosterManager.instance.IsThereRoom())
				{
					RosterManager.instance.AddToRoster(reward_newcharacter);
				}
				else
				{
					Debug.Log("This should never happen");
					SpaceFullReward = true;
					return;
				}
				break;
			case "REWARDSPECIALEQUIPMENT":
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				// Special, cursed and trinket rewards are copied without Initialize, so
				// ActionValue plays no part for them.
				Equipment specialgearreward = Instantiate(DataTables.instance.GetRandomSpecialEquipment());
				GameObject specialrewardequipment = GameObject.Instantiate(EventRewardSlotPrefab);
				specialrewardequipment.GetComponent<EventRewardSlot>().RewardType = Action;
				specialrewardequipment.transform.SetParent(RewardsPanel, false);
				specialrewardequipment.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				specialrewardequipment.GetComponent<EventRewardSlot>().RewardItem = specialgearreward;
				specialrewardequipment.transform.Find("RewardIcon").GetComponent<Image>().sprite = specialgearreward.icon;
				InventoryManager.instance.AddToInventory(specialgearreward);
				break;
			case "REWARDCURSEDEQUIPMENT":
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				Equipment cursedgearreward = Instantiate(DataTables.instance.GetRandomCursedEquipment());
				GameObject cursedrewardequipment = GameObject.Instantiate(EventRewardSlotPrefab);
				cursedrewardequipment.GetComponent<EventRewardSlot>().RewardType = Action;
				cursedrewardequipment.transform.SetParent(RewardsPanel, false);
				cursedrewardequipment.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				cursedrewardequipment.GetComponent<EventRewardSlot>().RewardItem = cursedgearreward;
				cursedrewardequipment.transform.Find("RewardIcon").GetComponent<Image>().sprite = cursedgearreward.icon;
				InventoryManager.instance.AddToInventory(cursedgearreward);
				break;
			case "REWARDSPECIALTRINKET":
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				Equipment specialtrinketreward = Instantiate(DataTables.instance.GetRandomSpecialTrinket());
				GameObject specialtrinketrewardequipment = GameObject.Instantiate(EventRewardSlotPrefab);
				specialtrinketrewardequipment.GetComponent<EventRewardSlot>().RewardType = Action;
				specialtrinketrewardequipment.transform.SetParent(RewardsPanel, false);
				specialtrinketrewardequipment.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				specialtrinketrewardequipment.GetComponent<EventRewardSlot>().RewardItem = specialtrinketreward;
				specialtrinketrewardequipment.transform.Find("RewardIcon").GetComponent<Image>().sprite = specialtrinketreward.icon;
				InventoryManager.instance.AddToInventory(specialtrinketreward);
				break;
			case "REWARDIMPROVECHARACTER":
				// GainRandomStat's second argument picks the stat per case: 9 for the all-stat
				// cases, 0 for STR, 1 for AGI, 2 for WIS, 3 for VIT and 4 for ARM. Its return
				// value is stored on the slot as RewardValueHelper for display.
				GameObject reward_improved_allstats = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_allstats.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_allstats.transform.SetParent(RewardsPanel, false);
				reward_improved_allstats.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_allstats.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_allstats.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_allstats.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 9);
				reward_improved_allstats.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVESTR":
				GameObject reward_improved_str = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_str.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_str.transform.SetParent(RewardsPanel, false);
				reward_improved_str.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_str.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_str.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_str.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 0);
				reward_improved_str.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVEAGI":
				GameObject reward_improved_agi = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_agi.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_agi.transform.SetParent(RewardsPanel, false);
				reward_improved_agi.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_agi.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_agi.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_agi.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 1);
				reward_improved_agi.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVEWIS":
				GameObject reward_improved_wis = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_wis.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_wis.transform.SetParent(RewardsPanel, false);
				reward_improved_wis.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_wis.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_wis.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_wis.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 2);
				reward_improved_wis.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVEVIT":
				GameObject reward_improved_vit = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_vit.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_vit.transform.SetParent(RewardsPanel, false);
				reward_improved_vit.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_vit.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_vit.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_vit.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 3);
				reward_improved_vit.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVEARM":
				GameObject reward_improved_arm = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_improved_arm.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
				reward_improved_arm.transform.SetParent(RewardsPanel, false);
				reward_improved_arm.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_improved_arm.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_improved_arm.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_improved_arm.GetComponent<EventRewardSlot>().RewardValueHelper = AffectedCharacter.GainRandomStat(ActionValue, 4);
				reward_improved_arm.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDIMPROVETEAM":

				// Every non-null team slot gains stats and gets its own slot.
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					if (character != null)
					{
						GameObject reward_improved_allstats_team = GameObject.Instantiate(EventRewardSlotPrefab);
						reward_improved_allstats_team.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
						reward_improved_allstats_team.transform.SetParent(RewardsPanel, false);
						reward_improved_allstats_team.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
						reward_improved_allstats_team.GetComponent<EventRewardSlot>().RewardCharacter = character;
						reward_improved_allstats_team.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						reward_improved_allstats_team.GetComponent<EventRewardSlot>().RewardValueHelper = character.GainRandomStat(ActionValue, 9);
						reward_improved_allstats_team.transform.Find("RewardIcon").GetComponent<Image>().sprite = character.Sprite;
					}
				}
				break;
			case "REWARDREDUCEENEMYTEAMSTR":

				// Lowering enemy stats is shown green as a gain for the player; LoseRandomStat
				// takes the same stat numbering, 0, 2 and 4 in these three cases.
				foreach (CharacterTemplate enemy in ProgressManager.instance.EnemyTeam)
				{
					if (enemy != null)
					{
						GameObject reward_reduced_str = GameObject.Instantiate(EventRewardSlotPrefab);
						reward_reduced_str.GetComponent<EventRewardSlot>().RewardType = "REDUCED";
						reward_reduced_str.transform.SetParent(RewardsPanel, false);
						reward_reduced_str.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
						reward_reduced_str.GetComponent<EventRewardSlot>().RewardCharacter = enemy;
						reward_reduced_str.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						reward_reduced_str.GetComponent<EventRewardSlot>().RewardValueHelper = enemy.LoseRandomStat(ActionValue, 0);
						reward_reduced_str.transform.Find("RewardIcon").GetComponent<Image>().sprite = enemy.Sprite;
					}
				}
				break;
			case "REWARDREDUCEENEMYTEAMWIS":

				foreach (CharacterTemplate enemy in ProgressManager.instance.EnemyTeam)
				{
					if (enemy != null)
					{
						GameObject reward_reduced_wis = GameObject.Instantiate(EventRewardSlotPrefab);
						reward_reduced_wis.GetComponent<EventRewardSlot>().RewardType = "REDUCED";
						reward_reduced_wis.transform.SetParent(RewardsPanel, false);
						reward_reduced_wis.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
						reward_reduced_wis.GetComponent<EventRewardSlot>().RewardCharacter = enemy;
						reward_reduced_wis.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						reward_reduced_wis.GetComponent<EventRewardSlot>().RewardValueHelper = enemy.LoseRandomStat(ActionValue, 2);
						reward_reduced_wis.transform.Find("RewardIcon").GetComponent<Image>().sprite = enemy.Sprite;
					}
				}
				break;
			case "REWARDREDUCEENEMYTEAMARM":

				foreach (CharacterTemplate enemy in ProgressManager.instance.EnemyTeam)
				{
					if (enemy != null)
					{
						GameObject reward_reduced_arm = GameObject.Instantiate(EventRewardSlotPrefab);
						reward_reduced_arm.GetComponent<EventRewardSlot>().RewardType = "REDUCED";
						reward_reduced_arm.transform.SetParent(RewardsPanel, false);
						reward_reduced_arm.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
						reward_reduced_arm.GetComponent<EventRewardSlot>().RewardCharacter = enemy;
						reward_reduced_arm.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						reward_reduced_arm.GetComponent<EventRewardSlot>().RewardValueHelper = enemy.LoseRandomStat(ActionValue, 4);
						reward_reduced_arm.transform.Find("RewardIcon").GetComponent<Image>().sprite = enemy.Sprite;
					}
				}
				break;
			case "REWARDGAINPERK":
				// Without perk room there is no perk and the gold payout is given instead. The
				// perk GainPerk returns supplies the localization key, PERK/PERK_ plus its name.
				if (!AffectedCharacter.IsThereRoomForPerk())
				{
					SpaceFullReward = true;
					break;
				}
				Perk perkreward = AffectedCharacter.GainPerk(ActionValue, false);
				GameObject rewardperk = GameObject.Instantiate(EventRewardSlotPrefab);
				rewardperk.GetComponent<EventRewardSlot>().RewardType = "REWARDPERK";
				rewardperk.transform.SetParent(RewardsPanel, false);
				rewardperk.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				rewardperk.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				rewardperk.GetComponent<EventRewardSlot>().RewardValueHelper = LocalizationManager.GetTermTranslation("PERK/PERK_" + perkreward.name);
				rewardperk.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDINJUREENEMYONE":
				// Injures AffectedCharacter, whichever list it came from, and shows it as a green
				// gain.
				AffectedCharacter.CauseInjuryInTown(ActionValue);
				GameObject reward_injure_affected = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_injure_affected.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				reward_injure_affected.transform.SetParent(RewardsPanel, false);
				reward_injure_affected.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_injure_affected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_injure_affected.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				reward_injure_affected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDKILLENEMY":
				// Removes AffectedCharacter from the enemy team; when it is not there, List.Remove
				// changes nothing, yet the DEAD slot is still shown.
				ProgressManager.instance.EnemyTeam.Remove(AffectedCharacter);

				GameObject reward_killenemy = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_killenemy.GetComponent<EventRewardSlot>().RewardType = "DEAD";
				reward_killenemy.transform.SetParent(RewardsPanel, false);
				reward_killenemy.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_killenemy.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_killenemy.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDINJUREENEMYALL":
				foreach (CharacterTemplate character in ProgressManager.instance.EnemyTeam)
				{
					if (character != null)
					{
						character.CauseInjuryInTown(ActionValue);
						GameObject reward_injure_character = GameObject.Instantiate(EventRewardSlotPrefab);
						reward_injure_character.GetComponent<EventRewardSlot>().RewardType = "INJURED";
						reward_injure_character.transform.SetParent(RewardsPanel, false);
						reward_injure_character.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
						reward_injure_character.GetComponent<EventRewardSlot>().RewardCharacter = character;
						reward_injure_character.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						reward_injure_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = character.Sprite;
					}
				}
				break;
			case "REWARDTITLE":
				// GainTitle runs first so the title read for the localization key below is the new
				// one.
				AffectedCharacter.GainTitle(true);

				GameObject reward_title = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_title.GetComponent<EventRewardSlot>().RewardType = "REWARDTITLE";
				reward_title.GetComponent<EventRewardSlot>().RewardValueHelper = LocalizationManager.GetTranslation("TITLE/TITLE_" + AffectedCharacter.Title);
				reward_title.transform.SetParent(RewardsPanel, false);
				reward_title.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_title.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_title.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "REWARDBACKFROMDEAD":
				// Takes the character out of DeadHeroes, fully restores it and puts it into the
				// team, or the roster when the team is full; with neither free it stays out of
				// every list. The An Unexpected Reunion requirement only picks a dead hero while
				// one of them has room.
				ProgressManager.instance.DeadHeroes.Remove(AffectedCharacter);
				AffectedCharacter.FullRecovery();


				GameObject reward_backfromdead = GameObject.Instantiate(EventRewardSlotPrefab);
				reward_backfromdead.GetComponent<EventRewardSlot>().RewardType = Action;
				reward_backfromdead.transform.SetParent(RewardsPanel, false);
				reward_backfromdead.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				reward_backfromdead.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				reward_backfromdead.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;

				if (ProgressManager.instance.IsThereRoomInTeam())
				{
					ProgressManager.instance.AddToTeam(AffectedCharacter,0);


				}
				else if (RosterManager.instance.IsThereRoom())
				{

					RosterManager.instance.AddToRoster(AffectedCharacter);
				}
				break;
			case "REWARDHEALALL":
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					if (character != null)
					{
						// The amount FullRecovery returns is what the slot shows; members it did
						// not heal get no slot.
						int heal = character.FullRecovery();
						if (heal > 0)
						{
							GameObject reward_heal_character = GameObject.Instantiate(EventRewardSlotPrefab);
							reward_heal_character.GetComponent<EventRewardSlot>().RewardType = "HEALED";
							reward_heal_character.transform.SetParent(RewardsPanel, false);
							reward_heal_character.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
							reward_heal_character.GetComponent<EventRewardSlot>().RewardCharacter = character;
							reward_heal_character.GetComponent<EventRewardSlot>().RewardValue = heal;
							reward_heal_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = character.Sprite;
						}
					}
				}
				// Also heal the roster when a value is given
				if (ActionValue != 0)
				{
					// A non-zero ActionValue also zeroes every injured roster character's
					// InjuryCount and redraws the roster; the team bars are redrawn either way.
					foreach (CharacterTemplate rosterCharacter in RosterManager.instance.Roster)
					{
						if (rosterCharacter != null && rosterCharacter.InjuryCount > 0)
						{
							rosterCharacter.InjuryCount = 0;
						}
					}
					RosterManager.instance.RedrawRoster();
				}
				TownManager.instance.RedrawTeamBars();
				break;
			case "RANDOMIZESKILLS":
				// ActionValue 0 rerolls skills with RandomizeSkills; any other value calls
				// SuperSkills instead.
				if (ActionValue == 0)
				{
					AffectedCharacter.RandomizeSkills();
				}
				else
				{
					AffectedCharacter.SuperSkills();
				}
				GameObject randomizeskils = GameObject.Instantiate(EventRewardSlotPrefab);
				randomizeskils.GetComponent<EventRewardSlot>().RewardType = "RANDOMIZEDSKILLS";
				randomizeskils.transform.SetParent(RewardsPanel, false);
				randomizeskils.transform.GetComponent<Image>().color = new Color32(235, 235, 75, 255);
				randomizeskils.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				randomizeskils.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "RANDOMIZESKILLSENEMY":
				// Replaces AffectedCharacter with the first enemy for the rest of the event, so
				// later actions in the same pick and any follow-up event target that enemy.
				AffectedCharacter = ProgressManager.instance.EnemyTeam[0];
				if (ActionValue == 0)
				{
					AffectedCharacter.RandomizeSkills();
				}
				else
				{
					AffectedCharacter.SuperSkills();
				}
				GameObject randomizeskilsenemy = GameObject.Instantiate(EventRewardSlotPrefab);
				randomizeskilsenemy.GetComponent<EventRewardSlot>().RewardType = "BOOSTEDSKILLSENEMY";
				randomizeskilsenemy.transform.SetParent(RewardsPanel, false);
				randomizeskilsenemy.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				randomizeskilsenemy.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				randomizeskilsenemy.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "RANDOMIZESTATS":
				AffectedCharacter.ShuffleMainStats(ActionValue);
				GameObject randomizestats = GameObject.Instantiate(EventRewardSlotPrefab);
				randomizestats.GetComponent<EventRewardSlot>().RewardType = "RANDOMIZEDSTATS";
				randomizestats.transform.SetParent(RewardsPanel, false);
				randomizestats.transform.GetComponent<Image>().color = new Color32(235, 235, 75, 255);
				randomizestats.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				randomizestats.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				randomizestats.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				break;
			case "CHANGELUCK":
				// Changes EventLuckBonusDefault, not the EventLuckBonusTotal the rolls read. A
				// positive value gives a green INCREASELUCK slot; zero or a negative value gives a
				// red DECREASELUCK one.
				ProgressManager.instance.EventLuckBonusDefault = ProgressManager.instance.EventLuckBonusDefault + ActionValue;
				GameObject changeluck = GameObject.Instantiate(EventRewardSlotPrefab);
				changeluck.transform.SetParent(RewardsPanel, false);
				if (ActionValue > 0)
				{
					changeluck.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
					changeluck.GetComponent<EventRewardSlot>().RewardType = "INCREASELUCK";
				}
				else
				{
					changeluck.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
					changeluck.GetComponent<EventRewardSlot>().RewardType = "DECREASELUCK";
				}
				changeluck.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				changeluck.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				break;
			case "PAYGOLD":
				GameObject paygold = GameObject.Instantiate(EventRewardSlotPrefab);
				paygold.GetComponent<EventRewardSlot>().RewardType = Action;
				paygold.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				paygold.transform.SetParent(RewardsPanel, false);
				paygold.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				paygold.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				// When PAYGOLD is a choice's static action, it is charged here whatever the roll
				// was.
				ProgressManager.instance.ChangeGold(-ActionValue);
				break;
			case "FLESHFORGOLD":
				// Injures the character once and pays ActionValue gold, shown as two slots. If HP
				// is zero or below afterwards the injury slot reads DEAD, an achievement unlocks
				// and StopEvent blocks any follow-up event. The 2, 3 and 4 variants differ in the
				// injury count.
				AffectedCharacter.CauseInjuryInTown(1);
				GameObject fleshpayouts = GameObject.Instantiate(EventRewardSlotPrefab);
				fleshpayouts.GetComponent<EventRewardSlot>().RewardType = "REWARDGOLD";
				fleshpayouts.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				fleshpayouts.transform.SetParent(RewardsPanel, false);
				fleshpayouts.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				fleshpayouts.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				ProgressManager.instance.ChangeGold(ActionValue);

				GameObject flesh = GameObject.Instantiate(EventRewardSlotPrefab);
				flesh.transform.SetParent(RewardsPanel, false);
				flesh.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				flesh.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				flesh.GetComponent<EventRewardSlot>().RewardValue = 1;
				flesh.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				if (AffectedCharacter.CurrentHP <= 0)
				{
					flesh.GetComponent<EventRewardSlot>().RewardType = "DEAD";
					StopEvent = true;

					SteamAchievements.instance.UnlockSteamAchievement("ACH_KillByButcher");
				}
				else
				{
					flesh.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				}
				break;
			case "2FLESHFORGOLD":
				AffectedCharacter.CauseInjuryInTown(2);
				GameObject fleshpayouts2 = GameObject.Instantiate(EventRewardSlotPrefab);
				fleshpayouts2.GetComponent<EventRewardSlot>().RewardType = "REWARDGOLD";
				fleshpayouts2.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				fleshpayouts2.transform.SetParent(RewardsPanel, false);
				fleshpayouts2.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				fleshpayouts2.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				ProgressManager.instance.ChangeGold(ActionValue);

				GameObject flesh2 = GameObject.Instantiate(EventRewardSlotPrefab);
				flesh2.transform.SetParent(RewardsPanel, false);
				flesh2.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				flesh2.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				flesh2.GetComponent<EventRewardSlot>().RewardValue = 2;
				flesh2.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				if (AffectedCharacter.CurrentHP <= 0)
				{
					flesh2.GetComponent<EventRewardSlot>().RewardType = "DEAD";
					StopEvent = true;

					SteamAchievements.instance.UnlockSteamAchievement("ACH_KillByButcher");
				}
				else
				{
					flesh2.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				}
				break;
			case "3FLESHFORGOLD":
				AffectedCharacter.CauseInjuryInTown(3);
				// StopEvent is also set right after the injury here; the later check sets it again
				// and adds the DEAD label and the achievement.
				if (AffectedCharacter.CurrentHP <= 0)
				{
					StopEvent = true;
				}
				GameObject fleshpayouts3 = GameObject.Instantiate(EventRewardSlotPrefab);
				fleshpayouts3.GetComponent<EventRewardSlot>().RewardType = "REWARDGOLD";
				fleshpayouts3.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				fleshpayouts3.transform.SetParent(RewardsPanel, false);
				fleshpayouts3.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				fleshpayouts3.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				ProgressManager.instance.ChangeGold(ActionValue);

				GameObject flesh3 = GameObject.Instantiate(EventRewardSlotPrefab);
				flesh3.transform.SetParent(RewardsPanel, false);
				flesh3.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				flesh3.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				flesh3.GetComponent<EventRewardSlot>().RewardValue = 3;
				flesh3.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				if (AffectedCharacter.CurrentHP <= 0)
				{
					flesh3.GetComponent<EventRewardSlot>().RewardType = "DEAD";
					StopEvent = true;

					SteamAchievements.instance.UnlockSteamAchievement("ACH_KillByButcher");
				}
				else
				{
					flesh3.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				}
				break;
			case "4FLESHFORGOLD":
				AffectedCharacter.CauseInjuryInTown(4);
				if (AffectedCharacter.CurrentHP <= 0)
				{
					StopEvent = true;
				}
				GameObject fleshpayouts4 = GameObject.Instantiate(EventRewardSlotPrefab);
				fleshpayouts4.GetComponent<EventRewardSlot>().RewardType = "REWARDGOLD";
				fleshpayouts4.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				fleshpayouts4.transform.SetParent(RewardsPanel, false);
				fleshpayouts4.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				fleshpayouts4.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
				ProgressManager.instance.ChangeGold(ActionValue);

				GameObject flesh4 = GameObject.Instantiate(EventRewardSlotPrefab);
				flesh4.transform.SetParent(RewardsPanel, false);
				flesh4.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				flesh4.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				flesh4.GetComponent<EventRewardSlot>().RewardValue = 4;
				flesh4.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				if (AffectedCharacter.CurrentHP <= 0)
				{
					flesh4.GetComponent<EventRewardSlot>().RewardType = "DEAD";
					StopEvent = true;

					SteamAchievements.instance.UnlockSteamAchievement("ACH_KillByButcher");
				}
				else
				{
					flesh4.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				}
				break;
			case "PUNISHADDBOSS":
				CharacterTemplate randomEnemy = Instantiate(DataTables.instance.GetRandomBoss());
				// The new boss is appended when the enemy team has fewer than 4 members; with 4 or
				// more it replaces the entry at index 3. For example, enemies at indexes 0 to 3
				// keep 0 to 2 and lose 3.
				randomEnemy.Initialize(0, false, 0, 5);
				if (ProgressManager.instance.EnemyTeam.Count < 4)
				{
					ProgressManager.instance.EnemyTeam.Add(randomEnemy);
				}
				else
				{
					ProgressManager.instance.EnemyTeam[3] = randomEnemy;
				}
				GameObject enemyBossGet = GameObject.Instantiate(EventRewardSlotPrefab);
				enemyBossGet.transform.SetParent(RewardsPanel, false);
				enemyBossGet.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				enemyBossGet.GetComponent<EventRewardSlot>().RewardCharacter = randomEnemy;
				enemyBossGet.transform.Find("RewardIcon").GetComponent<Image>().sprite = randomEnemy.Sprite;
				enemyBossGet.GetComponent<EventRewardSlot>().RewardType = "PUNISHENEMYBOSS";
				break;
			case "PUNISHADDFULLBOSS":
				// Replaces the whole enemy team with four new bosses, each with its own red slot.
				ProgressManager.instance.EnemyTeam.Clear();
				for (int i = 0; i < 4; i++)
				{
					CharacterTemplate randomEnemyboss = Instantiate(DataTables.instance.GetRandomBoss());
					randomEnemyboss.Initialize(0, false, 0, 5);
					ProgressManager.instance.EnemyTeam.Add(randomEnemyboss);
					GameObject enemyBossGetall = GameObject.Instantiate(EventRewardSlotPrefab);
					enemyBossGetall.transform.SetParent(RewardsPanel, false);
					enemyBossGetall.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
					enemyBossGetall.GetComponent<EventRewardSlot>().RewardCharacter = randomEnemyboss;
					enemyBossGetall.transform.Find("RewardIcon").GetComponent<Image>().sprite = randomEnemyboss.Sprite;
					enemyBossGetall.GetComponent<EventRewardSlot>().RewardType = "PUNISHENEMYBOSS";
				}
				break;
			case "PUNISHINJUREONE":
				AffectedCharacter.CauseInjuryInTown(ActionValue);
				GameObject punish_injure_selected = GameObject.Instantiate(EventRewardSlotPrefab);
				punish_injure_selected.transform.SetParent(RewardsPanel, false);
				punish_injure_selected.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				punish_injure_selected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				punish_injure_selected.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				punish_injure_selected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				if (AffectedCharacter.CurrentHP <= 0)
				{
					punish_injure_selected.GetComponent<EventRewardSlot>().RewardType = "DEAD";
				}
				else
				{
					punish_injure_selected.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				}
				break;
			case "PUNISHINJUREONEMAX":

				// The injury amount is 9 minus the current injury count, so a character at 3
				// injuries receives 6; the slot always reads INJURED, without an HP check.
				ActionValue = 9 - AffectedCharacter.InjuryCount;

				AffectedCharacter.CauseInjuryInTown(ActionValue);
				GameObject punish_injure_selected_max = GameObject.Instantiate(EventRewardSlotPrefab);
				punish_injure_selected_max.transform.SetParent(RewardsPanel, false);
				punish_injure_selected_max.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				punish_injure_selected_max.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				punish_injure_selected_max.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
				punish_injure_selected_max.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				punish_injure_selected_max.GetComponent<EventRewardSlot>().RewardType = "INJURED";
				break;
			case "PUNISHINJUREALL":
				{
					// Members for whom InjuryCount plus ActionValue reaches 10 are collected and
					// injured after the loop with a DEAD slot; the rest are injured with an
					// INJURED slot. For example 7 plus 3 gives DEAD and 6 plus 3 gives INJURED.
					// The label comes from this sum, not from HP.
					List<CharacterTemplate> deadcharacterlist = new List<CharacterTemplate>();
					foreach (CharacterTemplate character in ProgressManager.instance.Team)
					{
						if (character != null)
						{
							if ((character.InjuryCount + ActionValue) >= 10)
							{
								deadcharacterlist.Add(character);
							}
							else
							{
								character.CauseInjuryInTown(ActionValue);
								GameObject punish_injure_character = GameObject.Instantiate(EventRewardSlotPrefab);
								punish_injure_character.transform.SetParent(RewardsPanel, false);
								punish_injure_character.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
								punish_injure_character.GetComponent<EventRewardSlot>().RewardCharacter = character;
								punish_injure_character.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
								punish_injure_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = character.Sprite;
								punish_injure_character.GetComponent<EventRewardSlot>().RewardType = "INJURED";
							}
						}
					}

					// Turn excessive injury into kills
					if (deadcharacterlist.Count > 0)
					{
						foreach (CharacterTemplate deadcharacter in deadcharacterlist)
						{
							deadcharacter.CauseInjuryInTown(ActionValue);
							GameObject punish_injure_character = GameObject.Instantiate(EventRewardSlotPrefab);
							punish_injure_character.transform.SetParent(RewardsPanel, false);
							punish_injure_character.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
							punish_injure_character.GetComponent<EventRewardSlot>().RewardCharacter = deadcharacter;
							punish_injure_character.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
							punish_injure_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = deadcharacter.Sprite;
							punish_injure_character.GetComponent<EventRewardSlot>().RewardType = "DEAD";
						}
					}
				}
				break;
			case "PUNISHINJUREALLEXCEPT":
				{
					// Same as PUNISHINJUREALL, but AffectedCharacter is spared.
					List<CharacterTemplate> deadcharacterlist = new List<CharacterTemplate>();
					foreach (CharacterTemplate character in ProgressManager.instance.Team)
					{
						if (character != null && character != AffectedCharacter)
						{
							if ((character.InjuryCount + ActionValue) >= 10)
							{
								deadcharacterlist.Add(character);
							}
							else
							{
								character.CauseInjuryInTown(ActionValue);
								GameObject punish_injure_character = GameObject.Instantiate(EventRewardSlotPrefab);
								punish_injure_character.transform.SetParent(RewardsPanel, false);
								punish_injure_character.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
								punish_injure_character.GetComponent<EventRewardSlot>().RewardCharacter = character;
								punish_injure_character.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
								punish_injure_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = character.Sprite;
								punish_injure_character.GetComponent<EventRewardSlot>().RewardType = "INJURED";
							}
						}
					}

					// Turn excessive injury into kills
					if (deadcharacterlist.Count > 0)
					{
						foreach (CharacterTemplate deadcharacter in deadcharacterlist)
						{
							deadcharacter.CauseInjuryInTown(ActionValue);
							GameObject punish_injure_character = GameObject.Instantiate(EventRewardSlotPrefab);
							punish_injure_character.transform.SetParent(RewardsPanel, false);
							punish_injure_character.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
							punish_injure_character.GetComponent<EventRewardSlot>().RewardCharacter = deadcharacter;
							punish_injure_character.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
							punish_injure_character.transform.Find("RewardIcon").GetComponent<Image>().sprite = deadcharacter.Sprite;
							punish_injure_character.GetComponent<EventRewardSlot>().RewardType = "DEAD";
						}
					}

				}
				break;
			case "PUNISHKILLUNIT":
				// The kill, abandon and retire cases differ only in the flags given to
				// PermanentlyKillUnit and in the slot label; only this one unlocks an achievement.
				ProgressManager.instance.PermanentlyKillUnit(AffectedCharacter);
				GameObject punish_kill_selected = GameObject.Instantiate(EventRewardSlotPrefab);
				punish_kill_selected.transform.SetParent(RewardsPanel, false);
				punish_kill_selected.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				punish_kill_selected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				punish_kill_selected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				punish_kill_selected.GetComponent<EventRewardSlot>().RewardType = "DEAD";

				SteamAchievements.instance.UnlockSteamAchievement("ACH_FriendAbandoned");

				break;
			case "PUNISHABANDONUNIT":
				ProgressManager.instance.PermanentlyKillUnit(AffectedCharacter,true, true);
				GameObject punish_abandon_selected = GameObject.Instantiate(EventRewardSlotPrefab);
				punish_abandon_selected.transform.SetParent(RewardsPanel, false);
				punish_abandon_selected.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				punish_abandon_selected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				punish_abandon_selected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				punish_abandon_selected.GetComponent<EventRewardSlot>().RewardType = "ABANDON";
				break;
			case "PUNISHRETIREUNIT":
				ProgressManager.instance.PermanentlyKillUnit(AffectedCharacter, false, true);
				GameObject punish_retire_selected = GameObject.Instantiate(EventRewardSlotPrefab);
				punish_retire_selected.transform.SetParent(RewardsPanel, false);
				punish_retire_selected.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				punish_retire_selected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				punish_retire_selected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				punish_retire_selected.GetComponent<EventRewardSlot>().RewardType = "RETIRED";
				break;
			case "RITUALGAINBOSS":


				// The loop redraws the second member up to 31 times, and if it still matches the
				// first it becomes null, so only one member dies. The boss joins the team through
				// AddToTeam after the deaths.
				CharacterTemplate character1 = ProgressManager.instance.GetRandomTeamMember();
				CharacterTemplate character2 = ProgressManager.instance.GetRandomTeamMember();

				// Just in case there's a team of 1 without possiblity of getting 2 different member
				int iterations = 0;
				while (character1 == character2)
				{
					character2 = ProgressManager.instance.GetRandomTeamMember();
					if (iterations >= 30)
					{
						character2 = null;
						break;
					}
					iterations += 1;
				}

				// Character1 dies
				ProgressManager.instance.PermanentlyKillUnit(character1);

				GameObject ritual_kill1 = GameObject.Instantiate(EventRewardSlotPrefab);
				ritual_kill1.transform.SetParent(RewardsPanel, false);
				ritual_kill1.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				ritual_kill1.GetComponent<EventRewardSlot>().RewardCharacter = character1;
				ritual_kill1.transform.Find("RewardIcon").GetComponent<Image>().sprite = character1.Sprite;
				ritual_kill1.GetComponent<EventRewardSlot>().RewardType = "DEAD";

				// Character2 dies
				if (character2 != null)
				{
					ProgressManager.instance.PermanentlyKillUnit(character2);

					GameObject ritual_kill2 = GameObject.Instantiate(EventRewardSlotPrefab);
					ritual_kill2.transform.SetParent(RewardsPanel, false);
					ritual_kill2.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
					ritual_kill2.GetComponent<EventRewardSlot>().RewardCharacter = character2;
					ritual_kill2.transform.Find("RewardIcon").GetComponent<Image>().sprite = character2.Sprite;
					ritual_kill2.GetComponent<EventRewardSlot>().RewardType = "DEAD";
				}


				CharacterTemplate boss = Instantiate(DataTables.instance.GetRandomBoss());
				boss.Initialize(0, false, 0, 5);
				ProgressManager.instance.AddToTeam(boss,0);

				GameObject ritual_gain = GameObject.Instantiate(EventRewardSlotPrefab);
				ritual_gain.transform.SetParent(RewardsPanel, false);
				ritual_gain.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				ritual_gain.GetComponent<EventRewardSlot>().RewardCharacter = boss;
				ritual_gain.transform.Find("RewardIcon").GetComponent<Image>().sprite = boss.Sprite;
				ritual_gain.GetComponent<EventRewardSlot>().RewardType = "RITUALGAINBOSS";
				break;
			case "PUNISHIMPROVEENEMYALL":

				// Every non-null enemy gains stats on all-stat index 9, shown red as a loss for
				// the player.
				foreach (CharacterTemplate enemy in ProgressManager.instance.EnemyTeam)
				{
					if (enemy != null)
					{
						GameObject punish_improved_enemy = GameObject.Instantiate(EventRewardSlotPrefab);
						punish_improved_enemy.GetComponent<EventRewardSlot>().RewardType = "IMPROVED";
						punish_improved_enemy.transform.SetParent(RewardsPanel, false);
						punish_improved_enemy.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
						punish_improved_enemy.GetComponent<EventRewardSlot>().RewardCharacter = enemy;
						punish_improved_enemy.GetComponent<EventRewardSlot>().RewardValue = ActionValue;
						punish_improved_enemy.GetComponent<EventRewardSlot>().RewardValueHelper = enemy.GainRandomStat(ActionValue, 9);
						punish_improved_enemy.transform.Find("RewardIcon").GetComponent<Image>().sprite = enemy.Sprite;
					}
				}
				break;
			case "EQUIPMENTANDKILL":
				// With a full inventory the case stops before the kill, so the character survives
				// and only the gold payout is given. Otherwise the equipment is granted and then
				// AffectedCharacter is permanently killed.
				if (!InventoryManager.instance.IsThereRoom())
				{
					SpaceFullReward = true;
					break;
				}
				Equipment killGearReward = Instantiate(DataTables.instance.GetRandomEquipment(EquipmentSlot.Random, classType.Balanced));
				killGearReward.Initialize(ActionValue);
				GameObject killGearEquipment = GameObject.Instantiate(EventRewardSlotPrefab);
				killGearEquipment.GetComponent<EventRewardSlot>().RewardType = "REWARDEQUIPMENT";
				killGearEquipment.transform.SetParent(RewardsPanel, false);
				killGearEquipment.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
				killGearEquipment.GetComponent<EventRewardSlot>().RewardItem = killGearReward;
				killGearEquipment.transform.Find("RewardIcon").GetComponent<Image>().sprite = killGearReward.icon;
				InventoryManager.instance.AddToInventory(killGearReward);
				ProgressManager.instance.PermanentlyKillUnit(AffectedCharacter);
				GameObject kill_char_selected = GameObject.Instantiate(EventRewardSlotPrefab);
				kill_char_selected.transform.SetParent(RewardsPanel, false);
				kill_char_selected.transform.GetComponent<Image>().color = new Color32(255, 122, 122, 255);
				kill_char_selected.GetComponent<EventRewardSlot>().RewardCharacter = AffectedCharacter;
				kill_char_selected.transform.Find("RewardIcon").GetComponent<Image>().sprite = AffectedCharacter.Sprite;
				kill_char_selected.GetComponent<EventRewardSlot>().RewardType = "DEAD";
				break;
		}
		if (SpaceFullReward)
		{
			GameObject rewardspacefull = GameObject.Instantiate(EventRewardSlotPrefab);
			// The payout is 8% of current gold, rounded, plus 1: 250 gold gives 20 + 1 = 21, and 0
			// gold gives 1. It is computed before the gold is added.
			int calculatedreward = Mathf.RoundToInt(ProgressManager.instance.GetGold() * 0.08f) + 1;
			rewardspacefull.GetComponent<EventRewardSlot>().RewardType = "REWARDSPACEFULL";
			rewardspacefull.GetComponent<EventRewardSlot>().RewardValue = calculatedreward;
			rewardspacefull.transform.SetParent(RewardsPanel, false);
			rewardspacefull.transform.GetComponent<Image>().color = new Color32(125, 220, 125, 255);
			rewardspacefull.transform.Find("RewardIcon").GetComponent<Image>().sprite = GoldReward;
			ProgressManager.instance.ChangeGold(calculatedreward);
			return;
		}
	}


	/// <summary>
	/// Unity's Destroy takes effect at the end of the frame, so the children can be iterated while
	/// they are marked; they still count as children until then.
	/// </summary>
	public void DestroyChoices()
	{
		foreach (Transform child in ChoicesPanel)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public void CreateLeavebutton()
	{
		// Clearing the saved event before saving means a reload does not resume this finished
		// event; the stored character index goes back to 0.
		ProgressManager.instance.CurrentEvent = null;
		ProgressManager.instance.CurrentEventAffectedCharacter = 0;
		SaveManager.instance.Save(false);
		AudioManager.instance.AudioEffect("EventChoice");
		LeaveButton.gameObject.SetActive(true);
		Dictionary<GameObject, float> fadeinbutton = new Dictionary<GameObject, float>();
		fadeinbutton.Add(LeaveButton.gameObject, 1);
		// The leave button fades to full alpha with no delay and becomes interactable when done.
		StartCoroutine(FadeInChoices(fadeinbutton));
	}

	public void CloseEvent()
	{
		// Removes this event's reward slots and hides the panels; clearing NextEvent,
		// ContinuationEvent and AffectedCharacter lets the next PrepareEvent or StartEvent draw a
		// new event and character.
		if (RewardsPanel.childCount > 0)
		{
			foreach (Transform child in RewardsPanel)
			{
				GameObject.Destroy(child.gameObject);
			}
		}
		UIManager.instance.CloseAllTooltips();
		LeaveButton.gameObject.SetActive(false);
		RewardsPanel.gameObject.SetActive(false);
		EventPanel.gameObject.SetActive(false);
		NextEvent = null;
		ContinuationEvent = false;
		AffectedCharacter = null;

		AudioManager.instance.AudioEffect("EventEnd");
		AudioManager.instance.PlayMusic("Town");

    }

	/// <summary>
	/// Returns whether an event with this title can run now, and for some titles picks
	/// AffectedCharacter as a side effect; titles not listed always pass. PrepareEvent and
	/// StartEvent call it on each draw and discard events that fail.
	/// </summary>
	public bool CheckUniqueRequirements(string Title)
	{
		bool Successful = true;
		// Unique special quests that have specific requirements, if any of these fails - we try again finding an event
		switch (Title)
		{
			case "An Unexpected Reunion":
				// Needs at least one dead hero and room in the team or roster; a random dead hero
				// then becomes the affected character, as the REWARDBACKFROMDEAD action expects.
				if (ProgressManager.instance.DeadHeroes.Count <= 0 || (!ProgressManager.instance.IsThereRoomInTeam() && !RosterManager.instance.IsThereRoom()))
				{
					Successful = false;
					break;
				}
				else
				{
					AffectedCharacter = ProgressManager.instance.DeadHeroes[UnityEngine.Random.Range(0, ProgressManager.instance.DeadHeroes.Count)];
				}
				break;
			case "Tending To The Broken":
				Successful = false;
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					// Passes when any team member has injuries and gold is at least 100, that is
					// more than 99.
					if (character != null && character.InjuryCount > 0 && ProgressManager.instance.GetGold() > 99)
					{
						Successful = true;
					}
				}
				break;
			case "An Original Coctail":
				// Always passes and makes a random enemy the affected character.
				AffectedCharacter = ProgressManager.instance.EnemyTeam[UnityEngine.Random.Range(0, ProgressManager.instance.EnemyTeam.Count)];
				break;
			case "Shady Services":
				// Needs two or more enemies and at least 70 gold; a random enemy then becomes the
				// affected character.
				if (ProgressManager.instance.EnemyTeam.Count < 2 || ProgressManager.instance.GetGold() < 70)
				{
					Successful = false;
					break;
				}
				else
				{
					AffectedCharacter = ProgressManager.instance.EnemyTeam[UnityEngine.Random.Range(0, ProgressManager.instance.EnemyTeam.Count)];
				}
				break;
			case "Fame With A Price":
				// In these cases an empty branch means pass and only the else sets failure; here
				// the progression level must be at least 3.
				if (ProgressManager.instance.ProgressionLevel >= 3)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Dark Reflections":
			case "Ancient Words":
			case "The Local Butcher":
                // These three titles need a progression level of at least 2.
                if (ProgressManager.instance.ProgressionLevel >= 2)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
            case "Special Prices":
				// Needs at least two team members; Grim Awakening below also fails in endless
				// mode.
				if (ProgressManager.instance.GetTeamSize() >= 2)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Grim Awakening":
				if (ProgressManager.instance.GetTeamSize() >= 2 && !GlobalVariables.instance.EndlessModeActivated)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "A Place For The Lost":
				if (ProgressManager.instance.GetTeamSize() >= 2)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Money Talks":
				// Gold thresholds for the next cases: 600, 50, 30 and 80, then 200 and 100 for the
				// grouped titles.
				if (ProgressManager.instance.GetGold() >= 600)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Dreaming Of Riches":
				if (ProgressManager.instance.GetGold() >= 50)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
            case "The Downtrodden":
				if (ProgressManager.instance.GetGold() >= 30)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "A Shifty Bookdealer":
				if (ProgressManager.instance.GetGold() >= 80)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "A Far Away Prince":
			case "Forgotten Deeds":
			case "Self-Discovery":
				if (ProgressManager.instance.GetGold() >= 200)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Raise The Pitchforks!":
			case "The Bystander Effect":
			case "A Challenger Appears":
				if (ProgressManager.instance.GetGold() >= 100)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "A Message From The Top":
				// Keeps AffectedCharacter when it has fewer than 8 injuries, otherwise redraws
				// from the team, or from the roster when the team is empty, for up to 21 checks.
				// If none qualifies the event fails, leaving the last drawn character in
				// AffectedCharacter.
				int iterations = 0;

				do
				{
					if (AffectedCharacter.InjuryCount < 8)
					{
						return Successful;
					}
					else if (ProgressManager.instance.GetTeamSize() > 0)
					{
						AffectedCharacter = ProgressManager.instance.GetRandomTeamMember();
					}
					else if (RosterManager.instance.Roster.Count > 0)
					{
						AffectedCharacter = RosterManager.instance.Roster[Random.Range(0, RosterManager.instance.Roster.Count)];
					}
					iterations++;

				} while (iterations <= 20);
				Successful = false;
				break;
			case "Old Alliances":
				// Needs at least two enemies.
				if (ProgressManager.instance.EnemyTeam.Count >= 2)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "Fan Encounter":
				Successful = false;
				// Scans team slots in order and stops at the first empty one; the first titled
				// member before it becomes the affected character.
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					if (character == null)
					{
						break;
					}
					else if (character.Title != "")
					{
						AffectedCharacter = character;
						Successful = true;
						break;
					}
				}
				break;
			case "Yearning For Rest":
				// Fails in endless mode; otherwise needs a member with more than 5 wins and losses
				// combined. The loop does not stop at a match, so the last such member in team
				// order is chosen: of members with 6 and 8 fights, the later one wins.
				Successful = false;
				if (GlobalVariables.instance.EndlessModeActivated)
				{
					break;
				}
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					if (character != null && (character.WinCount + character.LossCount) > 5)
					{
						AffectedCharacter = character;
						Successful = true;
					}
				}
				break;
			case "Depraved Rituals":
				if (ProgressManager.instance.GetTeamSize() >= 3)
				{

				}
				else
				{
					Successful = false;
					break;
				}
				break;
			case "An Everyday Hero":
				// Picks the last team member without a title; fails when every member has one.
				Successful = false;
				foreach (CharacterTemplate character in ProgressManager.instance.Team)
				{
					if (character != null && character.Title == "")
					{
						AffectedCharacter = character;
						Successful = true;
					}
				}
				break;
			case "Wicked Charms":
				// Needs at least 100 gold.
				if (ProgressManager.instance.GetGold() < 100)
				{
					Successful = false;
					break;
				}
				break;
            default:
				break;
		}
		return Successful;
	}

	/// <summary>
	/// Raises BookCanvas alpha by twice the frame time each frame, so a book starting at 0 is
	/// opaque after about half a second; a call made while a run is active does nothing.
	/// </summary>
	public IEnumerator FadeInEventBook()
	{
		if (bookFadeStarted)
			yield break;
		bookFadeStarted = true;

		while (BookCanvas.alpha < 1)
		{
			BookCanvas.alpha += Time.deltaTime * 2.0f;
			yield return null;
		}
		bookFadeStarted = false;

	}

	/// <summary>
	/// After the delay, fades each object's CanvasGroup in turn up to its target: EventText at 1.5
	/// per second, about two thirds of a second to full, buttons at 3 per second, so a disabled
	/// button reaching 0.6 takes about 0.2 seconds. Objects already at or above their target are
	/// skipped; every entry needs a CanvasGroup.
	/// </summary>
	public IEnumerator FadeInChoices(Dictionary<GameObject, float> FadeInList, float delay = 0.0f)
	{
		if (fadeStarted)
			yield break;
		fadeStarted = true;

		yield return new WaitForSeconds(delay);

		foreach (KeyValuePair<GameObject, float> Choice in FadeInList)
		{
			CanvasGroup canvas = Choice.Key.GetComponent<CanvasGroup>();
			while (canvas.alpha < Choice.Value)
			{
				if (Choice.Key == EventText.gameObject)
				{
					canvas.alpha += Time.deltaTime * 1.5f;
				}
				else
				{
					canvas.alpha += Time.deltaTime * 3.0f;
				}
				yield return null;
			}
		}

		// Buttons become interactable only after all fades; a button whose component was disabled
		// for lack of gold or space still ignores clicks.
		foreach (KeyValuePair<GameObject, float> Choice in FadeInList)
		{
			if (Choice.Key.GetComponent<Button>())
			{
				Choice.Key.GetComponent<Button>().interactable = true;
			}
		}





		fadeStarted = false;

	}
}
