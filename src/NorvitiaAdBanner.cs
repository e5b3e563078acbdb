/*
 * Reads a promo id, a link and an image URL, picks a language-specific image, and loads it from
 * the persistent-data cache or downloads and caches it. IsReady is set once the material has the
 * texture. A tap logs the click, records the id so the promo is skipped on later parses, and opens
 * the link. The interstitial calls SetClicked when its promo id matches PromoId.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using Norvitia;
using UnityEngine;
using System.Collections.Generic;

public class NorvitiaAdBanner : MonoBehaviour
{
	public Material MaterialBannerAd;
		
	[HideInInspector]
	public bool IsReady = false;

	private WWW downloadingFile = null;
	
	/// <summary>
	/// This key is separate from the interstitial's, so each ad kind keeps its own list of clicked
	/// ids.
	/// </summary>
	public const string KEY_ALREADYCLICKED = "BannerAlreadyClicked";
	
	[HideInInspector]
	public string PromoId = string.Empty;

	private string openUrl = string.Empty;
	
	private string imageUrl = string.Empty;

	public void ButtonNorvitiaBannerAd()
	{
		Globals.adminBehavior.AnalyticsLogEvent("Banner Ad Clicked - " + this.PromoId.Trim());
		SetClicked();
		Application.OpenURL(this.openUrl);
	}

	public void SetClicked()
	{
		string stuffClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
		// "|"-separated list that ProcessTextFile checks entry by entry.
		stuffClicked = stuffClicked + "|" + this.PromoId;
		PlayerPrefs.SetString(KEY_ALREADYCLICKED, stuffClicked); 

		// No more current banner to offer
		this.IsReady = false;
	}
	
	public void ProcessTextFile(string text)
	{
		var lines = text.Split(new string [] { "\n" }, StringSplitOptions.None);
		// Upper bound 2 means at least three lines.
		if (lines.GetUpperBound(0) >= 2) // more than just the header
		{
			string stuffClicked = PlayerPrefs.GetString(KEY_ALREADYCLICKED);
			this.PromoId = lines[0].ToLower(); 
			if (!(stuffClicked + "|").Contains("|" + this.PromoId + "|"))
			{
				this.openUrl = lines[1];
				this.imageUrl = lines[2];
				if (lines.GetUpperBound(0) >= 3 && !string.IsNullOrEmpty(Globals.languageManager.GetCurrentLanguageString())) // then we DO have translations as well
				{
					// Each later line is one image entry, and a line that starts with the language
					// string and "=" matches. The last match wins: with "de" current, "de=b.png"
					// sets imageUrl to "b.png".
					for (int i = 3; i < lines.GetUpperBound(0) + 1; i++)
					{
						if (lines[i].ToLower().StartsWith(Globals.languageManager.GetCurrentLanguageString().ToLower() + "="))
						{
							this.imageUrl = lines[i].Substring(Globals.languageManager.GetCurrentLanguageString().Length + 1);
						}
					}
				}
				
				// We have the URL, so we ready for download
				if (!string.IsNullOrEmpty(this.imageUrl))
				{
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
						StartCoroutine(DownloadFile(this.imageUrl));            
						StartCoroutine(WaitForDownloadImage());            
					}
				}
			} // not already clicked
		} // if there is more than just the first line
	}

	private void ProcessImageFile(Texture2D image)
	{
		if (MaterialBannerAd != null)
		{
			MaterialBannerAd.mainTexture = image;
			// Only marks the banner ready; unlike the interstitial, nothing is shown from here.
			this.IsReady = true;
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
				// Polled once per second; one finished download ends the loop, whether it failed
				// or not.
				yield return new WaitForSeconds(1);
				
				if (downloadingFile != null && downloadingFile.isDone) // Probably won't be done yet, but we need to make sure...
				{
					string theError = downloadingFile.error;
					Texture2D theTexture = string.IsNullOrEmpty(theError) ? downloadingFile.textureNonReadable : null;
					var theBytes = string.IsNullOrEmpty(theError) ? downloadingFile.bytes : null;
					finished = true;
					downloadingFile = null;
					
					if (theError == null && theTexture != null)
					{
						var destination = GetCachedPath(this.imageUrl);
						Directory.CreateDirectory(Path.GetDirectoryName(destination));
						// Stored at the path GetCachedPath builds, so the next parse finds the
						// image on disk.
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
