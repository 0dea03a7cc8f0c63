// Stand-in for Unity's SceneManager.LoadSceneAsync and AsyncOperation: progress rises over a few frames, then the
// scene registered with EngineLoop is loaded.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                if (op.progress < 0.85f) { op.progress += 0.3f; EngineLoop.Post(step); return; }
                EngineLoop.LoadScene(sceneName);
                op.progress = 1f;
                op.isDone = true;
            };
            EngineLoop.Post(step);
            return op;
        }
    }
}
