// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): the
// components as plain data, with Unity's events, toggle groups, slider clamping and input field editing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	// Listeners run in the order added (the scene's first, then the scripts')
	public class UnityEvent
	{
		private List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { m_Calls.Add(call); }

		public void Invoke()
		{
			foreach (UnityAction a in m_Calls.ToArray()) a();
		}
	}

	public class UnityEvent<T0>
	{
		private List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { m_Calls.Add(call); }

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public interface IEventSystemHandler
	{
	}

	public interface IUpdateSelectedHandler : IEventSystemHandler
	{
		void OnUpdateSelected(BaseEventData eventData);
	}

	public class AbstractEventData
	{
		public bool used { get; private set; }

		public void Use() { used = true; }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	// A click: pointerPress is the object clicked, pointerId -1 left, -2 right
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public GameObject pointerPress { get; set; }
		public int pointerId { get; set; } = -1;
	}

	// The last one awoken is current; each frame its selected object gets OnUpdateSelected
	public class EventSystem : UIBehaviour
	{
		internal GameObject m_Selected;

		public static EventSystem current { get; private set; }

		private void Awake()
		{
			current = this;
		}

		private void Update()
		{
			if (m_Selected == null || !m_Selected.activeInHierarchy) return;
			foreach (IUpdateSelectedHandler h in m_Selected.GetComponents<IUpdateSelectedHandler>())
			{
				if (((Behaviour)h).enabled) h.OnUpdateSelected(new BaseEventData(this));
			}
		}
	}

	public enum EventTriggerType
	{
		PointerClick = 4,
	}

	public class EventTrigger : MonoBehaviour
	{
		public class TriggerEvent : UnityEvent<BaseEventData>
		{
		}

		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			foreach (Entry e in triggers.ToArray())
			{
				if (e.eventID == EventTriggerType.PointerClick) e.callback.Invoke(eventData);
			}
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class Text : Graphic
	{
		private string m_strText = "";

		public string text { get { return m_strText; } set { m_strText = value ?? ""; } }
		public int fontSize { get; set; } = 14;
	}

	public class Outline : UIBehaviour
	{
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };

		// The target graphic: the Image on the same object
		public Image image
		{
			get { return gameObject.Get(typeof(Image)) as Image ?? gameObject.AddComponent<Image>(); }
		}

		// Makes it the event system's selected object (it then gets OnUpdateSelected every frame)
		public virtual void Select()
		{
			if (EventSystem.current != null) EventSystem.current.m_Selected = gameObject;
		}
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}

	public class ToggleGroup : UIBehaviour
	{
		internal List<Toggle> m_Toggles = new List<Toggle>();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		private bool m_bOn;
		private ToggleGroup m_Group;

		public ToggleEvent onValueChanged { get; } = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				if (m_Group != null) m_Group.m_Toggles.Remove(this);
				m_Group = value;
				if (m_Group != null) m_Group.m_Toggles.Add(this);
			}
		}

		// A change fires onValueChanged; in an active group, switching one on switches the others off first,
		// and the last one on stays on
		public bool isOn
		{
			get { return m_bOn; }
			set
			{
				if (m_bOn == value) return;
				m_bOn = value;
				if (m_Group != null && enabled && gameObject.activeInHierarchy)
				{
					if (m_bOn || !m_Group.m_Toggles.Exists(t => t.m_bOn))
					{
						m_bOn = true;
						foreach (Toggle t in m_Group.m_Toggles.ToArray())
						{
							if (t != this) t.isOn = false;
						}
					}
				}
				onValueChanged.Invoke(m_bOn);
			}
		}
	}

	public class Slider : Selectable
	{
		private float m_fValue;

		public float value
		{
			get { return m_fValue; }
			set { m_fValue = value < 0f ? 0f : value > 1f ? 1f : value; }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; } = 1f;
	}

	// A single-line field: while focused (selected) it takes this frame's key events; Return or Escape ends
	public class InputField : Selectable, IUpdateSelectedHandler
	{
		protected enum EditState
		{
			Continue,
			Finish,
		}

		protected string m_Text = "";
		private bool m_bActivate;
		private bool m_bFocused;

		public Text textComponent;

		public string text
		{
			get { return m_Text; }
			set
			{
				m_Text = value ?? "";
				caretPositionInternal = caretSelectPositionInternal = m_Text.Length;
				UpdateLabel();
			}
		}

		public bool isFocused { get { return m_bFocused && EventSystem.current != null && EventSystem.current.m_Selected == gameObject; } }

		protected int caretPositionInternal { get; set; }

		protected int caretSelectPositionInternal { get; set; }

		public override void Select()
		{
			base.Select();
			m_bActivate = true;
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
			if (!isFocused) return;
			Event e = new Event();
			while (Event.PopEvent(e))
			{
				if (e.rawType == EventType.KeyDown && KeyPressed(e) == EditState.Finish)
				{
					DeactivateInputField();
					break;
				}
			}
			UpdateLabel();
			eventData.Use();
		}

		// Focus comes the frame after selection, as in Unity
		protected virtual void LateUpdate()
		{
			if (m_bActivate)
			{
				m_bActivate = false;
				m_bFocused = true;
			}
		}

		protected EditState KeyPressed(Event evt)
		{
			char c = evt.character;
			if (c == '\n' || c == '\r' || c == (char)27) return EditState.Finish;
			int from = Math.Min(caretPositionInternal, caretSelectPositionInternal), to = Math.Max(caretPositionInternal, caretSelectPositionInternal);
			if (c == '\b' && from == to && from > 0) from--;
			if (c != '\b' && c < ' ') return EditState.Continue;
			m_Text = m_Text.Substring(0, from) + (c == '\b' ? "" : c.ToString()) + m_Text.Substring(Math.Min(to, m_Text.Length));
			caretPositionInternal = caretSelectPositionInternal = from + (c == '\b' ? 0 : 1);
			return EditState.Continue;
		}

		public void DeactivateInputField()
		{
			m_bFocused = false;
		}

		protected void SelectAll()
		{
			caretPositionInternal = m_Text.Length;
			caretSelectPositionInternal = 0;
		}

		protected void UpdateLabel()
		{
			if (textComponent != null) textComponent.text = m_Text;
		}
	}
}
