/*
 * Drives one character's battle bar: HP and MP text and scaled fills, an outline highlight, and a
 * panel of buff icons. UpdateBar reads the character template's current and maximum stats. Buff
 * icons are spawned from a prefab and later pruned against the controller's Buffs list. When the
 * character falls, CharIsDead clears buffs and adds a single death-state icon. RecheckDeathState
 * derives that state from how far HP is below zero and calls CharIsDead only when the state
 * changes.
 */
using UnityEngine;

using TMPro;
using UnityEngine.UI;

public class BattleCharacterBar : MonoBehaviour
{
    public CharacterTemplate Character;

    public EnemyBattler CharacterController;

    public TextMeshProUGUI HpText;
    public TextMeshProUGUI MpText;
    public TextMeshProUGUI CharacterName;

    public Image Portrait;
    public Image PortraitBorder;

    public Transform HpBar;
    public Transform MpBar;
    public Transform StatusIndicator;

    public Transform BuffPanel;

    public GameObject BuffPrefab;

    public Outline Outline;

    public Buff KnockoutDebuff;
    public Buff ComaDebuff;
    public Buff MortalDebuff;
    public Buff DeadDebuff;

    public BattlePortraitTooltippable CharTooltippable;

    public void HighlightBar()
    {
        Outline.enabled = true;
    }

    public void RemoveHighlight()
    {
        Outline.enabled = false;
    }

    public void UpdateBar()
    {
        HpText.text = Character.CurrentHP + " / " + Character.HP.GetValue();
        MpText.text = Character.CurrentMP + " / " + Mathf.Clamp(Character.MP.GetValue(), 0, int.MaxValue); ;

        // The ratio goes negative once HP drops below zero, so it is floored at 0 below; for
        // example, 30 / 120 gives 0.25.
        float hpPercent = ((float)Character.CurrentHP / (float)Character.HP.GetValue());

        if (hpPercent < 0)
            hpPercent = 0;

        // Above half, the colour fades from yellow to green over 0.5 to 1; at or below half, it
        // fades from red to yellow. For example, 0.75 and 0.25 each give a lerp factor of 0.5.
        if (hpPercent > .5f)
            HpBar.GetComponent<Image>().color = Color32.Lerp(new Color32(230, 230, 50, 255), new Color32(70, 250, 50, 255), (hpPercent - .50f)*2);
        else
            HpBar.GetComponent<Image>().color = Color32.Lerp(new Color32(255, 0, 0, 255), new Color32(230, 230, 50, 255), hpPercent * 2);

        HpBar.localScale = new Vector3(hpPercent, 1, 1);

        float mpPercent;

        // A maximum MP of zero or less yields an empty bar and avoids dividing by it.
        if (Character.MP.GetValue() <= 0)
            mpPercent = 0;
        else
            mpPercent = ((float)Character.CurrentMP / (float)Character.MP.GetValue());


        if (mpPercent < 0)
            mpPercent = 0;

        MpBar.localScale = new Vector3(mpPercent, 1, 1);
    }

    public void AddBuffIcon(Buff buff)
    {
        GameObject icon = Instantiate(BuffPrefab);
        // Passing false keeps the prefab's local layout under the panel instead of its world
        // position.
        icon.transform.SetParent(BuffPanel, false);
        icon.GetComponent<BuffSlot>().ContainsBuff = buff;
        icon.GetComponent<Image>().sprite = buff.Icon;
    }

    public void RecheckBuffs()
    {
        foreach (Transform buff in BuffPanel)
        {
            // An icon is destroyed when its buff is no longer in the controller's list; Destroy is
            // deferred to the end of the frame.
            if (!CharacterController.Buffs.Contains(buff.GetComponent<BuffSlot>().ContainsBuff))
            {
                Destroy(buff.gameObject);
            }
        }
    }

    public void CharIsDead(EnemyBattler.DeathState State)
    {
        StatusIndicator.gameObject.SetActive(true);
        RemoveHighlight();

        // Buffs are cleared first so RecheckBuffs strips every existing icon, leaving only the
        // death icon added below.
        CharacterController.RemoveAllBuffs();
        RecheckBuffs();

        // Under either setting, the dead icon replaces any knockout, coma or mortal icon.
        if (GlobalVariables.instance.ChallengeDeadIsDead || ChangingVariables.instance.SevereInjuries == 2)
        {
            AddBuffIcon(DeadDebuff);
            return;
        }

        switch (State)
        {
            case EnemyBattler.DeathState.KNOCKOUT:
                AddBuffIcon(KnockoutDebuff);
                break;
            case EnemyBattler.DeathState.COMA:
                AddBuffIcon(ComaDebuff);
                break;
            case EnemyBattler.DeathState.MORTAL:
                AddBuffIcon(MortalDebuff);
                break;
        }
    }

    public void RecheckDeathState()
    {
        // These settings leave the death state fixed, so no recalculation is done.
        if (GlobalVariables.instance.ChallengeDeadIsDead || ChangingVariables.instance.SevereInjuries == 2)
            return;

        EnemyBattler.DeathState state;

        int hp = Character.CurrentHP;

        // For example, -25 HP gives MORTAL, -15 gives COMA, and -5 gives KNOCKOUT.
        if(hp <= -20)
            state = EnemyBattler.DeathState.MORTAL;
        else if(hp <= -10)
            state = EnemyBattler.DeathState.COMA;
        else
            state = EnemyBattler.DeathState.KNOCKOUT;

        // Acting only on a change keeps a second death icon from being added on every recheck.
        if (state != CharacterController.DeathType)
        {
            CharacterController.DeathType = state;
            CharIsDead(state);
        }
    }
}
