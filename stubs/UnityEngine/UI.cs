// Stand-in for the Unity engine's UI parts (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events,
// UnityEngine.SceneManagement): widgets keep what the code sets; a button's click runs its listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	/// <summary>A call wired in the editor (a prefab's "m_PersistentCalls"): a method of an object, by name.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string method;
	}
	public class UnityEvent
	{
		readonly List<UnityAction> m_listeners = new List<UnityAction>();
		[SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
		public void AddListener(UnityAction call) { m_listeners.Add(call); }
		public void Invoke()
		{
			foreach (PersistentCall c in m_PersistentCalls.ToArray())
				if (c.target != null) Engine.Call(c.target, c.method, null);
			foreach (UnityAction a in m_listeners.ToArray()) a();
		}
		/// <summary>An instantiated copy keeps the wired calls, pointed at the copies, and none of the listeners added at run time.</summary>
		internal UnityEvent Copy(Func<Object, Object> remap)
		{
			UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType(), true);
			foreach (PersistentCall c in m_PersistentCalls) e.m_PersistentCalls.Add(new PersistentCall { target = remap(c.target), method = c.method });
			return e;
		}
	}
}

namespace UnityEngine
{
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
	}
	public enum TextAnchor { MiddleCenter }
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour { }
	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public GameObject selectedObject { get; set; }
	}
	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public float distance { get; set; }
		public int depth { get; set; }
	}
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }
		/// <summary>The UI graphics under the point that take raycasts, topmost (last drawn) first.</summary>
		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
			List<UI.Graphic> hits = new List<UI.Graphic>();
			// Hits come in the roots' order and each hierarchy's order. Unity's raycast also
			// weighs Canvas sortingOrder, raycastTarget and the GraphicRaycaster, and none of
			// these is taken into account here.
			foreach (GameObject root in Engine.Live().Where(g => g.transform.parent == null && g.activeInHierarchy))
				foreach (UI.Graphic g in root.GetComponentsInChildren<UI.Graphic>())
					if (g.enabled && g.Contains(eventData.position)) hits.Add(g);
			hits.Reverse();
			// Sets only gameObject and leaves distance and depth at zero, unlike Unity's
			// raycasters, which fill them.
			foreach (UI.Graphic g in hits) raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public abstract class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		internal bool Contains(Vector2 p)
		{
			RectTransform rt = rectTransform;
			if (rt == null) return false;
			foreach (ICanvasRaycastFilter f in GetComponents<ICanvasRaycastFilter>()) if (!f.IsRaycastLocationValid(p, null)) return false;
			Vector3 local = rt.InverseTransformPoint(new Vector3(p.x, p.y, rt.position.z));
			return rt.rect.Contains((Vector2)local);
		}
	}
	public class Text : Graphic
	{
		public string text { get; set; } = "";
		public int fontSize { get; set; } = 14;
	}
	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		Sprite m_overrideSprite;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return m_overrideSprite ?? sprite; } set { m_overrideSprite = value; } }
		public Type type { get; set; }
		public float fillAmount { get; set; } = 1f;
	}
	public class RawImage : Graphic
	{
		public Texture texture { get; set; }
	}
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public Image image { get { return targetGraphic as Image; } set { targetGraphic = value; } }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>A click, as a tap on an interactable button gives.</summary>
		public void Click() { if (isActiveAndEnabled && interactable) onClick.Invoke(); }
	}
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public Vector2 velocity { get; set; }
	}
	public class Mask : UIBehaviour { }
	public class CanvasScaler : UIBehaviour
	{
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
	}
	public class GraphicRaycaster : UIBehaviour { }
}

namespace UnityEngine.SceneManagement
{
	/// <summary>Only the namespace is named, in the game's using directives.</summary>
	public static class SceneManager { }
}
