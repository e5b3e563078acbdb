/*
 * Text input field that reformats entered text: key mode removes spaces, upper-cases the text and
 * cuts it to maxCharacterLength, while name mode only cuts it. When the field is selected, the
 * cursor is then moved to a position worked out from the label's width and horizontal anchor.
 */
using UnityEngine;

public class Keytk2dUITextInput : tk2dUITextInput
{
    public bool isKey;
    public bool isName;

    public override string Text
    {
        get { return text; }
        set
        {
            // Setting the same text again skips the reformatting and the cursor move.
            if (text != value)
            {
                text = value;

                if (isKey)
                {
                    // With maxCharacterLength 3, "ab cd" becomes "abcd", then "ABCD", then "ABC".
                    text = text.Replace(" ", string.Empty);
                    text = text.ToUpper();
                    if (text.Length > maxCharacterLength)
                    {
                        text = text.Substring(0, maxCharacterLength);
                    }

                    FormatTextForDisplay(text);
                }
                else if (isName)
                {
                    // Names keep their spaces and case, and only the length limit applies; text in
                    // neither mode is stored unchanged.
                    if (text.Length > maxCharacterLength)
                    {
                        text = text.Substring(0, maxCharacterLength);
                    }

                    FormatTextForDisplay(text);
                }
                else
                {
                    FormatTextForDisplay(text);
                }

                if (isSelected)
                {
                    SetCursorPosition();
                }
            }
        }

    }


    public override void SetCursorPosition()
    {
        // Centered anchors keep multiplier 1, so the cursor sits half the label width plus 0.002
        // from the label's x.
        float xOffsetMultiplier = 1.0f;
        float cursorOffset = 0.002f;

        if (inputLabel.anchor == TextAnchor.MiddleLeft || inputLabel.anchor == TextAnchor.LowerLeft || inputLabel.anchor == TextAnchor.UpperLeft)
        {
            xOffsetMultiplier = 2.0f;
        }
        else if (inputLabel.anchor == TextAnchor.UpperRight || inputLabel.anchor == TextAnchor.MiddleRight || inputLabel.anchor == TextAnchor.LowerRight)
        {
            // With extents.x 0.5, a left anchor gives x + (0.5 + 0.002) * 2 = x + 1.004, and a
            // right anchor gives x − (0.5 + 0.012) * 2 = x − 1.024.
            xOffsetMultiplier = -2.0f;
            cursorOffset = 0.012f;
        }

        // Only the cursor's x changes; its current y and z are kept.
        cursor.transform.localPosition = new Vector3(inputLabel.transform.localPosition.x + (inputLabel.renderer.bounds.extents.x + cursorOffset) * xOffsetMultiplier,
                                                         cursor.transform.localPosition.y,
                                                         cursor.transform.localPosition.z);
    }
}
