using I2.Loc;
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//This is an UI manager designed specifically to handle the various UIs the heroteam might visit in town before going to a fight
public class TownManager : MonoBehaviour
{
    public static TownManager instance;

    public Transform RecruitPanel, RecruitBackground, ShopPanel, ShopBackground, Inventory, Roster, TeamPanel, LobbyBackground, LobbyEnemyTeamPanel, SellWindow, GuildHouseBackground, ProgressionWindow, EndlessWindow;
    public Transform ProgressionLevel1FightPanel, ProgressionLevel2FightPanel, ProgressionLevel3FightPanel, ProgressionLevel4FightPanel, ProgressionLevel5FightPanel;
    public List<Transform> ProgressionLevelPanels = new List<Transform>();
    public CanvasGroup ProgressionL1Canvas, ProgressionL2Canvas, ProgressionL3Canvas, ProgressionL4Canvas, ProgressionL5Canvas;

    int clickcounter = 0;
    public Image ProgressionTrophy, ProgressionTroplyGlow;

    public GameObject ProgressionEmptySlot;

    public Sprite ProgressionVictory, ProgressionLoss, ProgressionNextFight, ProgressionFutureFight;
    public GameObject LobbyEnemyTeamSlot, RecruitSlot;
    public TextMeshProUGUI GoldAmount, GloryLevel, Challenges, Difficulty;
    public List<CharacterTemplate> RecruitableList = new List<CharacterTemplate>();

    public List<Item> ShopList = new List<Item>();
    List<GameObject> ShopSlotList = new List<GameObject>();
    public GameObject ShopSlot, RewardPopUp, InfoScreenBackground;
    public CanvasGroup RewardPopUpCanvas, InfoScreenCanvas;
    public Image RewardPopUpImage;
    public TextMeshProUGUI RewardPopUpText;
    private bool RewardActive, RewardFirst, InfotextActive, ShowInfotext;
    public Dictionary<string, Sprite> NewRewards = new Dictionary<string, Sprite>();

    bool VictoryAnimationActive;
    public GameObject VictoryAnimationTrophy, VictoryAnimationGlow;

    public bool EventStarted, ShowDemandNotification;

    string RewardText;
    public string StoredInfoText;
    public TextMeshProUGUI RosterCount, InventoryCount, EnemyTeamName, EndlessCounter, EmperorDemand, EmperorDesire, InfoScreenText, SellButtonText;
    public GameObject FirstTimeRecruitText, FirstTimeDemandText, FirstTimeInjuryText;
    public TooltippableGeneral EmperorDemandTooltip, EmperorDesireTooltip;
    public Sprite Unlock1, Unlock2, Unlock3;

    public GameObject EndScreenPanel, EndScreenLaurel, EndScreenThorns, FirstTimeVictoryText;
    public TextMeshProUGUI EndScreenTitle, EndScreenDescription1, EndScreenDescription2, EndScreenTeamName, EndScreenDetails;
    public Button EndScreenMainMenuButton;

    //Connected UIs
    public Transform EventPanel, EventChoicesPanel, EventTextPanel, EventPicturePanel, EventLeaveButton, EventRewardsPanel, RosterPanel, InventoryItemPanel;
    public Transform H1EquipBar, H2EquipBar, H3EquipBar, H4EquipBar;

