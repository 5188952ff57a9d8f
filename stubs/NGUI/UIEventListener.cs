// Stand-in for NGUI's UIEventListener and UICamera: the listeners that scripts attach to an
// object, and the touch events that the host presses, drags, releases and clicks on it.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = go.GetComponent<UIEventListener>();
		return listener != null ? listener : go.AddComponent<UIEventListener>();
	}
}

public class UICamera
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		internal bool dragged;
	}

	/// <summary>A finger's touch starts at 0; NGUI gives the mouse negative ids.</summary>
	public static int currentTouchID = 0;
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>A disabled collider or an inactive object takes no touch, as in NGUI.</summary>
	private static UIEventListener listener(GameObject go)
	{
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (!go.activeInHierarchy || (box != null && !box.enabled))
		{
			return null;
		}
		return go.GetComponent<UIEventListener>();
	}

	public static void Press(GameObject go, Vector2 pos)
	{
		currentTouch.pos = pos;
		currentTouch.dragged = false;
		UIEventListener l = listener(go);
		if (l != null && l.onPress != null) l.onPress(go, true);
	}

	public static void Drag(GameObject go, Vector2 pos)
	{
		Vector2 delta = pos - currentTouch.pos;
		currentTouch.pos = pos;
		currentTouch.dragged = true;
		UIEventListener l = listener(go);
		if (l != null && l.onDrag != null) l.onDrag(go, delta);
	}

	public static void Release(GameObject go, Vector2 pos)
	{
		currentTouch.pos = pos;
		UIEventListener l = listener(go);
		if (l != null && l.onPress != null) l.onPress(go, false);
		if (l != null && l.onClick != null && !currentTouch.dragged) l.onClick(go);
	}

	/// <summary>A press and a release in one place.</summary>
	public static void Click(GameObject go)
	{
		Press(go, currentTouch.pos);
		Release(go, currentTouch.pos);
	}
}
