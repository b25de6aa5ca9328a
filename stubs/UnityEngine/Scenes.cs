// Stand-in for Unity's scene manager, written for this project's build: the start program registers
// the scenes in build order; a load destroys the old scene's objects but those kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly List<Action> buildList = new List<Action>();
        private static int activeIndex = -1;
        private static (int index, AsyncOperation operation)? pending;

        /// <summary>Sets the scenes of the build settings: each one creates its objects.</summary>
        public static void Register(params Action[] scenes)
        {
            buildList.Clear();
            buildList.AddRange(scenes);
        }

        public static int sceneCountInBuildSettings => buildList.Count;
        public static Scene GetActiveScene() => new Scene { buildIndex = activeIndex };

        /// <summary>Loads at the end of the frame, as Unity does.</summary>
        public static void LoadScene(int sceneBuildIndex) => pending = (sceneBuildIndex, new AsyncOperation());

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var operation = new AsyncOperation();
            pending = (sceneBuildIndex, operation);
            return operation;
        }

        internal static void LoadPending()
        {
            if (pending is not var (index, operation)) return;
            pending = null;
            LoadNow(index);
            operation.isDone = true;
        }

        /// <summary>Replaces the scene at once: how the player starts on scene 0.</summary>
        public static void LoadNow(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count)
            {
                Debug.LogError("Scene " + sceneBuildIndex + " is not in the build settings");
                return;
            }
            foreach (GameObject go in Engine.objects.Where(g => g.Live && !g.keepOnLoad && g.transform.parent == null).ToList())
                Engine.DestroyNow(go);
            activeIndex = sceneBuildIndex;
            Console.WriteLine("[scene] loaded scene " + sceneBuildIndex);
            Engine.Build(Engine.Mode.Scene, buildList[sceneBuildIndex]);
            Engine.WakeNew();
        }
    }
}
