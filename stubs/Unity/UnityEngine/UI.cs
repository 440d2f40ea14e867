// Stand-in for the Unity engine's UI: UnityEvent, EventSystem, Graphic/Text/Image/RawImage and the
// Selectables (Button, Toggle, InputField).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added while the host builds a scene or prefab stand for the editor's persistent
    // calls: an Instantiate copy keeps them, pointed at the copied components.
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<(Delegate call, bool persistent)> m_Calls = new List<(Delegate, bool)>();

        protected void AddCall(Delegate call) { m_Calls.Add((call, Engine.Building)); }
        /// <summary>
        /// Drops matching calls whether persistent or not; Unity's RemoveListener removes only
        /// listeners added at run time and leaves calls set in the editor.
        /// </summary>
        protected void RemoveCall(Delegate call) { m_Calls.RemoveAll(c => Equals(c.call, call)); }
        protected Delegate[] Calls() { return m_Calls.Select(c => c.call).ToArray(); }

        internal UnityEventBase Clone(Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var c in m_Calls.Where(c => c.persistent))
            {
                var target = Remap(c.call.Target, map);
                copy.m_Calls.Add((target == c.call.Target ? c.call : Delegate.CreateDelegate(c.call.GetType(), target, c.call.Method), true));
            }
            return copy;
        }

        // The call's target in the copy: a copied object, or a lambda's captures with copied objects.
        static object Remap(object target, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
        {
            if (target is UnityEngine.Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            if (target == null || !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return target;
            var copy = RuntimeHelpers.GetUninitializedObject(target.GetType());
            bool changed = false;
            foreach (var f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var v = f.GetValue(target);
                var r = Remap(v, map);
                changed |= r != v;
                f.SetValue(copy, r);
            }
            return changed ? copy : target;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { foreach (UnityAction call in Calls()) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Calls()) call(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold = 10;

        void Awake() { current = this; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public abstract class Graphic : MonoBehaviour
    {
        static Material s_DefaultMaterial;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        // With no material set, the shared default UI material (as the engine does).
        public Material material
        {
            get { return m_Material ?? (s_DefaultMaterial ?? (s_DefaultMaterial = new Material(Shader.Find("UI/Default")))); }
            set { m_Material = value; }
        }
        public RectTransform rectTransform { get { return (RectTransform)transform; } }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        // Width of one line: each character taken as the font size wide.
        public float preferredWidth { get { return m_Text.Length * m_FontSize; } }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Math.Clamp(value, 0f, 1f); } }

        /// <summary>
        /// Takes the size of the sprite's whole texture; Unity uses the sprite's own rect scaled by
        /// its pixels per unit, so a sprite cut from a larger texture gets another size there.
        /// </summary>
        public void SetNativeSize()
        {
            if (m_Sprite != null && m_Sprite.texture != null)
                rectTransform.sizeDelta = new Vector2(m_Sprite.texture.width, m_Sprite.texture.height);
        }
    }

    public class RawImage : Graphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }

        public void SetNativeSize()
        {
            if (m_Texture != null) rectTransform.sizeDelta = new Vector2(m_Texture.width, m_Texture.height);
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a new value raises onValueChanged.
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";

        /// <summary>
        /// Setting text raises no event here; Unity's InputField invokes onValueChanged when the
        /// text changes.
        /// </summary>
        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }
}
