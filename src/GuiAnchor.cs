/*
 * Places its object relative to the tk2d camera's screen extents. It also resizes any assigned
 * sliced or tiled sprite, box collider, mask, scroll area, scrollbar and text mesh to screen size
 * minus configured margins. It runs in the editor too. Setup runs in Start and again after two
 * frames end. UpdateTransform anchors the position first, then UpdateDimensions sizes the
 * components. For a text mesh, UpdateDimensions also shifts the object by the text's size and may
 * set word wrap and scale. Instances that have a text mesh add themselves to the language
 * manager's listGuiAnchor in Awake.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GuiAnchor : MonoBehaviour
{
	public enum AnchorHorizontal
	{
		Left,
		Center,
		Right,
		None
	}
	
	public enum AnchorVertical
	{
		Upper,
		Middle,
		Lower,
		None
	}
	
	private Transform __transform;
	/// <summary>
	/// Caches the transform lazily. An exception while reading it is swallowed, leaving null, and
	/// UpdateTransform then does nothing.
	/// </summary>
	private Transform trans { 
		  get { 
			try { 
				if (__transform == null) __transform = transform;
			} catch { } 
			return __transform; 
		}
	}
	
	public Camera CameraGame;
	public tk2dCamera tk2dCamera;
	public AnchorHorizontal anchorHorizontal = AnchorHorizontal.None;
	public AnchorVertical anchorVertical = AnchorVertical.None;
	public Vector2 anchorOffset = Vector2.zero;
	/// <summary>
	/// When true, anchorOffset on that axis is a fraction of screen size, truncated to int: 0.1 of
	/// width 640 gives 64.
	/// </summary>
	public bool anchorOffsetUsePercentageX = false;
	public bool anchorOffsetUsePercentageY = false;
	
	//-- filters
	public tk2dSlicedSprite slicedSprite;
	/// <summary>
	/// Subtract fields: target size is screen size minus this value, and a component of exactly -1
	/// keeps the current size on that axis. Percentage fields then multiply the result.
	/// </summary>
	public Vector2 slicedSpriteSubtractDimensions;
	public Vector2 slicedSpritePercentageDimensions = Vector2.one;
	public tk2dTiledSprite tiledSprite;
	public Vector2 tiledSpriteSubtractDimensions;
	public Vector2 tiledSpritePercentageDimensions = Vector2.one;
	public BoxCollider boxCollider;
	public Vector2 boxColliderSubtractDimensions;
	/// <summary>
	/// Fraction of screen size used for the collider center; 0 on an axis starts that axis at 0.
	/// </summary>
	public Vector2 boxColliderCenterDimensions;
	public Vector2 boxColliderCenterSubtractDimensions;
	public tk2dUIMask tk2dUIMask;
	public Vector2 tk2dUIMaskSubtractDimensions;
	public tk2dUIScrollableArea tk2dUIScrollableArea;
	public float tk2dUIScrollableAreaVisibleAreaLengthSubtract;
	public tk2dUIScrollbar tk2dUIScrollbar;
	public float tk2dUIScrollbarScrollBarLengthSubtract;
	public tk2dTextMesh tk2dTextMesh;
	public Vector2 tk2dTextMeshPercentageDimensions = Vector2.one;
	public bool tk2dTextMeshUseWordWrap;
	public float tk2dTextMeshWordWrapSubtract;
	/// <summary>
	/// Upper limit for the word wrap width; 0 sets no limit.
	/// </summary>
	public float tk2dTextMeshMaxWordWrap;
	public bool tk2dTextMeshUseScale;
	/// <summary>
	/// Widest the text may be before it is scaled down; 0 or -1 turns scaling off.
	/// </summary>
	public float tk2dTextMeshMaxWordSize;
	/// <summary>
	/// The text-size shift the last Setup added to the position; the next Setup takes it back first.
	/// </summary>
	private Vector3 tk2dTextMeshShift = Vector3.zero;
	
	/// <summary>
	/// Registration only happens if the text mesh is already assigned when Awake runs.
	/// </summary>
	void Awake() {
		if (tk2dTextMesh != null) {
			Norvitia.Globals.languageManager.listGuiAnchor.Add(this);
		}
	}
	
	void Start ()
	{
		Setup ();
		StartCoroutine(LateStart());
	}

	/// <summary>
	/// Applies the layout again once two frames have finished, picking up extents or text that
	/// changed after Start.
	/// </summary>
	IEnumerator LateStart(){
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		Setup ();
	}

	/// <summary>
	/// global:: is needed because the field named tk2dCamera hides the type of the same name. Unset
	/// cameras default to the tk2dCamera singleton.
	/// </summary>
	public void Setup ()
	{
		if (CameraGame == null) {
			CameraGame = global::tk2dCamera.Instance.GetComponent<Camera>();
		}
		if (tk2dCamera == null) {
			tk2dCamera = global::tk2dCamera.Instance;
		}
		if (trans != null) {
			trans.localPosition -= tk2dTextMeshShift;
		}
		UpdateTransform ();
		UpdateDimensions ();
	}

	void UpdateDimensions ()
	{
		if (tk2dCamera == null) {
			return;
		}
		if (slicedSprite != null) {
			Vector2 dim = slicedSprite.dimensions;
			Vector2 endResult = Vector2.zero;
			// Example: extents 640 by 960 with subtract (20, -1) give x 620 and keep the current
			// y. A percentage of (0.5, 1) then gives x 310, truncated to a whole number.
			endResult = new Vector2 (tk2dCamera.ScreenExtents.width, Mathf.Abs (tk2dCamera.ScreenExtents.height)) - slicedSpriteSubtractDimensions;
			if (slicedSpriteSubtractDimensions.x == -1) {
				endResult.x = dim.x;
			}
			if (slicedSpriteSubtractDimensions.y == -1) {
				endResult.y = dim.y;
			}
			endResult.x *= slicedSpritePercentageDimensions.x;
			endResult.y *= slicedSpritePercentageDimensions.y;
			endResult.x = (int)endResult.x;
			endResult.y = (int)endResult.y;
			slicedSprite.dimensions = endResult;
		}
		
		if (tiledSprite != null) {
			Vector2 dim = tiledSprite.dimensions;
			Vector2 endResult = Vector2.zero;
			endResult = new Vector2 (tk2dCamera.ScreenExtents.width, Mathf.Abs (tk2dCamera.ScreenExtents.height)) - tiledSpriteSubtractDimensions;
			if (tiledSpriteSubtractDimensions.x == -1) {
				endResult.x = dim.x;
			}
			if (tiledSpriteSubtractDimensions.y == -1) {
				endResult.y = dim.y;
			}
			endResult.x *= tiledSpritePercentageDimensions.x;
			endResult.y *= tiledSpritePercentageDimensions.y;
			endResult.x = (int)endResult.x;
			endResult.y = (int)endResult.y;
			tiledSprite.dimensions = endResult;
		}
		
		if (boxCollider != null) {
			Vector3 dim = boxCollider.size;
			Vector3 endResult = Vector3.zero;
			// Z keeps the current depth; the cast makes the subtracted z zero.
			endResult = new Vector3 (tk2dCamera.ScreenExtents.width, Mathf.Abs (tk2dCamera.ScreenExtents.height), dim.z) - (Vector3)boxColliderSubtractDimensions;
			if (boxColliderSubtractDimensions.x == -1) {
				endResult.x = dim.x;
			}
			if (boxColliderSubtractDimensions.y == -1) {
				endResult.y = dim.y;
			}
			boxCollider.size = endResult;
			dim = boxCollider.center;
			// Example: width 640, center fraction 0.5 and size subtract 20 give 300. A
			// centerSubtract of 10 then gives 290. A center fraction of 0 resets x to 0, and
			// centerSubtract still applies, giving -10.
			endResult = new Vector3 (tk2dCamera.ScreenExtents.width * boxColliderCenterDimensions.x - boxColliderSubtractDimensions.x, Mathf.Abs (tk2dCamera.ScreenExtents.height) * boxColliderCenterDimensions.y - boxColliderSubtractDimensions.y, dim.z);
			if (boxColliderCenterDimensions.x == 0) {
				endResult.x = 0;
			}
			if (boxColliderCenterDimensions.y == 0) {
				endResult.y = 0;
			}
			endResult.x -= boxColliderCenterSubtractDimensions.x;
			endResult.y -= boxColliderCenterSubtractDimensions.y;
			boxCollider.center = endResult;
		}
		
		if (tk2dUIMask != null) {
			Vector2 dim = tk2dUIMask.size;
			Vector2 endResult = Vector2.zero;
			endResult = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - tk2dUIMaskSubtractDimensions;
			if (tk2dUIMaskSubtractDimensions.x == -1) {
				endResult.x = dim.x;
			}
			if (tk2dUIMaskSubtractDimensions.y == -1) {
				endResult.y = dim.y;
			}
			tk2dUIMask.size = endResult;
			// Rebuilt so the new size takes effect on the mask.
			tk2dUIMask.Build();
		}
		
		if (tk2dUIScrollableArea != null) {
			float endResult = 0;
			// Only XAxis uses width; any other axis uses height.
			if (tk2dUIScrollableArea.scrollAxes == global::tk2dUIScrollableArea.Axes.XAxis) {
				endResult = tk2dCamera.ScreenExtents.width - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			} else {
				endResult = tk2dCamera.ScreenExtents.height - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			tk2dUIScrollableArea.VisibleAreaLength = endResult;
		}
		
		if (tk2dUIScrollbar != null) {
			float endResult = 0;
			if (tk2dUIScrollbar.scrollAxes == global::tk2dUIScrollbar.Axes.YAxis) {
				endResult = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollbarScrollBarLengthSubtract;
			} else {
				endResult = Mathf.Abs(tk2dCamera.ScreenExtents.width) - tk2dUIScrollbarScrollBarLengthSubtract;
			}
			tk2dUIScrollbar.scrollBarLength = endResult;
		}
		
		if (tk2dTextMesh != null) {
			// Estimated from the current text before wrap or scale change.
			Vector2 meshBoundsSize = tk2dTextMesh.GetEstimatedMeshBoundsForString(tk2dTextMesh.text).size;
			Vector3 newLocalPosition = trans.localPosition;
			UpdateTransform();
			// Example: text 200 wide with percentage x -0.5 moves the object 100 units left.
			tk2dTextMeshShift = new Vector3((int)(meshBoundsSize.x * tk2dTextMeshPercentageDimensions.x), (int)(meshBoundsSize.y * tk2dTextMeshPercentageDimensions.y), 0);
			trans.localPosition = newLocalPosition + tk2dTextMeshShift;
			if (tk2dTextMeshUseWordWrap) {
				// Example: width 640 minus 40 gives 600, then the cap of 500 lowers it to 500.
				float wordWrapWidth = tk2dCamera.ScreenExtents.width - tk2dTextMeshWordWrapSubtract;
				if (tk2dTextMeshMaxWordWrap > 0 && wordWrapWidth > tk2dTextMeshMaxWordWrap) wordWrapWidth = tk2dTextMeshMaxWordWrap;
				tk2dTextMesh.wordWrapWidth = (int)wordWrapWidth;
				// Commit applies the new wrap width to the mesh.
				tk2dTextMesh.Commit();
			}
			if (tk2dTextMeshUseScale) {
				if (tk2dTextMeshMaxWordSize != -1 && tk2dTextMeshMaxWordSize != 0) {
					if (meshBoundsSize.x > tk2dTextMeshMaxWordSize) {
						// Uniform shrink to fit: text 400 wide with a maximum of 300 gives scale
						// 0.75. Text that already fits resets the scale to one.
						float newScale = (tk2dTextMeshMaxWordSize/meshBoundsSize.x);
						trans.localScale = new Vector3(newScale, newScale, newScale);
						
					} else {
						trans.localScale = Vector3.one;
					}
				}
			}
		}
	}
	void UpdateTransform ()
	{
		if (tk2dCamera != null && trans != null) {
			float width = tk2dCamera.ScreenExtents.width;
			float height = tk2dCamera.ScreenExtents.height;
			// Unity's Rect yMin returns y itself, so with extents 640 by 960: top 480, bottom
			// -480, left -320, right 320, and center and middle 0.
			Rect bounds = new Rect (-(width / 2f), (height / 2f), width, -height);
			float top = bounds.yMin;
			float bottom = bounds.yMax;
			float middle = (bottom + top) * 0.5f;
			float left = bounds.xMin;
			float right = bounds.xMax;
			float center = (left + right) * 0.5f;
			Vector3 tempLocal = trans.localPosition;
			Vector3 newPos = Vector3.zero;
			float newX = 0f;
			float newY = 0f;
			switch (anchorHorizontal) {
			case AnchorHorizontal.Left:
				newX = left;
				break;
			
			case AnchorHorizontal.Center:
				{
					newX = center;
					break;
				}
				
			case AnchorHorizontal.Right:
				{
					newX = right;
					break;
				}
			case AnchorHorizontal.None:
				{
					// None keeps the current coordinate on that axis.
					newX = tempLocal.x;
					break;
				}
			}
			
			switch (anchorVertical) {
			case AnchorVertical.Upper:
				newY = top;
				break;
			
			case AnchorVertical.Middle:
				{
					newY = middle;
					break;
				}
				
			case AnchorVertical.Lower:
				{
					newY = bottom;
					break;
				}
			case AnchorVertical.None:
				{
					newY = tempLocal.y;
					break;
				}
			}
			
			newPos = new Vector3 (newX, newY, tempLocal.z);
			Vector3 castedPosition = Vector3.zero;
			// Example: Right anchor 320 with offset -20 gives x 300; percentage offsets are
			// truncated to int.
			castedPosition = newPos + new Vector3 ((anchorOffsetUsePercentageX ? (int)(anchorOffset.x * width) : anchorOffset.x), (anchorOffsetUsePercentageY ? (int)(anchorOffset.y * height) : anchorOffset.y), 0);
			
			// Writes only when the position differs, so an unchanged layout leaves the transform
			// alone.
			if (trans.localPosition != castedPosition) {
				trans.localPosition = castedPosition;
			}
		}
	}
}
