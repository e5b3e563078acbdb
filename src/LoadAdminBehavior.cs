/*
 * Runs once per process in the loader scene: it keeps an Android screen awake, picks the tk2d
 * texture set and loads "Scene Main". HasRunInit, set by MainInit, stops the work from repeating.
 */
using System;
using UnityEngine;

public class LoadAdminBehavior : MonoBehaviour
{
	public UnityEngine.Camera CameraGame;

	public tk2dCamera tk2dCameraGame;

	private void Awake()
	{
		if (!Norvitia.Globals.HasRunInit)
		{
			if (Application.loadedLevelName != Norvitia.Globals.SCENE_MAIN)
			{
				Norvitia.Globals.loadAdminBehavior = this;
				this.SetKeepScreenOn();
				string tk2dPlatform = Norvitia.Globals.TK2DSYSTEM_1X;
				try
				{
					// Chooses "2x" only for wide screens whose GPU allows 4096 textures; any
					// exception leaves "1x".
					if (this.CameraGame.pixelWidth >= 1080f && SystemInfo.maxTextureSize >= 4096)
					{
						tk2dPlatform = Norvitia.Globals.TK2DSYSTEM_2X;
					}
				}
				catch (Exception)
				{
				}
				// Must be set before the main scene loads its sprites.
				tk2dSystem.CurrentPlatform = tk2dPlatform;
				this.MainInit();
				if (Norvitia.NorvitiaPlatform.platformType == Norvitia.NorvitiaPlatform.PlatformType.Web || Norvitia.NorvitiaPlatform.platformType == Norvitia.NorvitiaPlatform.PlatformType.ChromeWebStore)
				{
					// Invoke finds LoadLevel by its name string, so renaming that method breaks
					// the web path.
					this.Invoke("LoadLevel", 0.5f);
				}
				else
				{
					this.LoadLevel();
				}
			}
		}
	}

	private void SetKeepScreenOn()
	{
		// Exceptions are swallowed, so a missing plugin leaves the screen setting unchanged.
		try
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				AndroidJavaObject androidJavaObject = null;
				using (AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.norvitia.android.plugins.photohelper.PhotoHelper"))
				{
					androidJavaObject = androidJavaClass.CallStatic<AndroidJavaObject>("instance", new object[0]);
				}
				if (androidJavaObject != null)
				{
					androidJavaObject.Call("setKeepScreenOn", new object[0]);
				}
			}
		}
		catch (Exception)
		{
		}
	}

	private void LoadLevel()
	{
		Application.LoadLevelAsync(Norvitia.Globals.SCENE_MAIN);
	}

	public void MainInit()
	{
		if (!Norvitia.Globals.HasRunInit)
		{
			Norvitia.Globals.HasRunInit = true;
		}
	}

	public static void SetWindowResolution()
	{
	}
}
