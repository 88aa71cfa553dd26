// Stand-in for the NGUI widget library: the widgets the scripts use, with no drawing. A label
// "draws" by writing "<object path>: <text>" to the console when its text changes.
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
}

public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			if (mText == value) return;
			mText = value;
			string path = name;
			for (Transform t = transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			System.Console.WriteLine(path + ": " + value);
		}
	}
}

/// <summary>Scrolls back to where it started.</summary>
public class UIDraggablePanel : MonoBehaviour
{
	Vector3 start;

	void Awake()
	{
		start = transform.localPosition;
	}

	public void ResetPosition()
	{
		transform.localPosition = start;
	}
}

/// <summary>Each change sends OnActivate(bool) to its own object; under a radio root only one is checked.</summary>
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked;
	public Transform radioButtonRoot;
	bool mChecked;

	public bool isChecked
	{
		get { return mChecked; }
		set
		{
			if (mChecked == value) return;
			if (value && radioButtonRoot != null)
			{
				foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>())
				{
					if (other != this && other.radioButtonRoot == radioButtonRoot) other.isChecked = false;
				}
			}
			mChecked = value;
			SendMessage("OnActivate", value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Start()
	{
		isChecked = startsChecked;
	}

	void OnClick()
	{
		isChecked = true;
	}
}

public class UICamera : MonoBehaviour
{
	public static GameObject selectedObject;
}

/// <summary>Lays the children out in rows of maxPerLine cells, ordered by name when sorted.</summary>
public class UIGrid : MonoBehaviour
{
	public bool sorted;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void Reposition()
	{
		Transform[] children = Enumerable.Range(0, transform.childCount).Select(transform.GetChild).ToArray();
		if (sorted) children = children.OrderBy(t => t.name, System.StringComparer.Ordinal).ToArray();
		for (int i = 0; i < children.Length; i++)
		{
			int column = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			children[i].localPosition = new Vector3(column * cellWidth, -row * cellHeight, 0);
		}
	}
}
