/*
 * Draws outlined label text by drawing it four times shifted 2 pixels left, right, up and down in
 * the outline colour, then once at the original position on top. The style's normal text colour is
 * changed during the call and restored before returning.
 */
using UnityEngine;

public class OGUI
{
    /// <summary>
    /// The centre text uses the style's own colour.
    /// </summary>
    public static void DrawOutline(Rect position, string text, GUIStyle style, Color outColor)
    {
        var oldStyle = style;
        var oldColor = style.normal.textColor;
        style.normal.textColor = outColor;
        int outlineSize = 2; 
        position.x -= outlineSize;
        GUI.Label(position, text, style);
        position.x += outlineSize*2;
        GUI.Label(position, text, style);
        position.x -= outlineSize;
        position.y -= outlineSize;
        GUI.Label(position, text, style);
        position.y += outlineSize*2;
        GUI.Label(position, text, style);
        position.y -= outlineSize;
        style.normal.textColor = oldColor;
        GUI.Label(position, text, style);
        style = oldStyle;
    }

	/// <summary>
	/// The centre text uses inColor.
	/// </summary>
	public static void DrawOutline(Rect position, string text, GUIStyle style, Color outColor, Color inColor)
	{
		var oldStyle = style;
		var oldColor = style.normal.textColor;
		style.normal.textColor = outColor;
		position.x-=2;
		GUI.Label(position, text, style);
		position.x+=4;
		GUI.Label(position, text, style);
		position.x-=2;
		position.y-=2;
		GUI.Label(position, text, style);
		position.y+=4;
		GUI.Label(position, text, style);
		position.y-=2;

		style.normal.textColor = inColor;
		GUI.Label(position, text, style);
		style.normal.textColor = oldColor;
		style = oldStyle;
	}
}
