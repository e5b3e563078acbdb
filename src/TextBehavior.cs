/*
 * Shows the localized text for TextID on a tk2d text mesh; each instance joins
 * TextManager.ListLocalizeText on Awake, leaves it on OnDestroy, and fills its text on Start.
 */
using UnityEngine;
using Norvitia;

public class TextBehavior : MonoBehaviour {

	public string 				TextID;
	public OnLocalize			onLocalize;
	[HideInInspector]
	public string				tempText = string.Empty;

	private tk2dTextMesh 		textMesh;
	
	void Awake () {
		TextManager.ListLocalizeText.Add(this);	
	
		textMesh = GetComponent<tk2dTextMesh>();
	}

	void OnDestroy () {
		TextManager.ListLocalizeText.Remove(this);
	}

	void Start () {
		SetLocalizedText();
	}
	
	public void SetLocalizedText() {
		// The lookup lands in tempText first, so the onLocalize handler, given this component, can
		// alter it before it is shown.
		tempText = Globals.textManager.GetText(TextID, string.Empty);

		if (onLocalize != null)
			onLocalize(this);
		
		if (textMesh != null) {
			textMesh.text = tempText;
			// maxChars is set to the text length so the whole string fits in the mesh that Commit
			// builds.
			textMesh.maxChars = textMesh.text.Length;
			textMesh.Commit();
		}
	}
}
