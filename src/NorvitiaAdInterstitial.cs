/*
 * Reads a downloaded promo text, skips promos whose id is already in the stored clicked list, and
 * picks the image and message for the current language. It then loads the image from the
 * persistent-data cache, or downloads and caches it, puts it on the material and pops up the
 * window. Show opens the window only if the image arrived within TIME_MAX seconds. Yes and No
 * record the promo id, also on the banner when its id matches; Maybe later only hides the window.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Norvitia;
using UnityEngine;
using System.Collections.Generic;

public class NorvitiaAdInterstitial : MonoBehaviour
{
	public Material MaterialInterstitialAd;

	public tk2dSlicedSprite SpriteBlackBackground;

	public Transform TransformWindow;

	public tk2dTextMesh LabelMessage;

	[HideInInspector]
	public bool IsReady = false;

	[HideInInspector]
	public bool IsActive = false;

	private WWW downloadingFile = null;

	public const string KEY_ALREADYCLICKED = "InterstitialAlreadyClicked";

	/// <summary>
	/// Seconds after the image load begins during which Show may still open the window.
	/// </summary>
	public const int TIME_MAX = 3;

	private float timeStarted = 0;
	
	private string openUrl = string.Empty;

	private string imageUrl = string.Empty;
	
	private string messageText = string.Empty;

	private string promoId = string.Empty;

	public void Show()
	{
		// Example: the load started at 10.0s and the image is ready at 14.0s, so 4 > 3 and the ad
		// is silently skipped while IsActive stays false.
		if (Time.time - timeStarted > TIME_MAX)
		{
			return;
		}

		this.IsActive = true;
		// "none" in any case means no message, so only the image is shown.
		if (this.messageText.ToLower() == "none")
		{
			this.messageText = string.Empty;
		}
		this.LabelMessage.text = this.messageText;
		// maxChars is sized to the message so the text mesh does not cut it off.
		this.LabelMessage.maxChars = this.LabelMessage.text.Length;
		this.LabelMessage.Commit();

		FadeInBlack();
		
		this.TransformWindow.localScale = Vector3.zero;
		this.TransformWindow.scaleTo(0.3f, Vector3.one);
		// Hide parks the panel at 5000,5000, so it is moved back to the origin before being
		// enabled.
		Globals.adminBehavior.transNorvitiaInterstitial.SetX(0);
		Globals.adminBehavior.transNorvitiaInterstitial.SetY(0);
		Globals.adminBehavior.transNorvitiaInterstitial.gameObject.SetActive(true);
	}

	private void Hide()
	{
		Globals.adminBehavior.transNorvitiaInterstitial.gameObject.SetActive(false);
		Globals.adminBehavior.transNorvitiaInterstitial.SetX(5000);
		Globals.adminBehavior.transNorvitiaInterstitial.SetY(5000);
		this.IsActive = false;
	}
	
	public void FadeInBlack()
	{
		this.SpriteBlackBackground.color = new Color(0, 0, 0, 0);
		this.SpriteBlackBackground.gameObject.SetActive(true);
		Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0.5f)));
	}
	
	public void FadeOutBlack()
	{
		// The backdrop is disabled only once this fade completes, in TweenFadeOutBlackCompleted.
		Go.to(SpriteBlackBackground, 0.3f, new GoTweenConfig().colorProp("color", new Color(0f, 0f, 0f, 0f)).onComplete(TweenFadeOutBlackCompleted));
	}

	public void TweenFadeOutBlackCompleted(AbstractGoTween tween)
	{
		this.SpriteBlackBackground.gameObject.SetActive(false);
	}
	
	private void ButtonInterstitialYes()
	{
		Hide();
		Globals.adminBehavior.AnalyticsLogEvent("Interstitial Ad Clicked - " + this.promoId.Trim());
		// Recording the id keeps this promo from being offered again; Maybe later skips this, so
		// the promo stays eligible.
		SetAsClicked();
		Application.OpenURL(this.openUrl);
	}
	
	private void ButtonInterstitialNo()
	{
		Hide();
		SetAsClicked();
	}
	
	private void ButtonInterstitialMaybeLater()
	{
		Hide();
	}
	
	private void SetAsClicked()
	{
		// Ids build up as one "|"-separated string; on first use this gives "|id".
		string stuffClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
		stuffClicked = stuffClicked + "|" + this.promoId;
		PlayerPrefs.SetString(KEY_ALREADYCLICKED, stuffClicked); 
		// Also, set it as clicked on banners (in case they are enabled)
		if (Globals.adminBehavior.norvitiaBanner.IsReady && Globals.adminBehavior.norvitiaBanner.PromoId == this.promoId)
		{
			Globals.adminBehavior.norvitiaBanner.SetClicked();
		}
	}

	public void ProcessTextFile(string text)
	{
		var lines = text.Split(new string [] { "\n" }, StringSplitOptions.None);
		if (lines.GetUpperBound(0) >= 3) // more than just the header
		{
			string stuffClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
			this.promoId = lines[0].ToLower(); 
			// Each id in the stored "|"-separated list is matched whole.
			if (!(stuffClicked + "|").Contains("|" + this.promoId + "|"))
			{
				this.openUrl = lines[1];
				this.imageUrl = lines[2];
				this.messageText = lines[3];
				if (lines.GetUpperBound(0) >= 4 && !string.IsNullOrEmpty(Globals.languageManager.GetCurrentLanguageString())) // then we DO have translations as well
				{
					for (int i = 4; i < lines.GetUpperBound(0) + 1; i+=2)
					{
						if (i < lines.GetUpperBound(0) && lines[i].ToLower().StartsWith(Globals.languageManager.GetCurrentLanguageString().ToLower() + "="))
						{
							this.imageUrl = lines[i].Substring(Globals.languageManager.GetCurrentLanguageString().Length + 1);
							// Literal backslash-n sequences become line breaks, but only in
							// translated messages.
							this.messageText = lines[i + 1].Replace("\\n", "\n");
						}
					}
				}

				// We have the URL, so we ready for download
				if (!string.IsNullOrEmpty(this.imageUrl))
				{
					timeStarted = Time.time;
					string filePath = GetCachedPath(this.imageUrl);
					if(File.Exists(filePath))
					{
						byte[] bytes = File.ReadAllBytes(filePath);
						Texture2D tex = new Texture2D(1, 1, TextureFormat.ARGB32, false);
						tex.LoadImage(bytes);
						ProcessImageFile(tex);
					}
					else
					{
						// DownloadFile creates the WWW; WaitForDownloadImage polls the shared
						// downloadingFile field.
						StartCoroutine(DownloadFile(this.imageUrl));            
						StartCoroutine(WaitForDownloadImage());            
					}
				}
			} // not already clicked
		} // if there is more than just the first line
	}

	private void ProcessImageFile(Texture2D image)
	{
		// Without a material the image is dropped and IsReady stays false.
		if (MaterialInterstitialAd != null)
		{
			MaterialInterstitialAd.mainTexture = image;
			this.IsReady = true;
			Show();
		}
	}

	#region Downloader
	private System.Collections.IEnumerator DownloadFile(string file)
	{
		downloadingFile = new WWW(file);
		yield return downloadingFile;
	}

	// Wait for the download to be done to update popup object
	private System.Collections.IEnumerator WaitForDownloadImage()
	{
		bool finished = false;

		// A waiter whose download another waiter has taken (the field is cleared) ends too.
		while (finished == false && downloadingFile != null)
		{
			if (downloadingFile != null)
			{
				// Checks once per second; the field is cleared once done, so one finished download
				// ends the loop.
				yield return new WaitForSeconds(1);

				if (downloadingFile != null && downloadingFile.isDone) // Probably won't be done yet, but we need to make sure...
				{
					string theError = downloadingFile.error;
					Texture2D theTexture = string.IsNullOrEmpty(theError) ? downloadingFile.textureNonReadable : null;
					var theBytes = string.IsNullOrEmpty(theError) ? downloadingFile.bytes : null;
					finished = true;
					downloadingFile = null;
					
					// Failed downloads are neither cached nor shown, and no retry happens.
					if (theError == null && theTexture != null)
					{
						var destination = GetCachedPath(this.imageUrl);
						Directory.CreateDirectory(Path.GetDirectoryName(destination));
						File.WriteAllBytes(destination, theBytes);
						theBytes = null;
						ProcessImageFile(theTexture);
					}
				}
			}
		}
	}
	#endregion
	private string GetCachedPath(string URL) 
	{ 
		return Application.persistentDataPath + "/" + Globals.ExtractWwwFilename(URL);
	}
}
