/*
 * Shows short-lived combat text at world positions by cycling through a queue of reusable
 * FloatingTextEntry objects. NewFloatingText takes the next entry and colors its text. It then
 * places the entry on the tooltip canvas one unit above the given point and starts the entry's
 * fade coroutine on this component. textPool must already hold entries, because Dequeue on an
 * empty queue throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;
using TMPro;

public class FloatingCombatText : MonoBehaviour
{

	public static FloatingCombatText instance;
	public GameObject TextPrefab;
	public Dictionary<GameObject, FloatingTextEntry> DictionaryOfTextEntries;

	public Queue<FloatingTextEntry> textPool;
	public int poolSize = 10;

	void Awake()
	{
		// Unity's overloaded == treats a destroyed object as null, so after a scene change a new
		// instance can take over the static reference.
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			instance = this;
		}
	}

	public void Start()
	{

	}


	public void NewFloatingText(string text, string category, Vector3 position)
	{

		// The entry goes back to the end of the queue, so once all are shown the oldest is reused.
		FloatingTextEntry entry = textPool.Dequeue();
		textPool.Enqueue(entry);

		string color = "";
		if (category == "damage")
		{
			color = "FFFFFF";
		}
		else
		{
			color = "FFFFFF";
		}

		entry.SetText(text, color);

		// The Vector3 converts to the Vector2 parameter implicitly, so z is dropped before
		// projection.
		entry.transform.localPosition = GetUnitPositionOnCanvas(position + Vector3.up);

		StartCoroutine(entry.ShowText(1f));

	}
	
	public void ShowFloatingTextzzz(string text, int textSize, string color, Vector3 position, float fadeSpeed = 1f)
	{
	}

	public Vector2 GetUnitPositionOnCanvas(Vector2 position)
	{
		Vector2 localPos;
		Vector2 unit_position = Camera.main.WorldToScreenPoint(position);
		// Passing a null camera is what RectTransformUtility expects for a screen-space overlay
		// canvas.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(UIManager.instance.TooltipCanvasRectTransform, unit_position, null, out localPos);
		return localPos;
	}

}
