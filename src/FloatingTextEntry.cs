/*
 * One pooled floating label that shows colored text, drifts upward while it fades out, and then
 * deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FloatingTextEntry : MonoBehaviour
{

	public TextMeshProUGUI message;
	public CanvasGroup canvas;


	private void Start()
	{
		message = GetComponent<TextMeshProUGUI>();
		canvas = GetComponent<CanvasGroup>();
	}

	public void SetText(string text, string color)
	{
		message.SetText("<color=#" + color + ">" + text + "</color>");
	}

	/// <summary>
	/// Alpha falls by deltaTime times speed each frame, so speed 1 fades in about one second; the
	/// upward drift is per frame, not per second.
	/// </summary>
	public IEnumerator ShowText(float speed)
    {
		gameObject.SetActive(true);
		canvas.alpha = 1f;
		while (canvas.alpha > 0)
		{
			canvas.alpha -= Time.deltaTime * speed;
			canvas.transform.localPosition += Vector3.up * speed / 2f;
			yield return null;
		}
		gameObject.SetActive(false);
	}

}
