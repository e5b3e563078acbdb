/*
 * Starts a puzzle when the player taps a level tile, but only if the finger moved less than a
 * small threshold between press and click, so drags on the scrolling list are ignored. OnDown
 * records where and when the press began. OnClick compares the current pointer position with that
 * start, parses the level number from the tile's name and asks the menu admin to switch to
 * gameplay. OnRelease stands in for a click on short presses that produced no click event.
 */
using System;
using UnityEngine;

public class SelectLevelItem : NorvitiaMonoBehaviour
{
	public const float MOVE_LENGTH = 10f;

	public tk2dUIItem uiItem;

	public tk2dSprite spriteStar1;

	public tk2dSprite spriteStar2;

	public tk2dTextMesh textLevelNo;

	public tk2dTextMesh textTime;

	public tk2dSlicedSprite spriteBackground;

	private float downTime = 0f;

	private UnityEngine.Vector3 downPosition = UnityEngine.Vector3.zero;

	private bool didClickThisFrame = false;

	/// <summary>
	/// Handlers are removed in OnDisable with new delegates; this works because delegates compare
	/// equal by target and method.
	/// </summary>
	private void OnEnable()
	{
		this.uiItem.OnDownUIItem += new Action<tk2dUIItem>(this.OnDown);
		this.uiItem.OnReleaseUIItem += new Action<tk2dUIItem>(this.OnRelease);
		this.uiItem.OnClickUIItem += new Action<tk2dUIItem>(this.OnClick);
	}

	private void OnDisable()
	{
		this.uiItem.OnDownUIItem -= new Action<tk2dUIItem>(this.OnDown);
		this.uiItem.OnReleaseUIItem -= new Action<tk2dUIItem>(this.OnRelease);
		this.uiItem.OnClickUIItem -= new Action<tk2dUIItem>(this.OnClick);
	}

	private void OnDown(tk2dUIItem theUIItem)
	{
		// Clearing the flag here lets OnRelease tell whether OnClick has already run for this
		// press.
		this.didClickThisFrame = false;
		this.downPosition = Norvitia.Globals.GetMousePosition(0f);
		this.downTime = UnityEngine.Time.time;
	}

	private void OnRelease(tk2dUIItem theUIItem)
	{
		// A release within 0.5 of press time with no click event yet is treated as a click.
		if (!this.didClickThisFrame && UnityEngine.Time.time - this.downTime < 0.5f)
		{
			this.OnClick(theUIItem);
		}
	}

	private void OnClick(tk2dUIItem theUIItem)
	{
		UnityEngine.Vector3 pointerMove = Norvitia.Globals.GetMousePosition(0f) - this.downPosition;
		// Scales the 10-unit threshold to the screen: pixelHeight 1536 with extents height 768
		// gives 2, so movement must stay under 20 on each axis.
		float screenScale = (float)Norvitia.Globals.adminBehavior.tkCamera.camera.pixelHeight / Norvitia.Globals.adminBehavior.tkCamera.ScreenExtents.height;
		if (UnityEngine.Mathf.Abs(pointerMove.x) < MOVE_LENGTH * screenScale && UnityEngine.Mathf.Abs(pointerMove.y) < MOVE_LENGTH * screenScale)
		{
			// A tile name that does not parse gives -1, and nothing starts.
			Norvitia.Globals.gameBehavior.puzzleSetup.levelNo = Norvitia.kTools.TryParseInt(theUIItem.name, -1);
			if (Norvitia.Globals.gameBehavior.puzzleSetup.levelNo > -1)
			{
				// Global level index is (packNo - 1) * 100 + levelNo, e.g. pack 3, level 7 gives
				// 207.
				Norvitia.Globals.gameBehavior.CurrentPlayedLevel = (Norvitia.Globals.gameBehavior.puzzleSetup.packNo - 1) * 100;
				Norvitia.Globals.gameBehavior.CurrentPlayedLevel += Norvitia.Globals.gameBehavior.puzzleSetup.levelNo;
				Norvitia.Globals.menuAdminBehavior.StartTransition(MenuAdminBehavior.MenuType.SelectLevel, MenuAdminBehavior.MenuType.Gameplay, 0f, false);
			}
		}
		// Set even when the tap was rejected, so OnRelease will not run OnClick a second time for
		// this press.
		this.didClickThisFrame = true;
	}
}
