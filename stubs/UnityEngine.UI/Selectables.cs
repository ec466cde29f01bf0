// Stand-in for UnityEngine.UI's Selectable, Button, Toggle, ToggleGroup and InputField: state and events, no rendering.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        /// <summary>
        /// Parent CanvasGroup settings are ignored in this stub, unlike Unity, whose IsInteractable
        /// also needs every enclosing CanvasGroup to allow interaction.
        /// </summary>
        internal bool IsInteractable() => interactable && enabled && gameObject.activeInHierarchy;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// The pressed button in eventData is ignored in this stub, unlike Unity, which reacts only
        /// to a left click.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] ToggleGroup m_Group;
        [SerializeField] bool m_IsOn;

        public ToggleGroup group
        {
            get => m_Group;
            set { if (m_Group != null) m_Group.Unregister(this); m_Group = value; if (value != null && enabled && gameObject.activeInHierarchy) value.Register(this); }
        }

        // Turning on turns the group's other toggles off; the last one on stays on unless the group allows switching off.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                bool grouped = group != null && group.Has(this);
                if (!value && grouped && !group.allowSwitchOff && !group.ActiveToggles().Any(t => t != this)) value = true;
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && grouped) group.TurnOffAllBut(this);
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnEnable() { if (group != null) group.Register(this); }
        protected override void OnDisable() { if (group != null) group.Unregister(this); }
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] List<Toggle> toggles;
        List<Toggle> Toggles => toggles ??= new List<Toggle>();

        public IEnumerable<Toggle> ActiveToggles() => Toggles.Where(t => t != null && t.isOn).ToList();
        internal bool Has(Toggle t) => Toggles.Contains(t);
        internal void Register(Toggle t) { if (!Toggles.Contains(t)) Toggles.Add(t); }
        internal void Unregister(Toggle t) => Toggles.Remove(t);
        internal void TurnOffAllBut(Toggle on) { foreach (var t in ActiveToggles()) if (t != on) t.isOn = false; }
    }

    public class InputField : Selectable
    {
        [SerializeField] string m_Text = "";
        public string text { get => m_Text ?? ""; set => m_Text = value ?? ""; }
    }
}
