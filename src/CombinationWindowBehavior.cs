/*
 * Sizes and places a movable text window. UpdateSize fits the sliced background sprite to the
 * text's estimated bounds and re-clamps the window. Drag moves the window by a delta and clamps
 * the result. IsOutsideScreen tests a proposed move against the screen extents. The close button
 * and the pointer callbacks keep mouseOver current.
 */
using UnityEngine;
using Norvitia;

public class CombinationWindowBehavior : NorvitiaMonoBehaviour 
{
    public tk2dTextMesh textCombinations;
    public tk2dSlicedSprite spriteBackground;

    [HideInInspector] public bool isShown = false;

    public bool mouseOver { get; private set; }

    /// <summary>
    /// Clears mouseOver as the window is hidden, so the flag does not stay set once the window is
    /// gone.
    /// </summary>
    void ButtonCloseCombinationWindow()
    {
        Globals.gameBehavior.HideCombinationsWindow();
        mouseOver = false;
    }

    public void UpdateSize()
    {
        // Pads the estimated text bounds by 70 in width and 30 in height; for example, text
        // measuring 200x40 gives a 270x70 background.
        float x = textCombinations.GetEstimatedMeshBoundsForString(textCombinations.text).size.x;
        float y = textCombinations.GetEstimatedMeshBoundsForString(textCombinations.text).size.y;
        x += 70;
        y += 30;
        spriteBackground.dimensions = new Vector2(x,y);
        // Re-clamps after resizing, because a larger background can carry the window's left or
        // bottom edge off the screen.
        trans.localPosition = VerifyPosition(trans.localPosition);
    }

    /// <summary>
    /// The screen extents are centered on zero, and the position is treated as the background's
    /// right and top edge. With a screen width of 800 and a background width of 270, x must lie in
    /// [-130, 400], so x = -300 is raised to -130.
    /// </summary>
    Vector3 VerifyPosition(Vector3 pos)
    {
        Vector3 okPos = pos;

        if (okPos.x - spriteBackground.dimensions.x < (-Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f))
        {
            okPos.x = (-Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f) + spriteBackground.dimensions.x;
        }
        if (okPos.x > (Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f))
        {
            okPos.x = (Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f);
        }

        if (okPos.y - spriteBackground.dimensions.y < (-Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f))
        {
            okPos.y = (-Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f) + spriteBackground.dimensions.y;
        }
        if (okPos.y > (Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f))
        {
            okPos.y = (Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f);
        }

        return okPos;
    }

    public void Drag(Vector3 moveAmount)
    {
        Vector3 modifyPosition = spriteBackground.transform.localPosition + moveAmount;
        modifyPosition = VerifyPosition(modifyPosition);
        trans.localPosition = modifyPosition;
    }

    /// <summary>
    /// Here x is taken as the left edge and y as the vertical center; for example, a height of 70
    /// at y = 0 spans -35 to 35.
    /// </summary>
    public bool IsOutsideScreen(Vector3 moveAmount)
    {
        Vector3 newPos;
        newPos = spriteBackground.transform.localPosition + moveAmount;

        if (newPos.x < (-Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f))
        {
            return true;
        }

        if (newPos.x + spriteBackground.dimensions.x > (Globals.norvitiaPlatform.ScreenExtendsWidth / 2.0f))
        {
            return true;
        }

        if (newPos.y - (spriteBackground.dimensions.y / 2.0f) < (-Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f))
        {
            return true;
        }

        if (newPos.y + (spriteBackground.dimensions.y / 2.0f) > (Globals.norvitiaPlatform.ScreenExtendsHeight / 2.0f))
        {
            return true;
        }

        return false;
    }

    public void OnPointerEnter()
    {
        mouseOver = true;
    }

    public void OnPointerExit()
    {
        mouseOver = false;
    }
}
