// Stands in for UnityEngine.SceneManagement: LoadScene queues a scene swap that StandIn.Engine
// carries out at the end of the frame with the builder the host registered under that name.
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public struct Scene
    {
        internal string m_Name;

        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.pendingLoad = sceneName;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Engine.pendingLoad = sceneName;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { m_Name = Engine.ActiveScene };
        }
    }
}
