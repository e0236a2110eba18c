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
	public interface IUpdateSelectedHandler
	{
		void OnUpdateSelected(BaseEventData eventData);
	}

	public class BaseEventData
	{
		public bool used { get; private set; }

		public void Use() { used = true; }
	}

	// A click: pointerPress is the object clicked, pointerId -1 left, -2 right
	public class PointerEventData : BaseEventData
	{
		public GameObject pointerPress { get; set; }
		public int pointerId { get; set; } = -1;
	}

	// The last one awoken is current; each frame its selected object gets OnUpdateSelected
	public class EventSystem : MonoBehaviour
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
				if (((Behaviour)h).enabled) h.OnUpdateSelected(new BaseEventData());
			}
		}
	}

	public enum EventTriggerType
	{
		PointerClick,
	}

	public class EventTrigger : MonoBehaviour
	{
		public class Entry
		{
			public EventTriggerType eventID;
			public UnityEvent<BaseEventData> callback = new UnityEvent<BaseEventData>();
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
	public class Graphic : MonoBehaviour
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

	public class Outline : MonoBehaviour
	{
	}

	public struct ColorBlock
	{
		public Color normalColor;
	}

	public class Selectable : MonoBehaviour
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
			EventSystem.current.m_Selected = gameObject;
		}
	}

	public class Button : Selectable
	{
		public UnityEvent onClick { get; } = new UnityEvent();
	}

	public class ToggleGroup : MonoBehaviour
	{
		internal List<Toggle> m_Toggles = new List<Toggle>();
	}

	public class Toggle : Selectable
	{
		private bool m_bOn;
		private ToggleGroup m_Group;

		public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

		public ToggleGroup group
		{
			set
			{
				m_Group = value;
				if (value != null) value.m_Toggles.Add(this);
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

	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition { get; set; } = 1f;
	}

	// A single-line field: while focused (selected), MyInputField's OnUpdateSelected takes this frame's key events
	public abstract class InputField : Selectable, IUpdateSelectedHandler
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
			set
			{
				m_Text = value ?? "";
				caretPositionInternal = caretSelectPositionInternal = m_Text.Length;
				UpdateLabel();
			}
		}

		public bool isFocused { get { return m_bFocused && EventSystem.current.m_Selected == gameObject; } }

		protected int caretPositionInternal { get; set; }

		protected int caretSelectPositionInternal { get; set; }

		public override void Select()
		{
			base.Select();
			m_bActivate = true;
		}

		public abstract void OnUpdateSelected(BaseEventData eventData);

		// Focus comes the frame after selection, as in Unity
		protected virtual void LateUpdate()
		{
			if (m_bActivate)
			{
				m_bActivate = false;
				m_bFocused = true;
			}
		}

		// Return ends the editing; Backspace deletes; a key replaces the selection
		protected EditState KeyPressed(Event evt)
		{
			char c = evt.character;
			if (c == '\n') return EditState.Finish;
			int from = Math.Min(caretPositionInternal, caretSelectPositionInternal), to = Math.Max(caretPositionInternal, caretSelectPositionInternal);
			if (c == '\b' && from == to && from > 0) from--;
			m_Text = m_Text.Substring(0, from) + (c == '\b' ? "" : c.ToString()) + m_Text.Substring(to);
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
			textComponent.text = m_Text;
		}
	}
}
