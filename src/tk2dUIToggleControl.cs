/*
 * Toggle button that also keeps a text mesh for its description label.
 */
using UnityEngine;

[AddComponentMenu("2D Toolkit/UI/tk2dUIToggleControl")]
public class tk2dUIToggleControl : tk2dUIToggleButton
{
	public tk2dTextMesh descriptionTextMesh;
}
