// Stand-in for 2D Toolkit (global namespace): sprites, sliced and tiled sprites, text meshes, sprite
// collections, the camera with its resolution overrides, and the UI items, toggles, text input,
// scroll area, scrollbar and mask, with the members the game's scripts use. Nothing is drawn: a
// sprite keeps its colour, scale, size and sprite id, and a text mesh keeps its text, which is
// what the host prints.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class tk2dSystem
{
	public static string CurrentPlatform { get; set; }
}

public class tk2dSpriteDefinition
{
	public string name;
	public Bounds bounds = new Bounds(Vector3.zero, new Vector3(32, 32, 0));
	public Bounds GetBounds() { return bounds; }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = spriteNames.IndexOf(name);
		if (id < 0)
		{
			Debug.LogWarning("Sprite not found in collection: " + name);
			return 0;
		}
		return id;
	}

	public tk2dSpriteDefinition GetDefinition(int id)
	{
		return new tk2dSpriteDefinition { name = id >= 0 && id < spriteNames.Count ? spriteNames[id] : string.Empty };
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public tk2dSpriteCollectionData Collection;
	public int spriteId;
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;


	public tk2dSpriteDefinition CurrentSprite { get { return Collection != null ? Collection.GetDefinition(spriteId) : new tk2dSpriteDefinition(); } }
	public string CurrentSpriteName { get { return CurrentSprite.name; } }

	public void SetSprite(int newSpriteId) { spriteId = newSpriteId; }
	public bool SetSprite(string spriteName)
	{
		if (Collection == null || !Collection.spriteNames.Contains(spriteName)) return false;
		spriteId = Collection.GetSpriteIdByName(spriteName);
		return true;
	}
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		if (newCollection == null) return false;
		Collection = newCollection;
		return SetSprite(spriteName);
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; } = new Vector2(50, 50);
}

public class tk2dTextMesh : MonoBehaviour
{
	public const float CharWidth = 20f, LineHeight = 32f;

	public string text { get; set; } = string.Empty;
	public Color color { get; set; } = Color.white;
	/// <summary>Sets the colour and commits it at once (a tween target).</summary>
	public Color colorCommit { get { return color; } set { color = value; Commit(); } }
	public int maxChars { get; set; } = 16;
	public int wordWrapWidth { get; set; }
	public TextAnchor anchor { get; set; } = TextAnchor.MiddleCenter;

	public void Commit() { }

	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = (str ?? string.Empty).Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Math.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * CharWidth, lines.Length * LineHeight, 0));
	}
}

public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { None, FitWidth, PixelPerfect }
	public AutoScaleMode autoScaleMode = AutoScaleMode.None;
	public float scale = 1f;
}

public class tk2dCamera : MonoBehaviour
{
	static tk2dCamera instance;
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[] { new tk2dCameraResolutionOverride() };

	public static tk2dCamera Instance
	{
		get
		{
			if (instance == null) instance = UnityEngine.Object.FindObjectOfType(typeof(tk2dCamera)) as tk2dCamera;
			return instance;
		}
	}

	void Awake() { if (instance == null) instance = this; }

	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }

	// The visible world rectangle: the native resolution fitted to the screen's width.
	public Rect ScreenExtents
	{
		get
		{
			Camera cam = ScreenCamera;
			float w = cam.pixelWidth * cam.unitsPerPixel, h = cam.pixelHeight * cam.unitsPerPixel;
			return new Rect(-w / 2f, -h / 2f, w, h);
		}
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;

	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = string.Empty;

	/// <summary>For the host: a finger goes down on the item, comes up and clicks it.</summary>
	public void Press()
	{
		OnDownUIItem?.Invoke(this);
		OnReleaseUIItem?.Invoke(this);
		OnClickUIItem?.Invoke(this);
		Send(sendMessageTarget, SendMessageOnClickMethodName);
	}

	/// <summary>The UI items' message to the target set in the scene, when it names a method.</summary>
	internal static void Send(GameObject target, string method)
	{
		if (target != null && !string.IsNullOrEmpty(method)) target.transform.SendMessage(method);
	}
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnToggleMethodName = string.Empty;
	public bool IsOn { get; set; }

	/// <summary>For the host: a tap flips the toggle, then it sends its message.</summary>
	public void Toggle()
	{
		IsOn = !IsOn;
		tk2dUIItem.Send(sendMessageTarget, SendMessageOnToggleMethodName);
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dTextMesh inputLabel;
	public GameObject cursor;
	public int maxCharacterLength = 30;
	public bool isSelected;
	protected string text = string.Empty;

	public virtual string Text
	{
		get { return text; }
		set { text = value; FormatTextForDisplay(text); }
	}

	public void SetFocus() { isSelected = true; }
	public virtual void SetCursorPosition() { }

	protected void FormatTextForDisplay(string modifiedText)
	{
		if (inputLabel != null)
		{
			inputLabel.text = modifiedText;
			inputLabel.Commit();
		}
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }
	public Axes scrollAxes = Axes.YAxis;
	public float scrollBarLength;
	public float WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 0.1f;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }
	public Axes scrollAxes = Axes.YAxis;
	public GameObject contentContainer;
	public tk2dUIScrollbar scrollBar;
	public float ContentLength { get; set; }
	public float VisibleAreaLength { get; set; }
	public GameObject SendMessageTarget;
	public string SendMessageOnScrollMethodName = string.Empty;
	float scrollValue;

	// 0 is the top, 1 the bottom: the content moves up by that share of what does not fit, and the
	// target is told that the area scrolled.
	public float Value
	{
		get { return scrollValue; }
		set
		{
			float v = Math.Clamp(value, 0f, 1f);
			if (v == scrollValue) return;
			scrollValue = v;
			Transform content = contentContainer.transform;
			content.localPosition = new Vector3(content.localPosition.x, v * Math.Max(0, ContentLength - VisibleAreaLength), content.localPosition.z);
			tk2dUIItem.Send(SendMessageTarget, SendMessageOnScrollMethodName);
		}
	}
}

public class tk2dUIMask : MonoBehaviour
{
	public Vector2 size = new Vector2(1, 1);
	public void Build() { }
}
