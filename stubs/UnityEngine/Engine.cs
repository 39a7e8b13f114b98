// Stand-in for the Unity engine's player loop (not the engine itself). The host (example/)
// calls Frame(); scenes come from the host through levelLoader.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static string pendingLevel;

        // Host: replaces the scene with the named level (Application.LoadLevel).
        public static Action<string> levelLoader;

        // Every live object in the scene, active or not, in creation order.
        public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (!methods.TryGetValue(key, out var m))
                methods[key] = m = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters);
            return m;
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return objects.ToArray().SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray());
        }

        static bool Live(MonoBehaviour b) { return b && b.gameObject.activeInHierarchy; }

        // Awake for behaviours newly found active, then Start for those enabled, until no new ones.
        public static void Wake()
        {
            bool more = true;
            while (more)
            {
                more = false;
                foreach (var b in Behaviours().Where(Live))
                {
                    if (!b.awoken) { b.awoken = more = true; FindMethod(b.GetType(), "Awake", 0)?.Invoke(b, null); }
                }
                foreach (var b in Behaviours().Where(b => Live(b) && b.enabled && !b.started && b.awoken))
                {
                    b.started = more = true;
                    FindMethod(b.GetType(), "Start", 0)?.Invoke(b, null);
                }
            }
        }

        static void Send(string message, Func<MonoBehaviour, bool> where = null)
        {
            foreach (var b in Behaviours())
            {
                if (Live(b) && b.enabled && b.started && (where == null || where(b)))
                    FindMethod(b.GetType(), message, 0)?.Invoke(b, null);
            }
        }

        public static void Frame()
        {
            Wake();
            Time.deltaTime = Time.fixedDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            // Update then FixedUpdate run exactly once each frame, with deltaTime fixed at
            // fixedDeltaTime times timeScale. Unity runs FixedUpdate zero or more times per frame
            // ahead of Update and measures deltaTime from real time.
            Send("Update");
            Send("FixedUpdate");
            Physics.Step(Time.deltaTime);
            Send("LateUpdate");
            Send("OnGUI");
            Send("OnPostRender", b => b.camera);
            // Coroutines advance after OnGUI in this stub, whereas Unity resumes coroutines that
            // yield null after Update and before LateUpdate.
            foreach (var co in coroutines.ToArray())
            {
                if (!co.owner) continue;
                if (!co.routine.MoveNext()) coroutines.Remove(co);
            }
            coroutines.RemoveAll(co => !co.owner);
            Input.EndFrame();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                levelLoader?.Invoke(level);
            }
        }

        // Destroys the scene, before the host builds another.
        public static void Clear()
        {
            foreach (var o in objects.Where(o => o.transform.parent == null).ToArray()) Object.Destroy(o);
            objects.Clear();
            coroutines.Clear();
        }
    }

    public static class Physics
    {
        public const float gravity = -9.81f;

        // Moves and turns every body on an active object; no collision detection.
        internal static void Step(float dt)
        {
            foreach (var o in Engine.objects.ToArray())
            {
                if (!o.activeInHierarchy) continue;
                var body2D = o.rigidbody2D;
                if (body2D)
                {
                    body2D.velocity.y += gravity * body2D.gravityScale * dt;
                    o.transform.position = o.transform.position + (Vector3)(body2D.velocity * dt);
                    o.transform.Rotate(0, 0, body2D.angularVelocity * dt);
                }
                var body = o.rigidbody;
                if (body)
                {
                    if (body.useGravity) body.velocity.y += gravity * dt;
                    o.transform.position = o.transform.position + body.velocity * dt;
                }
            }
        }
    }
}
