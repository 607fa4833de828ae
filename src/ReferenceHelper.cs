/*
 * Holds two public lists, of skills and of perks, which Unity serializes and shows in the
 * inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReferenceHelper : MonoBehaviour
{
    public List<Skill> listofskills = new List<Skill>();
    public List<Perk> listofperks = new List<Perk>();

}
