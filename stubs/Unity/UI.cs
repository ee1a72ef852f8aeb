// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and media components (UnityEngine):
// images, texts, buttons, input fields, toggles, events, sprites, audio (no sound device) and the animator.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        internal List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke()
        {
            foreach (var call in calls.ToArray()) call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class Toggle : Selectable
    {
        public bool isOn;
        public ToggleGroup group;
    }

    // Toggles in one group: turning one on turns the others off.
    public class ToggleGroup : Behaviour { }
}

namespace UnityEngine
{
    public class Texture2D : Object { }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { name = "sprite" }; }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Animator : Behaviour
    {
        internal Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
    }

    public static class Resources
    {
        // Missing art: a blank placeholder named after its path.
        public static T Load<T>(string path) where T : Object, new() { return new T { name = path }; }
    }
}
