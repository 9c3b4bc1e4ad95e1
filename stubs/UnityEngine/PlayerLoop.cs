// Stand-in for the Unity player: scene loading and the frame loop (Start, Update, Invoke,
// coroutines, the plain physics step, LateUpdate). The host program builds the scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Holds every scene object and pending Invoke or coroutine task, and Frame advances time,
    /// moves rigidbodies by velocity, then sends Start, Update and LateUpdate and runs due tasks,
    /// loading a requested scene at the end.
    /// </summary>
    public static class PlayerLoop
    {
        internal class Task
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public string method;
            public float due;
            public int frame;
        }

        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Task> tasks = new List<Task>();
        internal static bool building;
        internal static int frameCount, sceneToLoad = -1;
        internal static Action nextFrame;
        static Action<int> sceneBuilder;

        public static bool quit { get; internal set; }

        // the host starts the game: it builds scene i when asked, and scene 0 first
        public static void Start(Action<int> buildScene)
        {
            sceneBuilder = buildScene;
            quit = false;
            LoadScene(0);
        }

        // a prefab: kept out of the scene, only its clones live
        public static void Prefab(GameObject prefab)
        {
            foreach (Transform t in prefab.transform.GetComponentsInChildren<Transform>())
            {
                t.gameObject.inScene = false;
                all.Remove(t.gameObject);
            }
        }

        internal static void LoadScene(int index)
        {
            sceneToLoad = -1;
            foreach (GameObject go in all.Where(go => go.transform.parent == null && !go.kept).ToArray())
                Object.DestroyImmediate(go);
            building = true;
            sceneBuilder(index);
            building = false;
            foreach (GameObject go in all.Where(go => go.transform.parent == null).ToArray())
                go.Refresh();
        }

        internal static void Resume(Task task)
        {
            if (!task.routine.MoveNext())
                return;
            task.frame = frameCount;
            // Any yielded value other than WaitForSeconds waits one frame here, whereas Unity
            // waits for a yielded coroutine to finish.
            task.due = Time.time + (task.routine.Current is WaitForSeconds wait ? wait.seconds : 0f);
            tasks.Add(task);
        }

        static IEnumerable<MonoBehaviour> Live()
        {
            return all.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(mb => mb.live).ToArray();
        }

        public static void Frame(float deltaTime)
        {
            frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Action next = nextFrame;
            nextFrame = null;
            next?.Invoke();

            foreach (Rigidbody body in all.ToArray().SelectMany(go => go.components.OfType<Rigidbody>()))
                body.transform.position += body.velocity * Time.deltaTime;

            foreach (MonoBehaviour mb in Live().Where(mb => !mb.started))
            {
                mb.started = true;
                mb.Send("Start");
            }
            foreach (MonoBehaviour mb in Live())
            {
                if (mb.live)
                    mb.Send("Update");
            }

            foreach (Task task in tasks.Where(t => t.due <= Time.time && t.frame < frameCount).ToArray())
            {
                tasks.Remove(task);
                if (task.owner.destroyed || (task.routine != null && !task.owner.gameObject.activeInHierarchy))
                    continue;
                if (task.routine != null)
                    Resume(task);
                else
                    task.owner.Send(task.method);
            }

            foreach (MonoBehaviour mb in Live())
            {
                if (mb.live)
                    mb.Send("LateUpdate");
            }

            Input.down.Clear();
            if (sceneToLoad >= 0)
                LoadScene(sceneToLoad);
            if (quit)
            {
                foreach (GameObject go in all.Where(go => go.transform.parent == null).ToArray())
                    Object.DestroyImmediate(go);
            }
        }
    }
}
