using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes this object's transform (the battle view) for a moment. The shake is skipped when the
/// player has turned screen shake off in the options.
/// </summary>
public class ScreenShake : MonoBehaviour
{
    public static ScreenShake instance;

    // The position every shake returns to, so overlapping shakes do not leave the view offset.
    private Vector3 RestPosition;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        RestPosition = transform.localPosition;
    }

    /// <summary>
    /// Each frame for duration seconds the transform is moved up to magnitude away from its rest
    /// position on x and y, then put back.
    /// </summary>
    public IEnumerator ShakeScreen(float duration, float magnitude)
    {
        if (!ProfileManager.instance.ScreenShakeEnabled) yield break;

        float elapsed = 0f;
        while (elapsed < duration)
        {
            float x = Random.Range(-1f, 1f) * magnitude;
            float y = Random.Range(-1f, 1f) * magnitude;
            transform.localPosition = new Vector3(RestPosition.x + x, RestPosition.y + y, RestPosition.z);
            elapsed += Time.deltaTime;
            yield return null;
        }

        transform.localPosition = RestPosition;
    }
}
