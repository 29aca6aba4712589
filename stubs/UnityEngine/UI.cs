/*
 * Stand-in for Unity's UI components (UnityEngine.UI) and scene loading
 * (UnityEngine.SceneManagement), written for this project. Only the members called here.
 */
using System;

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
        public int fontSize = 14;
    }

    public class Image : Component {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class Button : Component {
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent {
            Action listeners;

            public void AddListener(Action call) => listeners += call;
            public void Invoke() => listeners?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>Takes effect at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
