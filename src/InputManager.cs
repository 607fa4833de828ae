/*
 * Holds the keyboard binding for each named action in a singleton that persists across scenes.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class InputManager : MonoBehaviour
{

	public static InputManager instance;

	[ShowInInspector]
	private Dictionary<string, KeyCode> buttonKeys;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		DontDestroyOnLoad(transform.gameObject);
	}

	/// <summary>
	/// The dictionary is built in Start, which runs after Awake, so buttonKeys stays null until
	/// then.
	/// </summary>
	void Start()
	{
		buttonKeys = new Dictionary<string, KeyCode>();

		// The eight direction keys surround S on the keyboard in compass order.
		buttonKeys["Up Left"] = KeyCode.Q;
		buttonKeys["Up"] = KeyCode.W;   
		buttonKeys["Up Right"] = KeyCode.E;
		buttonKeys["Right"] = KeyCode.D;
		buttonKeys["Down Right"] = KeyCode.C;
		buttonKeys["Down"] = KeyCode.S;
		buttonKeys["Down Left"] = KeyCode.Z;
		buttonKeys["Left"] = KeyCode.A;
		buttonKeys["Submit"] = KeyCode.Space;
		buttonKeys["Cancel"] = KeyCode.Escape;
		buttonKeys["Skill1"] = KeyCode.Alpha1;
		buttonKeys["Skill2"] = KeyCode.Alpha2;
		buttonKeys["Skill3"] = KeyCode.Alpha3;
		buttonKeys["Skill4"] = KeyCode.Alpha4;
		buttonKeys["Pass"] = KeyCode.P;

	}

}
