// Stand-in for the engine (UnityEngine): time, log, input, cursor, animator, cameras, renderers, GUI. No renderer: what a player would see is printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = 0.02f, time;
        public static int frameCount;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum KeyCode { W, Q, E, UpArrow, DownArrow, LeftShift, RightShift }

    // Keys by the engine's names ("w", "up", "left shift"); the mouse buttons are "mouse 0" and "mouse 1".
    public static class Input
    {
        public static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>(), once = new HashSet<string>();
        public static Vector3 mousePosition, mouseDelta;

        static string Name(KeyCode k) => k.ToString().Replace("Arrow", "").Replace("Shift", " shift").ToLower();
        public static bool GetKey(KeyCode k) => held.Contains(Name(k));
        public static bool GetKeyDown(KeyCode k) => down.Contains(Name(k));
        public static bool GetKeyDown(string k) => down.Contains(k);
        public static bool GetMouseButton(int b) => held.Contains("mouse " + b);
        public static bool GetMouseButtonDown(int b) => down.Contains("mouse " + b);
        public static bool GetMouseButtonUp(int b) => up.Contains("mouse " + b);

        static float Key(string k) => held.Contains(k) ? 1 : 0;
        /// <summary>
        /// Returns the raw key sum clamped to -1..1 with no smoothing, and 0 for an axis it does
        /// not know; Unity's GetAxis smooths keyboard axes and throws for an axis that is not set
        /// up.
        /// </summary>
        public static float GetAxis(string axis) => axis switch
        {
            "Horizontal" => Math.Clamp(Key("d") + Key("right") - Key("a") - Key("left"), -1, 1),
            "Vertical" => Math.Clamp(Key("w") + Key("up") - Key("s") - Key("down"), -1, 1),
            "Mouse X" => mouseDelta.x,
            "Mouse Y" => mouseDelta.y,
            _ => 0
        };

        public static void Press(string key) { held.Add(key); down.Add(key); }
        public static void Release(string key) { held.Remove(key); up.Add(key); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            foreach (string k in once) Release(k);
            once.Clear();
            mouseDelta = Vector3.zero;
        }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible;
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public bool IsName(string name) => false;
    }

    // Keeps the parameters the scripts set; it plays no animation, so it is never in a named state.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public RuntimeAnimatorController runtimeAnimatorController;

        public float GetFloat(string n) => parameters.TryGetValue(n, out object v) ? (float)v : 0f;
        public void SetFloat(string n, float v) => parameters[n] = v;
        public bool GetBool(string n) => parameters.TryGetValue(n, out object v) && (bool)v;
        public void SetBool(string n, bool v) => parameters[n] = v;
        public void SetTrigger(string n) => parameters[n] = true;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => default;
        public void SetLookAtWeight(float weight, float body = 0, float head = 1, float eyes = 0, float clamp = 0.5f) { }
        public void SetLookAtPosition(Vector3 position) { }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.all.SelectMany(g => g.components).OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera");
    }

    public class TextMesh : Component { public string text; }
    public class Sprite : Object { }

    public class Material
    {
        /// <summary>
        /// Ignores both arguments; Unity sets the property on the material's shader.
        /// </summary>
        public void SetFloat(int id, float value) { }
    }

    public static class Shader
    {
        public static int PropertyToID(string name) => name.GetHashCode();
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class SkinnedMeshRenderer : Renderer { }

    public static class GUI
    {
        static readonly Dictionary<Rect, string> shown = new Dictionary<Rect, string>();

        public static void Label(Rect position, string text)
        {
            // Prints the text instead of drawing it, and only when it differs from the last text
            // at the same rectangle; Unity draws the label on every OnGUI call.
            if (shown.TryGetValue(position, out string old) && old == text) return;
            shown[position] = text;
            Console.WriteLine("[GUI] " + text);
        }
    }
}
