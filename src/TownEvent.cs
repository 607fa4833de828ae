/*
 * Plain data holder for one town event: an id, a title, a picture and intro text, then four
 * choices with the same set of fields, plus a quest action. Each choice carries its button text, a
 * success chance, success and failure actions with their values and texts, and a static action
 * with a value. Actions are stored as strings and values as integers.
 */
using UnityEngine;
using UnityEngine.UI;

public class TownEvent
{
  //ID and title
  public int id;
  public string Title;
  public Sprite EventPicture;
  //Introduction text
  public string EventText;
  //Choice 1 data
  public string Choice1Text;
  public int Choice1SuccessChance;
  public string Choice1SuccessAction;
  public int Choice1SuccessValue;
  public string Choice1SuccessText;
  public string Choice1FailAction;
  public int Choice1FailValue;
  public string Choice1FailText;
  public string Choice1StaticAction;
  public int Choice1StaticActionValue;
  //Choice 2 data
  public string Choice2Text;
  public int Choice2SuccessChance;
  public string Choice2SuccessAction;
  public int Choice2SuccessValue;
  public string Choice2SuccessText;
  public string Choice2FailAction;
  public int Choice2FailValue;
  public string Choice2FailText;
  public string Choice2StaticAction;
  public int Choice2StaticActionValue;
  //Choice 3 data
  public string Choice3Text;
  public int Choice3SuccessChance;
  public string Choice3SuccessAction;
  public int Choice3SuccessValue;
  public string Choice3SuccessText;
  public string Choice3FailAction;
  public int Choice3FailValue;
  public string Choice3FailText;
  public string Choice3StaticAction;
  public int Choice3StaticActionValue;
  //Choice 4 data
  public string Choice4Text;
  public int Choice4SuccessChance;
  public string Choice4SuccessAction;
  public int Choice4SuccessValue;
  public string Choice4SuccessText;
  public string Choice4FailAction;
  public int Choice4FailValue;
  public string Choice4FailText;
  public string Choice4StaticAction;
  public int Choice4StaticActionValue;
  //Quest data
  public string QuestStaticAction;
  public int QuestStaticActionValue;
}
