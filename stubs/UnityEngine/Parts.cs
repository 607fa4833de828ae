// Stands in for UnityEngine's built-in components: Animator, AudioSource, Renderer, SpriteRenderer,
// CanvasGroup, Camera; and RectTransformUtility. They hold what the game sets (an AudioSource whether
// it plays); nothing is drawn or played.
using StandIn;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }

        public void SetBool(string name, bool value)
        {
        }

        public void SetInteger(string name, int value)
        {
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        [SerializeField] private float m_Volume = 1;

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        public float alpha { get { return m_Alpha; } set { m_Alpha = System.Math.Clamp(value, 0f, 1f); } }
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Camera : Behaviour
    {
        static Camera m_Main;

        // A blank camera outside the scene.
        public static Camera main
        {
            get
            {
                // Unity gives the enabled camera tagged MainCamera, or null if there is none. This
                // stub always makes one.
                if (m_Main == null) m_Main = Engine.NewAsset("Main Camera").AddComponent<Camera>();
                return m_Main;
            }
        }

        // Screen point = world point.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored, while Unity uses it to project the point.
            localPoint = (Vector2)((Vector3)screenPoint - rect.position);
            return true;
        }
    }
}
