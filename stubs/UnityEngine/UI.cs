// Stand-in for the engine's UI (UnityEngine.UI) and scene loading (UnityEngine.SceneManagement).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Text : Component { public string text = ""; }
    public class InputField : Component { public string text = ""; }
    public class Image : Component { public Sprite sprite; }

    public class Button : Component
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void RemoveAllListeners() => listeners.Clear();
            public void Invoke() { foreach (Action a in listeners.ToArray()) a(); }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Each scene is built by the code that the start registers under its name; it is loaded at the next frame.
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string pending;
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}