    private void Awake()
    {
        // A second TownManager, for example one from a reloaded scene while the old one still
        // exists, destroys itself. The first instance keeps the static reference.
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of TownManager found!");
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    private void Start()
    {
        //if any leftover rewards from before; clear them
        NewRewards.Clear();

        AudioManager.instance.StopAudienceSounds();

        // Both branches set the same header labels. Changes to the glory, challenge or difficulty
        // text have to be made in both.
        if (SaveManager.instance.LoadActive)
        {
            // A loaded save restores shop, recruits, demands and enemy team through LoadComponent.
            // For that reason InitiateShop and InitiateRecruits are not called on this path.
            SaveManager.instance.LoadComponent("TownManager");
            ProgressManager.instance.ReCheckLuckBonus();

            //There are a few UI elements that is best to handle here
            if(GlobalVariables.instance.GloryLevel > 0)
            {
                GloryLevel.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_glorytitle") + ": " + GlobalVariables.instance.GloryLevel);
                GloryLevel.gameObject.SetActive(true);
            }
            if(GlobalVariables.instance.CountChallenges() > 0)
            {
                Challenges.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_challenges") + ": " + GlobalVariables.instance.CountChallenges());
                Challenges.gameObject.SetActive(true);
            }

            // Difficulty value 2 is shown as normal; every other value is shown as relaxed.
            if(GlobalVariables.instance.ChosenGameDifficulty == 2)
            {
                Difficulty.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_normal"));
            }
            else
            {
                Difficulty.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_relaxed"));
            }

            //If the save state is in event, the event needs to be reloaded
            if (ProgressManager.instance.CurrentEvent != null)
            {
                EventController.instance.StartEvent();
            }
            //Else play music when entering town
            else
            {
                AudioManager.instance.PlayMusic("Town");
            }
        }
        else
        {
            //In case Triangle bonus triggers at the start of the game
            ProgressManager.instance.ReCheckLuckBonus();

            //In town always a number of recruits and shop items are ready to equip the team
            InitiateShop();
            InitiateRecruits();

            //Check if the game is won or lost for displaying the result
            ProgressManager.instance.CheckProgressionStatus();

            //There are a few UI elements that is best to handle here
            if (GlobalVariables.instance.GloryLevel > 0)
            {
                GloryLevel.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_glorytitle") + ": " + GlobalVariables.instance.GloryLevel);
                GloryLevel.gameObject.SetActive(true);
            }
            if (GlobalVariables.instance.CountChallenges() > 0)
            {
                Challenges.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_challenges") + ": " + GlobalVariables.instance.CountChallenges());
                Challenges.gameObject.SetActive(true);
            }

            if (GlobalVariables.instance.ChosenGameDifficulty == 2)
            {
                Difficulty.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_normal"));
            }
            else
            {
                Difficulty.SetText(LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_relaxed"));
            }

            //If town is entered after loss or victory; don't reset emperor demands and skip event start
            if (ProgressManager.instance.GameHasEnded)
            {
                // This branch returns early. It never reaches the common drawing below, so roster,
                // inventory, HP/MP reset and the progression chart are not redrawn after a won or
                // lost game.
                RedrawTeamBars();               //Team needs to be drawn before reconnecting the (empty) bars to the managers                                   
                ReconnectBars();                //Reconnect the emtpy lists to inventory, roster, equipment and team. Readying the managers for drawing the collection
                EquipmentManager.instance.RedrawGear();     //If equipment needs to be drawn on progression characters, calculate triangle and add match-up bonus etc.

                //In case something has been won or sold
                UpdateGold();

                //NoEventStart
                return;
            }
            else
            {
                //Prepares emperor demands in case the triggering event hasn't happened yet
                ProgressManager.instance.CreateEmperorDemands();
                //Prepare the enemy team for display at the lobby
                ProgressManager.instance.CreateEnemyTeam(ChangingVariables.instance.EnemyTeamRarity, ChangingVariables.instance.EnemyTeamRarityPoints, ChangingVariables.instance.EnemyItemRarityPoints);

                // Any team member whose title check passes gets a pop-up. The text is also the key
                // in NewRewards, so two identical texts would make Dictionary.Add throw
                // ArgumentException.
                foreach (CharacterTemplate templateCharacter in ProgressManager.instance.Team)
                {
                    if (templateCharacter != null && templateCharacter.CheckTitleValidity())
                    {
                        string Temp = LocalizationManager.GetTranslation("Z.ADDITIONAL/Z.ADDITIONAL_earnedtitle");
                        Temp = Temp.Replace("<CHAR>", templateCharacter.Charname);
                        // The replacement deliberately leaves the second color tag open and the
                        // "+3 " text dangling. The stat gain, perk line and the closing </color>
                        // are appended in the next statement.
                        Temp = Temp.Replace("<TITLE>","\n<color=#F69696>" + LocalizationManager.GetTranslation("TITLE/TITLE_" + templateCharacter.Title) + "</color><color=#64E632>\n+3 ");
                        NewRewards.Add(Temp + templateCharacter.GetTranslatedTitleStatGain() + "\n" + LocalizationManager.GetTranslation("UI.GENERAL/UI.GENERAL_perk") + ": " + templateCharacter.GetTranslatedPerkName() + "</color>", templateCharacter.Sprite);
                    }
                }

                //If new round; prepare Event first and save game
                if (ProgressManager.instance.ProgressionList.Count > 0)
                {
                    // The event is prepared and the game saved before any reward pop-up starts. A
                    // reload therefore resumes at the prepared event, which the load branch above
                    // restarts through StartEvent.
                    EventController.instance.PrepareEvent();
                    SaveManager.instance.Save(true);
                }

                // Rewards are shown before the event because ShowReward opens EventPanel. When the
                // pop-ups finish, ShowReward itself starts the event or the info screen.
                if (NewRewards.Count > 0)
                {
                    //If newrewards; show them first, since enemies are being shown also
                    StartCoroutine(ShowReward(NewRewards, 2.5f));
                }

                //If there is no info to give and no rewards nor a game won/lost; start the event
                if (!InfotextActive && !RewardActive && !ShowInfotext && ProgressManager.instance.ProgressionList.Count > 0 && !ProgressManager.instance.GameHasEnded)
                {
                    EventController.instance.StartEvent();
                }

                //First time play through; Explain the recruit process and demands tab in case events pipe up other stuff to explain
                if (ProgressManager.instance.ProgressionList.Count == 0)
                {
                    StoredInfoText = LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_managermsg1");
                    StartCoroutine(ShowInfo());
                    FirstTimeRecruitText.SetActive(true);
                }
            }
        }       

        //Enemy Team name
        EnemyTeamName.SetText(ProgressManager.instance.EnemyTeamName);

        // The order matters: team portraits first, then the manager references, then the managers
        // draw into those references. The managers would otherwise draw into panels from the
        // previous scene.
        RedrawTeamBars();               //Team needs to be drawn before reconnecting the (empty) bars to the managers                                   
        ReconnectBars();                //Reconnect the emtpy lists to inventory, roster, equipment and team. Readying the managers for drawing the collection

        //Draw Roster and Inventory
        RosterManager.instance.RedrawRoster();
        InventoryManager.instance.RedrawInventory();
        EquipmentManager.instance.RedrawGear();     //If equipment needs to be drawn on progression characters, calculate triangle and add match-up bonus etc.
        EquipmentManager.instance.RecheckGear();    //Refreshes character item tooltips

        //In case something has been won or sold
        UpdateGold();

        foreach (CharacterTemplate character in ProgressManager.instance.Team)
        {
            if(character != null)
            {
                // Injuries scale current HP down in tenths, e.g. InjuryCount 3 and HP 50 give
                // round(0.7 * 50) = 35. At InjuryCount 10 or more the result is zero or negative,
                // because nothing clamps it here.
                character.CurrentHP = Mathf.RoundToInt(((10 - character.InjuryCount) / 10f) * character.HP.GetValue());
                // Clamping to 0..int.MaxValue only removes negative values. The character always
                // leaves town with its full MP value.
                character.CurrentMP = Mathf.Clamp(character.MP.GetValue(), 0, int.MaxValue);        //Very tricky, this value means MPloss in Limited class, so here always sets MP to max
            }
        }

        //Base on whether or not endless mode has been chosen
        if (GlobalVariables.instance.EndlessModeActivated)
        {
            // Endless mode replaces the progression chart with a win counter, so
            // UpdateProgressionChart never runs in that mode.
            ProgressionWindow.gameObject.SetActive(false);
            EndlessWindow.gameObject.SetActive(true);
            EndlessCounter.SetText(ProgressManager.instance.TotalWins.ToString());
        }
        else
        {
            //Draw Progress chart
            UpdateProgressionChart();
        }

        //First time injury notification
        if(ProgressManager.instance.FirstTimeInjury == false && ProfileManager.instance.TotalGameWins == 0)
        {
            foreach (CharacterTemplate character in ProgressManager.instance.Team)
            {
                if (character != null)
                {
                    if(character.InjuryCount > 0)
                    {
                        FirstTimeInjuryText.SetActive(true);
                        ProgressManager.instance.FirstTimeInjury = true;
                        break;
                    }
                }
            }
        }
    }

    public void StartFight()
    {
        //Start progressionrun if there are still more to come
        ProgressManager.instance.StartFight();
    }

    //When coming back from a fight the bars need to be reconnected to the managers
    public void ReconnectBars()
    {
        // The managers keep these references across scenes, so they must be set again each time
        // the town scene loads.
        RosterManager.instance.RosterPanel = RosterPanel;
        RosterManager.instance.RosterSize = RosterCount;

        InventoryManager.instance.InventoryPanel = InventoryItemPanel;
        InventoryManager.instance.InventoryCount = InventoryCount;

        ProgressManager.instance.InventoryPanel = InventoryItemPanel;
        ProgressManager.instance.TeamPanel = TeamPanel;

        EquipmentManager.instance.H1EquipBar = H1EquipBar;
        EquipmentManager.instance.H2EquipBar = H2EquipBar;
        EquipmentManager.instance.H3EquipBar = H3EquipBar;
        EquipmentManager.instance.H4EquipBar = H4EquipBar;

        //This connects the equipment bars
        EquipmentManager.instance.CreateLists(); 
    }

    public void UpdateGold()
    {
        GoldAmount.SetText(ProgressManager.instance.GetGold().ToString());
    }

    public void UpdateProgressionChart()
    {
        //Based on number of fights per level fade in level panels
        if (ProgressManager.instance.ProgressionLevel > 4)
        {
            ProgressionL1Canvas.alpha = 1;
        }
        if (ProgressManager.instance.ProgressionLevel > 3)
        {
            ProgressionL2Canvas.alpha = 1;
        }
        if (ProgressManager.instance.ProgressionLevel > 2)
        {
            ProgressionL3Canvas.alpha = 1;
        }
        if (ProgressManager.instance.ProgressionLevel > 1)
        {
            ProgressionL4Canvas.alpha = 1;
        }
        if (ProgressManager.instance.ProgressionLevel > 0)
        {
            ProgressionL5Canvas.alpha = 1;
        }

        ProgressionLevelPanels.Clear();
        ProgressionLevelPanels.Add(ProgressionLevel1FightPanel);
        ProgressionLevelPanels.Add(ProgressionLevel2FightPanel);
        ProgressionLevelPanels.Add(ProgressionLevel3FightPanel);
        ProgressionLevelPanels.Add(ProgressionLevel4FightPanel);
        ProgressionLevelPanels.Add(ProgressionLevel5FightPanel);

        //If more than three fights per level, the number will exceed the panel capacity. Therefore spawn extra panels for the exact amount
        if(ProgressManager.instance.ProgressionLevelFightsRequired > 3)
        {
            int EmptySlotAmount = ProgressManager.instance.ProgressionLevelFightsRequired - 3;

            foreach (Transform panel in ProgressionLevelPanels)
            {
                for (int i = 0; i < EmptySlotAmount; i++)
                {
                    var spawnslot = Instantiate(ProgressionEmptySlot);
                    spawnslot.transform.SetParent(panel, false);
                }
            }
        }

        // Row is the level panel and column is the slot within it. With 3 fights required, results
        // 0..2 fill row 0 and the fourth result goes to row 1, column 0.
        int row = 0;
        int column = 0;

        //Fill each of the fight slots
        foreach (bool victory in ProgressManager.instance.ProgressionList)
        {
            //Draw the chart with win, level progress, progress, loss and progress.
            if (victory)
            {
                ProgressionLevelPanels[row].GetChild(column).GetComponent<Image>().sprite = ProgressionVictory;
                // The colors tint the victory and loss sprites. The victory tint is near white;
                // the loss tint is red.
                ProgressionLevelPanels[row].GetChild(column).GetComponent<Image>().color = new Color32(255, 225, 255, 255);
            }
            else
            {
                ProgressionLevelPanels[row].GetChild(column).GetComponent<Image>().sprite = ProgressionLoss;
                ProgressionLevelPanels[row].GetChild(column).GetComponent<Image>().color = new Color32(225, 25, 0, 255);
            }

            column++;

            //When reaching the end of the row, reset the column and increment the row
            if(column % ProgressManager.instance.ProgressionLevelFightsRequired == 0)
            {
                row++;
                column = 0;
            }
        }

        //Draw the next fight with a different graphics
        if(ProgressManager.instance.ProgressionLevelFightsRequired * (ProgressManager.instance.ProgressionLevelMax) > ProgressManager.instance.ProgressionList.Count)
        {
            ProgressionLevelPanels[row].GetChild(column).GetComponent<Image>().sprite = ProgressionNextFight;
        }
        else
        {
            //Draw Trophy and remainder of the chart
            if (ProgressManager.instance.ProgressionLevelFightsRequired * (ProgressManager.instance.ProgressionLevelMax) <= ProgressManager.instance.ProgressionList.Count)
            {
                ProgressionTrophy.color = new Color32(255, 255, 255, 255);
                ProgressionTroplyGlow.gameObject.SetActive(true);
            }
        }
    }

    public void InitiateShop()
    {
        //List is cleared
        ShopList.Clear();

        //Create Equipment List equal to max capacity
        for (int i = 0; i < ChangingVariables.instance.ShopItems; i++)
        {
            //Luckily Equipment and Items start of equipment with 2x1,4x2,3x3,2x4 and 1x5 start of list. I can use the index so the items come out based on level as well, as judged on class. Slightly more common
            Item templateItem;
            if (i < 2)
            {
                templateItem = Instantiate(DataTables.instance.GetRandomEquipment());
                templateItem.Initialize(1,0,5);
            }
            else if (i < 6)
            {
                templateItem = Instantiate(DataTables.instance.GetRandomEquipment());
                templateItem.Initialize(2, 0, 5);
            }
            else if (i < 9)
            {
                templateItem = Instantiate(DataTables.instance.GetRandomEquipment());
                templateItem.Initialize(3, 0, 5);
            }
            else if (i < 11)
            {
                templateItem = Instantiate(DataTables.instance.GetRandomEquipment());
                templateItem.Initialize(4, 0, 5);
            }
            else if (i < 12)
            {
                templateItem = Instantiate(DataTables.instance.GetRandomEquipment());
                templateItem.Initialize(5, 0, 5);
            }
            else
            {
                templateItem = Instantiate(DataTables.instance.GetRandomItemNonEquip());
                if (i < 15)
                {
                    templateItem.Initialize(1, 0, 5);
                }
                else if (i < 17)
                {
                    templateItem.Initialize(2, 0, 5);
                }
                else
                {
                    templateItem.Initialize(3, 0, 5);
                }                
            }

            ShopList.Add(templateItem);

            //Create Shopslot connected to the item
            var spawnslot = Instantiate(ShopSlot);
            spawnslot.transform.SetParent(ShopPanel, false);

            ShopSlot slotcomponent = spawnslot.GetComponent<ShopSlot>();

            slotcomponent.Item.containeditem = templateItem;
            slotcomponent.GoldCost.SetText(templateItem.GetShopValue().ToString());

            ShopSlotList.Add(spawnslot);
        }

        //Make a number of items on sale
        for (int i = 0; i < ChangingVariables.instance.DiscountedItemAmount; i++)
        {
            GameObject choosenItem = ShopSlotList[Random.Range(0, ShopSlotList.Count)];
            ShopSlot choosenslot = choosenItem.GetComponent<ShopSlot>();

            // DiscountThis runs before the price is read again, so the cost label shows the
            // reduced value.
            choosenslot.Item.containeditem.DiscountThis();

            choosenslot.GoldCost.SetText(choosenslot.Item.containeditem.GetShopValue().ToString());

            choosenslot.SaleIcon.SetActive(true);

            // The discounted flag is what RedrawShopItems uses to bring back the sale icon after a
            // redraw.
            choosenslot.Item.containeditem.discounted = true;

            ShopSlotList.Remove(choosenItem);
        }
    }

    //This activates a screen next to the shop for selling equipment for gold. This has value when items need to be bought. Too many gear and value becomes worthless
    public void ShowSellWindow()
    {
        if (SellWindow.gameObject.activeSelf)
        {
            AudioManager.instance.AudioEffect("Back");
            HideSellWindow();
        }
        else
        {
            AudioManager.instance.AudioEffect("ButtonClick");
            SellButtonText.SetText(LocalizationManager.GetTranslation("UI.OPTIONS/UI.OPTIONS_back"));
            SellWindow.gameObject.SetActive(true);
        }
    }

    public void HideSellWindow()
    {
        // The window only closes once SellWindowManager has moved every item back. Otherwise it
        // stays open and the button keeps showing "back".
        if (SellWindowManager.instance.ReturnItems())
        {
            SellWindow.gameObject.SetActive(false);
            SellButtonText.SetText(LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_sell"));
        }
        else
        {
            Debug.Log("Items needs to be moved from sell window");
        }        
    }

    public void InitiateRecruits()
    {
        //List is cleared
        RecruitableList.Clear();

        //Create recruit slots, the index decides the level of each recruit
        for (int i = 0; i < ChangingVariables.instance.RecruitAmount; i++)
        {
            var spawnslot = Instantiate(RecruitSlot);
            spawnslot.transform.SetParent(RecruitPanel, false);

            if (i < 2)
            {
                spawnslot.GetComponent<RecruitSlot>().InitializeSlot(1);
            }
            else if (i < 4)
            {
                spawnslot.GetComponent<RecruitSlot>().InitializeSlot(2);
            }
            else if (i < 6)
            {
                spawnslot.GetComponent<RecruitSlot>().InitializeSlot(3);
            }
            else if (i < 7)
            {
                spawnslot.GetComponent<RecruitSlot>().InitializeSlot(4);
            }
            else if (i < 8)
            {
                spawnslot.GetComponent<RecruitSlot>().InitializeSlot(5);
            }
        }
    }

    //Open Shop and inventory in one
    public void OpenShop()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        ShopBackground.gameObject.SetActive(true);
        Inventory.gameObject.SetActive(true);
    }

    public void RedrawShopItems()
    {
        //Destroy all shop items before redrawing
        foreach (Transform child in ShopPanel)
        {
            Destroy(child.gameObject);
        }

        foreach (Item item in ShopList)
        {
            //Create Shopslot connected to the item
            var spawnslot = Instantiate(ShopSlot);
            ShopSlot shopslotscript = spawnslot.GetComponent<ShopSlot>();
            spawnslot.transform.SetParent(ShopPanel, false);

            shopslotscript.Item.containeditem = item;
            shopslotscript.GoldCost.SetText(item.GetShopValue().ToString());

            //Enable the saleicon if item is sale
            if (item.discounted)
            {
                shopslotscript.SaleIcon.SetActive(true);
            }
        }

        // Bought items leave ShopList. Empty placeholder slots pad the panel back to ShopItems so
        // the grid keeps its size, e.g. 12 slots with 9 items left add 3 placeholders.
        for (int i = 0; i < ChangingVariables.instance.ShopItems - ShopList.Count; i++)
        {
            var spawnslot = Instantiate(ShopSlot);
            ShopSlot shopslotscript = spawnslot.GetComponent<ShopSlot>();
            spawnslot.transform.SetParent(ShopPanel, false);

            //Destroy the items put into place
            Destroy(shopslotscript.Item.gameObject);
            shopslotscript.BuyButton.gameObject.SetActive(false);
            shopslotscript.GoldCost.gameObject.SetActive(false);
            shopslotscript.GoldIcon.gameObject.SetActive(false);
        }
    }

    public void CloseShop()
    {
        UIManager.instance.DragActive = false;
        AudioManager.instance.AudioEffect("Back");
        // Closing the shop is refused with an early return while the sell window still holds items
        // that cannot be returned. Shop and inventory then stay open.
        if (SellWindow.gameObject.activeSelf)
        {
            if (SellWindowManager.instance.ReturnItems())
            {
                SellWindow.gameObject.SetActive(false);
                SellButtonText.SetText(LocalizationManager.GetTranslation("UI.TOWN/UI.TOWN_sell"));
            }
            else
            {
                return;
            }
        }

        ShopBackground.gameObject.SetActive(false);
        Inventory.gameObject.SetActive(false);

        //Unlock reward
        if(clickcounter == 5)
        {
            RewardCheck();
        }
    }    

    public void OpenRecruitScreen()
    {
        // The counter is only read in CloseShop, where a value of exactly 5 triggers RewardCheck.
        clickcounter++;
        clickcounter++;

        AudioManager.instance.AudioEffect("ButtonClick");
        RecruitBackground.gameObject.SetActive(true);
        Roster.gameObject.SetActive(true);

        clickcounter++;
    }

    public void RedrawRecruits()
    {
        //Destroy all recruit items before redrawing
        foreach (Transform child in RecruitPanel)
        {
            Destroy(child.gameObject);
        }

        foreach (CharacterTemplate recruitable in RecruitableList)
        {
            //Create Recruitslot connected to the item
            var spawnslot = Instantiate(RecruitSlot);
            RecruitSlot recruitslotscript = spawnslot.GetComponent<RecruitSlot>();
            spawnslot.transform.SetParent(RecruitPanel, false);

            recruitslotscript.Recruitable = recruitable;

            recruitslotscript.UpdateVisuals();
        }
    }

    public void CloseRecruitScreen()
    {
        UIManager.instance.DragActive = false;
        AudioManager.instance.AudioEffect("Back");
        RecruitBackground.gameObject.SetActive(false);
        Roster.gameObject.SetActive(false);

        //Clear the info screen
        RecruitShowcaseWindow.instance.ClearInfo();
    }

    //The Team Panels simply shows the current heroic team as 2D portraits with name tags
    public void RedrawTeamBars()
    {
        //Clear the panel.
        foreach (Transform child in TeamPanel)
        {
            // The slots are cleared first so that empty team positions lose their old character
            // reference and portrait. Only the name and picture are reset here.
            child.Find("PortraitPanel/PortraitPicture").GetComponent<DragHandlerCharacter>().Character = null;
            child.Find("PortraitPanel/PortraitPicture").gameObject.SetActive(false);
            child.Find("Name").GetComponent<TextMeshProUGUI>().SetText("");
        }

        //Draw the existing team into the panel
        int i = 0;
        foreach (CharacterTemplate character in ProgressManager.instance.Team)
        {
            if(character != null)
            {
                TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture").GetComponent<DragHandlerCharacter>().Character = character;
                TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture/Character").GetComponent<Image>().sprite = character.Portrait;
                TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture").gameObject.SetActive(true);
                TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture").GetComponent<CanvasGroup>().blocksRaycasts = true;
                TeamPanel.GetChild(i).Find("Name").GetComponent<TextMeshProUGUI>().SetText(character.Charname);

                //Sets corret borders
                TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture").GetComponent<DragHandlerCharacter>().AdjustBorders();

                if(character.InjuryCount > 0)
                {
                    TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture/InjuryImage").gameObject.SetActive(true);
                    TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture/InjuryImage/InjuryCounter").GetComponent<TextMeshProUGUI>().text = character.InjuryCount.ToString();
                }
                else
                {
                    TeamPanel.GetChild(i).Find("PortraitPanel/PortraitPicture/InjuryImage").gameObject.SetActive(false);
                }
            }
            i++;
        }
    }

    //The guildhouse allows the player to talk with the quartermaster and to assign trainers
    public void OpenGuildhouse()
    {
        AudioManager.instance.AudioEffect("ButtonClick");
        GuildHouseBackground.gameObject.SetActive(true);
        // The roster is moved for the guildhouse layout and put back at its usual position in
        // CloseGuildhouse. Both positions have to stay matched.
        Roster.transform.localPosition = new Vector3(37.6f , 58.1f, 0);
        Roster.gameObject.SetActive(true);
        Inventory.gameObject.SetActive(true);
    }

    public void CloseGuildhouse()
    {
        //In case character is sitting in the Dojo seat, remove him
        if (Trainer.instance.Character != null)
        {
            Trainer.instance.RemoveCharacterFromSeat();
        }

        AudioManager.instance.AudioEffect("Back");
        GuildHouseBackground.gameObject.SetActive(false);
        Roster.gameObject.SetActive(false);
        Roster.transform.localPosition = new Vector3(-237.8f, 58.3f, 0);
        Inventory.gameObject.SetActive(false);
    }

    //The Lobby shows the enemy team with name and so on. This is for preparing for the fight. EMperor Demands also shown here
    public void OpenLobby()
    {
        clickcounter++;

        AudioManager.instance.AudioEffect("ButtonClick");
        ShowEnemyTeam();
        LobbyBackground.gameObject.SetActive(true);

        //Recalculates enemy team gear and triangle etc. Only done so it can be shown in the Lobby. Calc will be done again during battle
        EquipmentManager.instance.RecalculateEnemyModifiers();

        //Notification about the new demands
        //Needs to show clearly!
        if(ShowDemandNotification)
        {
            FirstTimeDemandText.SetActive(true);
            UIManager.instance.ShowNotificationMessage("!", 100, "#FF9D20", new Vector3(90,120,0), 0.9f);
        }
    }

    public void ShowEnemyTeam()
    {
        // The enemy slots are built only while the panel is empty. Reopening the lobby therefore
        // does not duplicate them, but a new enemy team is only shown after the old slots are
        // removed.
        if (LobbyEnemyTeamPanel.childCount == 0)
        {
            //Set the enemy team in the bars
            foreach (CharacterTemplate character in ProgressManager.instance.EnemyTeam)
            {
                var spawnslot = Instantiate(LobbyEnemyTeamSlot);
                spawnslot.transform.SetParent(LobbyEnemyTeamPanel, false);

                spawnslot.GetComponent<EnemyTeamSlot>().Character = character;

                //Set correct sprite
                spawnslot.transform.Find("Character").GetComponent<Image>().sprite = character.Portrait;

                //Sets corret borders
                switch (character.characterRarity)
                {
                    case Rarity.Common:
                        spawnslot.transform.Find("Borders").GetComponent<Image>().sprite = UIManager.instance.BorderCommon;
                        break;
                    case Rarity.Uncommon:
                        spawnslot.transform.Find("Borders").GetComponent<Image>().sprite = UIManager.instance.BorderUncommon;
                        break;
                    case Rarity.Rare:
                        spawnslot.transform.Find("Borders").GetComponent<Image>().sprite = UIManager.instance.BorderRare;
                        break;
                    case Rarity.Epic:
                        spawnslot.transform.Find("Borders").GetComponent<Image>().sprite = UIManager.instance.BorderEpic;
                        break;
                    case Rarity.Legendary:
                        spawnslot.transform.Find("Borders").GetComponent<Image>().sprite = UIManager.instance.BorderLegendary;
                        break;
                }
            }
        }
    }

    //New: Rewards show up when earned and not just its effect during battle
    public IEnumerator ShowReward(Dictionary<string, Sprite> Rewards, float duration = 3f)
    {
        // Only one reward sequence runs at a time. A second call while one is active returns at
        // once, and its rewards are not queued.
        if (RewardActive)
        {
            yield break;
        }
        else
        {
            //Kind of fringe, but otherwise all "events" in ProgressManager has to be changed
            if (!ProgressManager.instance.GameHasEnded)
            {
                EventPanel.gameObject.SetActive(true);
            }

            RewardActive = true;

            // The caller's dictionary is iterated directly. Adding to NewRewards while this loop
            // runs would make the enumerator throw InvalidOperationException.
            foreach (KeyValuePair<string, Sprite> Reward in Rewards)
            {
                //Set rewards
                RewardPopUpImage.sprite = Reward.Value;
                RewardPopUpText.SetText(Reward.Key);

                //Play sound
                AudioManager.instance.AudioEffect("Congratulations");

                //GraduallyShow
                while (RewardPopUpCanvas.alpha < 1)
                {
                    RewardPopUpCanvas.alpha += Time.deltaTime * 2;
                    yield return null;
                }

                yield return new WaitForSeconds(duration);

                //Gradually hide
                while (RewardPopUpCanvas.alpha > 0)
                {
                    RewardPopUpCanvas.alpha -= Time.deltaTime * 2;
                    yield return null;
                }

                yield return new WaitForSeconds(0.2f);
            }

            RewardActive = false;

            //Kind of fringe, but otherwise all "events" in ProgressManager has to be changed
            if (!ProgressManager.instance.GameHasEnded)
            {
                //If InfoText needs to be shown
                if (ShowInfotext)
                {
                    StartCoroutine(ShowInfo());
                }
                else if (!EventStarted)
                {
                    EventController.instance.StartEvent();
                }
                else
                {
                    EventPanel.gameObject.SetActive(false);
                }
            }
        }
    }    

    public IEnumerator ShowInfo()
    {
        // The flag is set before the first yield, so callers in the same frame already see the
        // pending info. It is never cleared in this class.
        ShowInfotext = true;

        yield return new WaitForSeconds(0.2f);

        // If a reward is showing, the info is not displayed now. ShowReward calls ShowInfo again
        // when it finishes, because ShowInfotext stays set.
        if (InfotextActive || RewardActive)
        {
            yield break;
        }        
        else
        {
            InfotextActive = true;

            InfoScreenText.SetText(StoredInfoText);
            InfoScreenBackground.SetActive(true);

            yield return new WaitForSeconds(0.3f);

            AudioManager.instance.AudioEffect("InfoScreen");

            //Graduallyshow color again
            while (InfoScreenCanvas.alpha < 1)
            {
                // The fade-in takes about 0.4 seconds. The fade-out happens instantly in
                // CloseInfo.
                InfoScreenCanvas.alpha += Time.deltaTime * 2.5f;
                yield return null;
            }

            InfotextActive = false;
        }
    }    

    //After a win there is a jiggle animation showing the victory
    public IEnumerator VictoryAnimation()
    {
        if (VictoryAnimationActive)
        {
            yield break;
        }
        else
        {
            VictoryAnimationActive = true;

            AudioManager.instance.AudioEffect("GameVictory");

            VictoryAnimationTrophy.SetActive(true);
            VictoryAnimationGlow.SetActive(true);

            // The trophy animation plays for six seconds before the end screen opens. A second
            // call during that time returns at once.
            yield return new WaitForSeconds(6);

            ShowGameEnd(true);

            VictoryAnimationTrophy.SetActive(false);
            VictoryAnimationGlow.SetActive(false);
        }
    }

    public void CloseInfo()
    {
        //Quick start
        InfoScreenCanvas.alpha = 0;

        AudioManager.instance.AudioEffect("DialogueOK");

        InfoScreenBackground.SetActive(false);

        //After the team has been yelled at, restart event
        if (!EventStarted && ProgressManager.instance.ProgressionList.Count > 0)
        {
            EventController.instance.StartEvent();
        }
    }

    private void RewardCheck()
    {
        if(ProgressManager.instance.difficultyLevel == 1)
        {
            RewardText += "Rewards: ";
        }
        else
        {
            RewardText += "Re";
        }

        if(GlobalVariables.instance.InventoryMaxSize > 100)
        {
            RewardText += "Unlocked: ";
        }

        if (RosterManager.instance.Roster.Count == 3)
        {
            RewardText += "dbe";
        }

        if(GlobalVariables.instance.EndlessModeActivated)
        {
            RewardText += "ak";
        }

        if(ProgressManager.instance.GetGold() > 5)
        {
            RewardText += "Gold";
        }

        if(RewardText.Length == 7)
        {
            UIManager.instance.ShowErrorMessage(RewardText, 0.5f);
        }
    }

    public void CloseLobby()
    {
        clickcounter++;

        AudioManager.instance.AudioEffect("Back");
        LobbyBackground.gameObject.SetActive(false);
    }

    public void BackToMainMenu()
    {
        AudioManager.instance.AudioEffect("Back");
        SceneManager.LoadScene("MainMenu", LoadSceneMode.Single);
    }

    //EndScreen showing the game is over
    public void ShowGameEnd(bool Victory)
    {
        EndScreenPanel.SetActive(true);

        if (GlobalVariables.instance.EndlessModeActivated)
        {
            AudioManager.instance.AudioEffect("GameLoss");
            EndScreenTitle.SetText("<color=#FF4040>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_defeat") + "</color>");
            EndScreenDescription1.SetText(LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_defeatdescendless").Replace("<ENDLESSWINS>", ("<color=#66FF4A><size=36>" + ProgressManager.instance.TotalWins.ToString() + "</size></color>")));
            EndScreenTeamName.gameObject.SetActive(false);
            EndScreenDescription2.gameObject.SetActive(false);
            EndScreenLaurel.SetActive(false);
            EndScreenThorns.SetActive(true);
            // AddListener adds listeners without removing earlier ones. Every call to ShowGameEnd
            // therefore adds one more action to the main-menu button.
            EndScreenMainMenuButton.onClick.AddListener(() => { BackToMainMenu(); });
            EndScreenDetails.SetText(EndScreenGameDetails(false));
        }
        else
        {
            if (Victory)
            {
                // UnlockRewards starts the reward pop-ups, which play over the end screen because
                // GameHasEnded keeps ShowReward from touching the event panel.
                UnlockRewards();

                AudioManager.instance.AudioEffect("Treasure");
                EndScreenTitle.SetText("<color=#FFF475>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_victory") + "</color>");
                EndScreenDescription1.SetText(LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_victorydesc1"));
                EndScreenTeamName.SetText(ProgressManager.instance.HeroTeamName);
                EndScreenDescription2.SetText(LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_victorydesc2"));
                EndScreenLaurel.SetActive(true);
                EndScreenThorns.SetActive(false);

                // After the very first game win, the button shows the first-time congratulation
                // instead of going straight to the main menu.
                if(ProfileManager.instance.TotalGameWins == 1)
                {
                    EndScreenMainMenuButton.onClick.AddListener(() => { OpenFirstTimeCongratulationText(); });
                }
                else
                {
                    EndScreenMainMenuButton.onClick.AddListener(() => { BackToMainMenu(); });
                }
                EndScreenDetails.SetText(EndScreenGameDetails(true));
            }
            else
            {
                AudioManager.instance.AudioEffect("GameLoss");
                EndScreenTitle.SetText("<color=#FF4040>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_defeat") + "</color>");
                EndScreenDescription1.SetText("\n" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_defeatdesc1"));
                EndScreenTeamName.gameObject.SetActive(false);
                EndScreenDescription2.gameObject.SetActive(false);
                EndScreenLaurel.SetActive(false);
                EndScreenThorns.SetActive(true);
                EndScreenMainMenuButton.onClick.AddListener(() => { BackToMainMenu(); });
                EndScreenDetails.SetText(EndScreenGameDetails(false));
            }
        }

        AudioManager.instance.PlayMusic("Event");
        
    }

    public void OpenFirstTimeCongratulationText()
    {
        AudioManager.instance.AudioEffect("Back");
        FirstTimeVictoryText.SetActive(true);
    }

    public void RedrawEmperorDemands()
    {
        // An empty demand is normalised to the sentinel "NODEMAND", which is written back to
        // ProgressManager. The tooltip then gets the same key as the shown "---".
        if (ProgressManager.instance.EmpDemand != "" && ProgressManager.instance.EmpDemand != "NODEMAND")
        {
            string TranslationToCall = "DEMAND/DEMAND_" + ProgressManager.instance.EmpDemand;
            EmperorDemand.SetText(LocalizationManager.GetTranslation(TranslationToCall));
            EmperorDemandTooltip.type = ProgressManager.instance.EmpDemand;
        }
        else
        {
            ProgressManager.instance.EmpDemand = "NODEMAND";
            EmperorDemand.SetText("---");
            EmperorDemandTooltip.type = ProgressManager.instance.EmpDemand;
        }

        // Desires follow the same rule as demands, with "NODESIRE" as their sentinel.
        if (ProgressManager.instance.EmpDesire != "" && ProgressManager.instance.EmpDesire != "NODESIRE")
        {
            string TranslationToCall = "DESIRE/DESIRE_" + ProgressManager.instance.EmpDesire;
            EmperorDesire.SetText(LocalizationManager.GetTranslation(TranslationToCall));
            EmperorDesireTooltip.type = ProgressManager.instance.EmpDesire;
        }
        else
        {
            ProgressManager.instance.EmpDesire = "NODESIRE";
            EmperorDesire.SetText("---");
            EmperorDesireTooltip.type = ProgressManager.instance.EmpDesire;
        }
    }

    public void UnlockRewards()
    {
        // Each of the first three profile wins unlocks one setting: the first unlocks challenges,
        // the second glory and the third endless. Later wins add no pop-up, but the reward
        // sequence still starts.
        int wins = ProfileManager.instance.TotalGameWins;
        if (wins == 1)
        {
            NewRewards.Add("<size=24>" +LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_unlockedpopup") + "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_challenges") + "!</size>", Unlock1);
        }
        else if (wins == 2)
        {
            NewRewards.Add("<size=24>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_unlockedpopup") + "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_glory") + "!</size>", Unlock2);
        }
        else if (wins == 3)
        {
            NewRewards.Add("<size=24>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_unlockedpopup") + "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_endless") + "!</size>", Unlock3);
        }

        StartCoroutine(ShowReward(NewRewards));
    }

