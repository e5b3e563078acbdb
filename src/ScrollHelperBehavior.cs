/*
 * Measures the meshes under the scroll content to set the scroll area's content length. It also
 * places the bottom mask at the visible screen height, less any banner ad, and sizes the scrollbar
 * and its background to the resulting visible length. SetupMasksAndScrollbar reads the length that
 * SetupMasks returns. Both it and SetupContentLength refresh the mouse-wheel step, which is
 * derived from ContentLength, so the step follows whichever was set last. FadeInScrollbar makes
 * the scrollbar sprites opaque, then fades them out after a delay, replacing any fade already
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ScrollHelperBehavior : NorvitiaMonoBehaviour
{
	/// <summary>
	/// Sign patterns for the eight corners of a box: center plus extents scaled by each one gives
	/// one corner of a mesh's bounds.
	/// </summary>
	private static readonly Vector3[] boxExtents = new Vector3[]
	{
		new Vector3(-1f, -1f, -1f),
		new Vector3(1f, -1f, -1f),
		new Vector3(-1f, 1f, -1f),
		new Vector3(1f, 1f, -1f),
		new Vector3(-1f, -1f, 1f),
		new Vector3(1f, -1f, 1f),
		new Vector3(-1f, 1f, 1f),
		new Vector3(1f, 1f, 1f)
	};
	
	/// <summary>
	/// Caches the scroll area's transform on first read, so scrollArea must be assigned before this
	/// is used.
	/// </summary>
	public Transform transScrollArea { get { return _transScrollArea != null ? _transScrollArea : (_transScrollArea = scrollArea.transform); } }
	private Transform _transScrollArea;
	
	public Bounds GetRendererBoundsInChildren (Transform root, Transform transform)
	{
		return GetRendererBoundsInChildren (root, new HashSet<Transform>(), transform, true);
	}
	
	/// <summary>
	/// The min seed starts at float.MaxValue and the max seed at float.MinValue, so the first
	/// corner found replaces both. If no mesh is found, the seeds stay and a default Bounds with
	/// zero center and size is returned. The array lets the recursive overload update both values
	/// in place.
	/// </summary>
	public Bounds GetRendererBoundsInChildren (Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
	{
		Vector3 maxSeed = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 minSeed = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3[] minMax = new Vector3[]{minSeed, maxSeed};
		GetRendererBoundsInChildren (root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);
		
		Bounds bounds;
		bounds = new Bounds();

		if (minMax[0] != minSeed && minMax[1] != maxSeed)
		{
			bounds.SetMinMax(minMax[0], minMax[1]);			
		}
		return bounds;
	}
	
	/// <summary>
	/// Depth-first walk. An ignored transform skips its whole subtree. Every mesh adds its eight
	/// transformed corners, so a rotated mesh still yields an axis-aligned box in the root's space.
	/// </summary>
	private void GetRendererBoundsInChildren (Matrix4x4 rootWorldToLocal, Vector3[] minMax, HashSet<Transform> ignoreItems, Transform t, bool includeAllChildren)
	{
 		if (ignoreItems.Contains(t))
		{
			return;
		}
		MeshFilter meshFilter = t.GetComponent<MeshFilter>();
		
		if (meshFilter != null && meshFilter.sharedMesh != null)
		{
			Bounds meshBounds = meshFilter.sharedMesh.bounds;
			// Maps mesh space to world space and then to root local space; reversing the product
			// would give the wrong space.
			Matrix4x4 localMatrix = rootWorldToLocal * t.localToWorldMatrix;
			for (int index = 0; index < 8; ++index)
			{
				Vector3 corner = localMatrix.MultiplyPoint(meshBounds.center + Vector3.Scale(meshBounds.extents, boxExtents[index]));
				minMax[0] = Vector3.Min(minMax[0], corner);
				minMax[1] = Vector3.Max(minMax[1], corner);
			}
		}
		for (int index = 0; index < t.childCount; ++index)
		{
			Transform child = t.GetChild (index);
			// With includeAllChildren false, a child that has a collider is skipped together with
			// its subtree, though t itself is always measured.
			if (includeAllChildren == false && child.collider != null)
			{
				continue;
			}
			this.GetRendererBoundsInChildren (rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren);
		}
	}

	public float SetupMasks(bool ignoreAd = false, float bottomMaskAdditionalY = 0) {
		 
		// Example: ScreenExtendsHeight 960 and a scroll area at y -100 give 860; a 50-unit banner
		// makes it 810, so the mask sits at -810 plus bottomMaskAdditionalY.
		float newBottomY = Norvitia.Globals.norvitiaPlatform.ScreenExtendsHeight - Mathf.Abs(transScrollArea.localPosition.y);
		if (Norvitia.Globals.norvitiaPlatform.IsShowingBannerAd() && !ignoreAd)
		{
			newBottomY -= Norvitia.Globals.norvitiaPlatform.AdHeight;
		}
		// The mask is moved before its y is read, so the visible length below uses the new
		// position.
		transBottomMask.SetY(-newBottomY + bottomMaskAdditionalY);
		float visibleLength = transTopMask.localPosition.y - transBottomMask.localPosition.y;
		visibleLength = Mathf.Abs(visibleLength);
		scrollArea.VisibleAreaLength = visibleLength;
		return visibleLength;
	}
	
	public void SetupMasksAndScrollbar() {
		float visibleLength = SetupMasks();
		// The bar and its background are 6 units shorter than the visible area, e.g. 700 becomes
		// 694.
		visibleLength = visibleLength - 6;
		// Without a scrollbar the masks are already set, but the scrollbar and the wheel step stay
		// unchanged.
		if (scrollArea.scrollBar == null) { Norvitia.Globals.Log("WARNING: Add scrollbar reference to the ScrollableArea"); return; } 
		scrollArea.scrollBar.scrollBarLength = visibleLength;	
		spriteScrollBarBackground.dimensions = new Vector2(spriteScrollBarBackground.dimensions.x, visibleLength);
		UpdateMouseWheelScroll();
	}

	public void UpdateMouseWheelScroll() {
		// A wheel step covers a fixed 150 units of content: content of 1500 gives 0.1. A zero
		// ContentLength gives infinity in float division.
		scrollArea.scrollBar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 150f/scrollArea.ContentLength;
	}
	
	public void SetupContentLength(float additionalLength = 0) {
		// Height of all meshes under the container, measured in the container's own space, plus
		// additionalLength; an empty container gives just additionalLength.
		scrollArea.ContentLength = additionalLength + GetRendererBoundsInChildren(scrollArea.contentContainer.transform, scrollArea.contentContainer.transform).size.y;
		UpdateMouseWheelScroll();
	}
	
	public Transform transBottomMask;
	public Transform transTopMask;
	
	public tk2dUIScrollableArea scrollArea;
	public tk2dSlicedSprite spriteScrollBarBackground;
	public tk2dSlicedSprite spriteScrollKnob;

	/// <summary>
	/// Running fade chains, kept so that a later call can destroy them before starting new ones.
	/// </summary>
	private GoTweenChain tweenChainScrollBarVisibilityBackground;
	private GoTweenChain tweenChainScrollBarVisibilityKnob;
	
	/// <summary>
	/// Only acts while the scrollbar object is active. Alpha jumps to 1, then after showLength
	/// seconds fades to 0 over 0.8 s, keeping the RGB values. Calling this again on every scroll
	/// keeps pushing the fade back.
	/// </summary>
	public void FadeInScrollbar(float showLength = 1.5f) {
		if (scrollArea.scrollBar == null) { Norvitia.Globals.Log("WARNING: Add scrollbar reference to the ScrollableArea"); return; } 
		if (scrollArea.scrollBar.gameObject.activeSelf) {
			// Old chains are destroyed first, or they would keep lowering alpha after it is reset.
			if (tweenChainScrollBarVisibilityBackground != null) tweenChainScrollBarVisibilityBackground.destroy();
			if (tweenChainScrollBarVisibilityKnob != null) tweenChainScrollBarVisibilityKnob.destroy();
			spriteScrollBarBackground.color = new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 1f);
			spriteScrollKnob.color = new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 1f);
			tweenChainScrollBarVisibilityBackground = new GoTweenChain();
			tweenChainScrollBarVisibilityBackground.appendDelay(showLength);
			tweenChainScrollBarVisibilityBackground.append(new GoTween(spriteScrollBarBackground, 0.8f, new GoTweenConfig().colorProp("color", new Color(spriteScrollBarBackground.color.r, spriteScrollBarBackground.color.g, spriteScrollBarBackground.color.b, 0f))));
			tweenChainScrollBarVisibilityBackground.play();
			
			tweenChainScrollBarVisibilityKnob = new GoTweenChain();
			tweenChainScrollBarVisibilityKnob.appendDelay(showLength);
			tweenChainScrollBarVisibilityKnob.append(new GoTween(spriteScrollKnob, 0.8f, new GoTweenConfig().colorProp("color", new Color(spriteScrollKnob.color.r, spriteScrollKnob.color.g, spriteScrollKnob.color.b, 0f))));
			tweenChainScrollBarVisibilityKnob.play();
		}
	}
}
