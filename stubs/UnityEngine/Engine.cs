// Stand-in for the engine (UnityEngine): the frame loop that calls the scripts' messages, as the engine does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<GameObject> all = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Keeps an object and its children out of the scene, to be copied by Instantiate.
        public static GameObject MakePrefab(GameObject go)
        {
            foreach (GameObject g in go.Tree()) all.Remove(g);
            return go;
        }

        static List<MonoBehaviour> Scripts(Func<GameObject, bool> where = null) =>
            all.Where(g => !g.destroyed && g.activeInHierarchy && (where == null || where(g)))
               .SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.enabled).ToList();

        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            if (SceneManager.pending != null)
            {
                string scene = SceneManager.pending;
                SceneManager.pending = null;
                foreach (GameObject g in all.Where(g => !g.transform.root().gameObject.keep)) g.destroyed = true;
                all.RemoveAll(g => g.destroyed);
                SceneManager.scenes[scene]();
            }
            // Only enabled scripts get Awake here; Unity calls Awake on a disabled script too when
            // its object is active.
            foreach (MonoBehaviour m in Scripts().Where(m => !m.awoken)) { m.awoken = true; Call(m, "Awake"); }
            foreach (MonoBehaviour m in Scripts().Where(m => !m.started)) { m.started = true; Call(m, "Start"); }
            foreach (MonoBehaviour m in Scripts()) Call(m, "Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.owner.isActiveAndEnabled) coroutines.Remove(co);
                else if (co.wake <= Time.time + 1e-4f && !Run(() => co.Step())) coroutines.Remove(co);
            }
            // FixedUpdate runs once per frame, after Update and the coroutines. Unity runs it
            // before Update, zero or more times per frame, as the fixed timestep needs.
            foreach (MonoBehaviour m in Scripts()) Call(m, "FixedUpdate");
            Run(() => { Physics.Step(); return true; });
            foreach (MonoBehaviour m in Scripts()) Call(m, "LateUpdate");
            foreach (MonoBehaviour m in Scripts(g => g.GetComponent<Animator>() != null)) Call(m, "OnAnimatorIK", 0);
            foreach (MonoBehaviour m in Scripts()) Call(m, "OnGUI");
            foreach (GameObject g in all.Where(g => g.destroyed)) g.transform._parent?.children.Remove(g.transform);
            all.RemoveAll(g => g.destroyed);
            Input.EndFrame();
        }

        public static void Quit()
        {
            foreach (MonoBehaviour m in Scripts()) Call(m, "OnApplicationQuit");
        }

        internal static Transform root(this Transform t) => t.parent == null ? t : t.parent.root();

        internal static void Send(GameObject go, string message, object arg)
        {
            foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList()) Call(m, message, arg);
        }

        // Finds a message by name, private ones too, and logs what it throws so that the frame goes on.
        internal static void Call(MonoBehaviour m, string name, params object[] args)
        {
            if (!methods.TryGetValue((m.GetType(), name), out MethodInfo method))
                methods[(m.GetType(), name)] = method = m.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Run(() => method.Invoke(m, method.GetParameters().Length == 0 ? null : args));
        }

        public static bool Run(Func<object> action)
        {
            try { return action() is bool b ? b : true; }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace?.Split('\n')[0].Trim());
                return false;
            }
        }
    }
}
