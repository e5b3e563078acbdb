/*
 * Plain ID-to-text pair, both fields starting as empty strings.
 */
using UnityEngine;

public class TextCoreItem {
	public string			ID					= string.Empty;
	public string			text				= string.Empty;

	public TextCoreItem() {}
}
