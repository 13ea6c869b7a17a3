// A stand-in for Unity (UnityEngine): time, input, the window, the log, and the frame loop with its
// simple 2D physics that the host drives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static readonly HashSet<string> down = new HashSet<string>();

        /// <summary>True for the one frame after the host pressed that button.</summary>
        public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);

        /// <summary>For the host.</summary>
        public static void PressButton(string buttonName) => pressed.Add(buttonName);

        internal static void NextFrame()
        {
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        /// <summary>
        /// The fullscreen argument is ignored here, unlike Unity, which also sets the window mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        /// <summary>To standard error, the player's log.</summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>For the host: the player's loop.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> destroyed = new List<GameObject>();

        /// <summary>An empty scene, the window at its first size, no button pressed.</summary>
        public static void Restart()
        {
            GameObject.scene.Clear();
            destroyed.Clear();
            Input.pressed.Clear();
            Input.down.Clear();
            Screen.SetResolution(1024, 768, false);
        }

        /// <summary>Start, then Update, on the objects in the scene; the physics step; then what was destroyed goes.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Input.NextFrame();
            List<GameObject> objects = GameObject.scene.ToList();
            // enabled is never checked, so a disabled script still gets Start and Update, unlike
            // Unity. Awake, FixedUpdate and LateUpdate are never sent.
            foreach (MonoBehaviour behaviour in Running<MonoBehaviour>(objects))
            {
                if (behaviour.started) continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Running<MonoBehaviour>(objects))
            {
                if (behaviour.started) Send(behaviour, "Update");
            }
            // Physics runs once a frame, after Update. Unity steps it at a fixed rate, before
            // Update.
            StepPhysics(objects, deltaTime);
            foreach (GameObject obj in destroyed.ToList())
            {
                obj.transform.SetParent(null);
                foreach (Transform gone in obj.transform.GetComponentsInChildren<Transform>())
                {
                    GameObject.scene.Remove(gone.gameObject);
                }
            }
            destroyed.Clear();
        }

        /// <summary>Gravity and velocity for each body, held against the boxes of objects without one.</summary>
        private static void StepPhysics(List<GameObject> objects, float deltaTime)
        {
            List<BoxCollider2D> boxes = Running<BoxCollider2D>(objects.Where(obj => obj.GetComponent<Rigidbody2D>() == null)).ToList();
            foreach (Rigidbody2D body in Running<Rigidbody2D>(objects))
            {
                body.velocity.y -= 9.81f * body.gravityScale * deltaTime;
                Vector3 now = body.transform.position;
                var next = new Vector3(now.x + body.velocity.x * deltaTime, now.y + body.velocity.y * deltaTime, now.z);
                bool stopped = false;
                foreach (BoxCollider2D box in boxes.Where(box => !box.isTrigger))
                {
                    if (!Inside(next, box))
                    {
                        body.contacts.Remove(box);
                        continue;
                    }
                    // Only the moving body's scripts are told of a contact or trigger entry. Unity
                    // also tells the other object's scripts.
                    if (body.contacts.Add(box)) SendAll(body.gameObject, "OnCollisionEnter2D", new Collision2D());
                    stopped = true;
                }
                if (stopped) body.velocity = new Vector2();
                else body.transform.position = next;
                foreach (BoxCollider2D box in boxes.Where(box => box.isTrigger))
                {
                    if (!Inside(body.transform.position, box)) body.contacts.Remove(box);
                    else if (body.contacts.Add(box)) SendAll(body.gameObject, "OnTriggerEnter2D", box);
                }
            }
        }

        private static bool Inside(Vector3 point, BoxCollider2D box)
        {
            Vector3 centre = box.transform.position;
            return Math.Abs(point.x - centre.x) <= box.size.x / 2 && Math.Abs(point.y - centre.y) <= box.size.y / 2;
        }

        private static IEnumerable<T> Running<T>(IEnumerable<GameObject> objects)
        {
            return objects.Where(obj => obj.InScene).SelectMany(obj => obj.components.OfType<T>().ToList());
        }

        private static void SendAll(GameObject obj, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, argument);
            }
        }

        /// <summary>Calls the behaviour's method of that name, private too, where it has one.</summary>
        private static void Send(MonoBehaviour behaviour, string message, params object[] arguments)
        {
            MethodInfo method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            method?.Invoke(behaviour, arguments);
        }
    }
}
