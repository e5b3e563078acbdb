/*
 * Holds a banner's text, its reward text and whether it may be shown.
 */
using UnityEngine;

public class BannerToShow
{
	public string text;
	public string reward;
	public bool readyToShow = false;
}
