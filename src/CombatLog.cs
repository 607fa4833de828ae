/*
 * Appends entries to an on-screen combat log: each write instantiates the line prefab under
 * TextArea, sets its text and sizes it. Other code reaches the log through instance, which Awake
 * sets.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CombatLog : MonoBehaviour
{
    public static CombatLog instance;
    public GameObject CombatLogLinePrefab;
    public RectTransform TextArea;

    private void Awake()
    {
        if (instance != null)
        {
            Debug.LogWarning("More than one instance of CombatLog found!");
            Destroy(gameObject);
            return;
        }
        instance = this;
    }

    public void ClearLog()
    {
    }

    public void WriteLog(string text)
    {
        GameObject go = Instantiate(CombatLogLinePrefab);
        // Passing false keeps the prefab's local layout values instead of its world position under
        // the new parent.
        go.transform.SetParent(TextArea, false);
        go.GetComponent<TextMeshProUGUI>().SetText(text);
        // Width is fixed at 170 and the height comes from the line's preferred layout height.
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(170, LayoutUtility.GetPreferredHeight(go.transform as RectTransform));
    }

    public void SeparateLines()
    {
        GameObject go = Instantiate(CombatLogLinePrefab);
        go.transform.SetParent(TextArea, false);
        // Writes a dimmed, widely spaced dash line as a divider between log sections.
        go.GetComponent<TextMeshProUGUI>().SetText("<cspace=8><color=#675B41>   --------");
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(170, LayoutUtility.GetPreferredHeight(go.transform as RectTransform));
    }
}