    public string EndScreenGameDetails(bool victory)
    {
        string ReturnString = "";

        if (victory)
        {
            // The score appears only on a victory and is placed above the difficulty line.
            ReturnString += ("<size=26>" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_score") + ": <color=#66FF4A>" + ProgressManager.instance.CalculateFinalScore(false)) + "</color></size>\n";
        }

        if(GlobalVariables.instance.ChosenGameDifficulty == 2)
        {
            ReturnString += LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_difficulty") + ": " + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_normal");
        }
        else
        {
            ReturnString += LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_difficulty") + ": " + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_relaxed");
        }

        if (GlobalVariables.instance.EndlessModeActivated)
        {
            ReturnString += "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_endless");
        }

        if (GlobalVariables.instance.GloryLevel > 0)
        {
            ReturnString += "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_glorytitle") + ": " + GlobalVariables.instance.GloryLevel;
        }

        if (GlobalVariables.instance.CountChallenges() > 0)
        {
            ReturnString += "\n" + LocalizationManager.GetTranslation("UI.NEWGAME/UI.NEWGAME_setting_challenges") + ": " + GlobalVariables.instance.CountChallenges();
        }

        // The unlock line counts toward three wins, e.g. "1 / 3", and disappears from the third
        // win on.
        if(ProfileManager.instance.TotalGameWins < 3)
        {
            ReturnString += "\n" + LocalizationManager.GetTranslation("UI.ENDSCREEN/UI.ENDSCREEN_unlocks") + ": " + ProfileManager.instance.TotalGameWins + " / 3";
        }

        return ReturnString;
    }

    //Create team with different skill levels for debugging
    public void DebugSkills()
    {
        // All four team positions are cleared first, so every AddToTeam below finds room.
        ProgressManager.instance.Team[0] = null;
        ProgressManager.instance.Team[1] = null;
        ProgressManager.instance.Team[2] = null;
        ProgressManager.instance.Team[3] = null;

        for (int i = 0; i < 4; i++)
        {
            CharacterTemplate character = Instantiate(DataTables.instance.GetRandomCharacter());
            character.Initialize(0,false, 0, 5, 0f);

            ProgressManager.instance.AddToTeam(character, 0);
        }

        foreach (CharacterTemplate character in ProgressManager.instance.Team)
        {
            if (character != null)
            {
                character.Skill1 = DataTables.instance.GetRandomSkill(rarity: 1);
                character.Skill2 = DataTables.instance.GetRandomSkill(rarity: 2);
                character.Skill3 = DataTables.instance.GetRandomSkill(rarity: 2);
                character.Skill4 = DataTables.instance.GetRandomSkill(rarity: 3);

                //Check that there are no identical skills
                if (character.Skill2 == character.Skill3)
                {
                    character.Skill3 = null;
                }
            }
        }
    }

    //Below are test functions available to test the UI through the Editor and other functions during game. There are many available, which can be used by exactly copying their form
    //These are documented by Odin sirenix and available on "https://odininspector.com/tutorials/buttons-and-actions/buttonattribute" or similar link
    [Button("Win")]
    public void TestWin()
    {
        ProgressManager.instance.WinGame();
    }

    [Button("Save")]
    public void TestSave()
    {
        SaveManager.instance.Save(true);
    }

    [Button("Load")]
    public void TestLoad()
    {
        SaveManager.instance.Load();
    }

    [Button("Debug")]
    public void TestDebug(int debugslot)
    {
        switch (debugslot)
        {
            case 1:
                Equipment templateEquipment = Instantiate(DataTables.instance.GetRandomBow());
                templateEquipment.Initialize(0,0,5);
                InventoryManager.instance.AddToInventory(templateEquipment);
                break;
            //Total amount of events
            case 2:
                Debug.Log(DataTables.instance.ListOfEvents.Count);
                Debug.Log(DataTables.instance.ListOfContinuationEvents.Count);
                Debug.Log(DataTables.instance.ListOfSpecialEvents.Count);
                break;
            //Add special character
            case 3:
                CharacterTemplate templateCharacter = Instantiate(DataTables.instance.GetRandomSpecialCharacter());
                templateCharacter.CreateListOfCharacterSkills();
                templateCharacter.CreateListOfCharacterPerks();
                templateCharacter.ApplyCurrentPerkEffects();

                if (ProgressManager.instance.IsThereRoomInTeam())
                {
                    ProgressManager.instance.AddToTeam(templateCharacter, 0);
                }
                else if (RosterManager.instance.IsThereRoom())
                {
                    RosterManager.instance.AddToRoster(templateCharacter);
                }
                break;
            //Play specific event
            case 4:
                ProgressManager.instance.CurrentEvent = DataTables.instance.GetSpecificSpecialEvent(1009);
                EventController.instance.StartEvent();
                break;
        }
    }

    //Helper functions for display all skills, events, teamnames and so on to make sure the translator renders them correctly in the user interface. Can be continued to cover the whole game.
    public int debugcounter = 0;
    public void DebugTranslatorHelper(int type)
    {
        if (type == 0)
        {
            //Skills Tooltip
            Skill debugSkill = DataTables.instance.ListOfSkills[debugcounter];
            UIManager.instance.ShowSkillTooltip(new Vector3(600, 300, 0), debugSkill.name, debugSkill.Description, debugSkill.ExtraDamage.ToString(), debugSkill.Range, debugSkill.MaxCooldown, debugSkill.ManaCost, debugSkill.GetBuffText(),"physical");
        }
        else if (type == 1)
        {
            ProgressManager.instance.CurrentEvent = DataTables.instance.ListOfEvents[debugcounter];
            EventController.instance.StartEvent();
        }
        else if (type == 2)
        {
            // Special events are looked up by number starting at 1000, so counter 0 fetches 1000.
            ProgressManager.instance.CurrentEvent = DataTables.instance.GetSpecificSpecialEvent(debugcounter + 1000);
            EventController.instance.StartEvent();
        }
        else if (type == 3)
        {
            ProgressManager.instance.CurrentEvent = DataTables.instance.ListOfContinuationEvents[debugcounter];
            EventController.instance.StartEvent();
        }
        else if (type == 4)
        {
            EnemyTeamName.SetText(DataTablesPersisting.instance.GetRandomTeamName());
        }
        else if (type == 5)
        {
            Perk debugPerk = DataTables.instance.ListOfPerks[debugcounter];
            UIManager.instance.ShowPerkTooltip(new Vector3(600, 300, 0), debugPerk);
        }
        else if (type == 6)
        {
            EmperorDemandTooltip.type = DataTables.instance.EmperorDemands[debugcounter];
            EmperorDesireTooltip.type = DataTables.instance.EmperorDesires[debugcounter];
        }
        else if (type == 7)
        {
            ProgressManager.instance.WinGame();
        }
        else if (type == 8)
        {
            ProgressManager.instance.LoseGame();
        }
        // Every call moves to the next entry. Once debugcounter passes the end of a list, the
        // list-based types throw ArgumentOutOfRangeException.
        debugcounter++;
    }
}
