// Stand-in for Unity's UI (UnityEngine.UI), events (UnityEngine.Events) and scene loading (UnityEngine.SceneManagement).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public Material material;
        public Color color = Color.white;
        public float fillAmount = 1;

        /// <summary>
        /// With no sprite this stub throws, whereas Unity's Image leaves the size unchanged.
        /// </summary>
        public void SetNativeSize() => ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
    }

    public class Text : Component
    {
        public string text;
    }

    public class Button : Component
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();

        public void Invoke()
        {
            foreach (var call in calls.ToList())
                call();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}
