// Stand-in for NGUI's widgets (UIWidget, UISprite, UILabel, UITexture, UISlider), its panel and
// grid (UIPanel, UIGrid, UICenterOnClick) and NGUITools.AddChild. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int depth;
	public int width;
}

public class UISprite : UIWidget
{
	public string spriteName;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UITexture : UIWidget
{
}

public class UISlider : MonoBehaviour
{
	public float value;
}

public class UIPanel : MonoBehaviour
{
	/// <summary>x and y the centre, z and w the width and height of the clipped view.</summary>
	public Vector4 baseClipRegion;
	public Vector2 clipOffset;

	public Vector2 GetViewSize()
	{
		return new Vector2(baseClipRegion.z, baseClipRegion.w);
	}
}

/// <summary>Lays its children out in a column, one cellHeight apart.</summary>
public class UIGrid : MonoBehaviour
{
	public enum Sorting
	{
		None,
		ByNumber
	}

	public Sorting sorting;
	public float cellHeight = 100;

	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			children.Add(transform.GetChild(i));
		}
		if (sorting == Sorting.ByNumber)
		{
			// A stable sort, by the number that each child's name holds.
			children = new List<Transform>(System.Linq.Enumerable.OrderBy(children, t => int.Parse(t.name)));
		}
		for (int i = 0; i < children.Count; i++)
		{
			children[i].parent = null;
		}
		for (int i = 0; i < children.Count; i++)
		{
			children[i].parent = transform;
			children[i].localPosition = new Vector3(0, -i * cellHeight, 0);
		}
	}
}

/// <summary>A click centres the scroll panel above it on this object.</summary>
public class UICenterOnClick : MonoBehaviour
{
	public void OnClick()
	{
		for (Transform t = transform.parent; t != null; t = t.parent)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.clipOffset = new Vector2(transform.localPosition.x, panel.clipOffset.y);
				return;
			}
		}
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
}
