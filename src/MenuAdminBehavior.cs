/*
 * Moves between menu screens, each a Transform paired with a MenuBaseBehavior that Awake registers
 * in Norvitia.Globals. StartTransition resolves the outgoing and incoming screens and calls their
 * start hooks. It then shrinks the old screen through a Go tween whose completion grows the new
 * one. ManualLateUpdate waits for the end of the frame, clears isDoingTransition, fires the end
 * hooks and commits currentMenu, so further transitions are ignored until then. Back and menu
 * presses go to the last targeted screen behavior, and the class also handles the back button,
 * banner ad and dark background.
 */
using UnityEngine;
using System.Collections;

public class MenuAdminBehavior : NorvitiaMonoBehaviour
{
	/// <summary>
	/// None stands for "no screen"; StartTransition maps every other value to one of the Transform
	/// fields below and its behavior in Norvitia.Globals.
	/// </summary>
	public enum MenuType
	{
		None,
		Main,
		Gameplay,
		Settings,
		SelectMode,
		SelectPack,
		SelectLevel,
		HelpSelectMode,
		HelpGameplay,
		Goals,
		Connect,
		Credits,
        Upgrade
	}
	
	/// <summary>
	/// The outgoing screen is moved to PositionBehindZ and the incoming one is placed at
	/// PositionFrontZ, so the two sit at separate depths while they animate.
	/// </summary>
	private const float PositionBehindZ = -2.0f;
	private const float PositionFrontZ = -3.0f;
	
	/// <summary>
	/// Each must be assigned in the inspector, because Awake calls GetComponent on every one of
	/// them.
	/// </summary>
	public Transform MainMenu;
	public Transform Gameplay;
	public Transform Settings;
	public Transform SelectMode;
	public Transform SelectPack;
	public Transform SelectLevel;
	public Transform HelpSelectMode;
	public Transform HelpGameplay;
	public Transform Goals;
	public Transform Connect;
	public Transform Credits;
    public Transform Upgrade;
	
	public Transform transBackButton;

	public tk2dSprite spriteBackground;
	public tk2dTiledSprite spriteDarkBackground;
	
	/// <summary>
	/// True from the start of StartTransition until ManualLateUpdate runs after the last tween;
	/// while set, new transitions and OnBackButtonPressedGeneral are ignored.
	/// </summary>
	public bool isDoingTransition
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Starts as None, the enum's zero value, and is only updated when a transition ends, so during
	/// a tween it still names the screen being left.
	/// </summary>
	public MenuType currentMenu
	{
		get;
		private set;
	}
	
	//Internal
	private MenuBaseBehavior currentMenuFromBehavior;
	/// <summary>
	/// This field and the from field above hold the pair for the transition in flight, and
	/// ManualLateUpdate nulls both when it ends.
	/// </summary>
	private MenuBaseBehavior currentMenuToBehavior;
	/// <summary>
	/// Set when a transition starts rather than when it ends, so button presses during a tween
	/// already reach the incoming screen.
	/// </summary>
	private MenuBaseBehavior currentMenuBehavior;
		
	private Transform transitionFrom;
	private Transform transitionTo;

	/// <summary>
	/// Copies of the from and to arguments for the completion callbacks, which run after
	/// StartTransition returns; both are reset to None when the transition ends.
	/// </summary>
	private MenuType currentTransitionTo;
	private MenuType currentTransitionFrom;
	
	/// <summary>
	/// A screen whose component is missing is stored as null; StartTransition then logs instead of
	/// calling that screen's hooks.
	/// </summary>
	private void Awake()
	{		
		Norvitia.Globals.menuAdminBehavior = this;
		Norvitia.Globals.menuMain = MainMenu.GetComponent<MenuMain>();
		Norvitia.Globals.menuGameplay = Gameplay.GetComponent<MenuGameplay>();
		Norvitia.Globals.menuSettings = Settings.GetComponent<MenuSettings>();
		Norvitia.Globals.menuSelectMode = SelectMode.GetComponent<MenuSelectMode>();
		Norvitia.Globals.menuSelectPack = SelectPack.GetComponent<MenuSelectPack>();
		Norvitia.Globals.menuSelectLevel = SelectLevel.GetComponent<MenuSelectLevel>();
		Norvitia.Globals.menuHelpSelectMode = HelpSelectMode.GetComponent<MenuHelpSelectMode>();
		Norvitia.Globals.menuHelpGameplay = HelpGameplay.GetComponent<MenuHelpGameplay>();
		Norvitia.Globals.menuGoals = Goals.GetComponent<MenuGoals>();
		Norvitia.Globals.menuConnect = Connect.GetComponent<MenuConnect>();
		Norvitia.Globals.menuCredits = Credits.GetComponent<MenuCredits>();
        Norvitia.Globals.menuUpgrade = Upgrade.GetComponent<MenuUpgrade>();
	}
	
	/// <summary>
	/// Activates six screens at x = -5000 with their z kept, then after a OneFrame delay moves them
	/// back to x = 0 and deactivates them. MenuMain calls this each time a transition into the main
	/// screen ends.
	/// </summary>
	public void PreLoadMenus()
	{
		SelectMode.localPosition = new Vector3(-5000, 0, SelectMode.localPosition.z);
		SelectMode.gameObject.SetActive(true);
				
		SelectPack.localPosition = new Vector3(-5000, 0, SelectPack.localPosition.z);
		SelectPack.gameObject.SetActive(true);
		
		SelectLevel.localPosition = new Vector3(-5000, 0, SelectLevel.localPosition.z);
		SelectLevel.gameObject.SetActive(true);
		
		Gameplay.localPosition = new Vector3(-5000, 0, Gameplay.localPosition.z);
		Gameplay.gameObject.SetActive(true);
		
		Settings.localPosition = new Vector3(-5000, 0, Settings.localPosition.z);
		Settings.gameObject.SetActive(true);
		
		HelpSelectMode.localPosition = new Vector3(-5000, 0, HelpSelectMode.localPosition.z);
		HelpSelectMode.gameObject.SetActive(true);
				
		StartCoroutine(Norvitia.Globals.adminBehavior.DelayedCoroutine(() => 
		{						
						
			SelectMode.localPosition = new Vector3(0, 0, SelectMode.localPosition.z);
			SelectMode.gameObject.SetActive(false);
			
			SelectPack.localPosition = new Vector3(0, 0, SelectPack.localPosition.z);
			SelectPack.gameObject.SetActive(false);
			
			SelectLevel.localPosition = new Vector3(0, 0, SelectLevel.localPosition.z);
			SelectLevel.gameObject.SetActive(false);
			
			Gameplay.localPosition = new Vector3(0, 0, Gameplay.localPosition.z);
			Gameplay.gameObject.SetActive(false);
			
			Settings.localPosition = new Vector3(0, 0, Settings.localPosition.z);
			Settings.gameObject.SetActive(false);
			
			HelpSelectMode.localPosition = new Vector3(0, 0, HelpSelectMode.localPosition.z);
			HelpSelectMode.gameObject.SetActive(false);
			
		}, AdminBehavior.DelayedActionType.OneFrame));
	}

	/// <summary>
	/// Unlike BackButtonPressed, this also drops the press during a transition and relies on
	/// currentMenuBehavior being set, which only happens once a transition has started.
	/// </summary>
	private void OnBackButtonPressedGeneral()
	{
		if (isDoingTransition)
			return;
		
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		//Call functionality based on screen
		currentMenuBehavior.OnBackButtonPressed();
	}
	
	void Start()
	{		
		ScaleBackground();
	}
	
	/// <summary>
	/// On iPadRetina the scale is set outright so the sprite width matches ScreenExtendsWidth; for
	/// example, 2048 over a 1024-wide sprite gives 2 on each axis. The iPad and LessThan2_3
	/// branches multiply the current scale instead, so a second call compounds it. Any other
	/// variation leaves the scale unchanged.
	/// </summary>
	public void ScaleBackground()
	{
		if (Norvitia.Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.iPadRetina)
		{
			float ratio = Norvitia.Globals.norvitiaPlatform.ScreenExtendsWidth / spriteBackground.CurrentSprite.GetBounds().size.x;
			spriteBackground.scale = new Vector3(ratio, ratio, ratio);
		}
        else if(Norvitia.Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.iPad)
        {
			spriteBackground.scale *= (Norvitia.Globals.norvitiaPlatform.ScreenWidth / Norvitia.Globals.norvitiaPlatform.OriginalScreenWidth);
        }
        else if(Norvitia.Globals.norvitiaPlatform.screenVariation == Norvitia.NorvitiaPlatform.ScreenVariation.LessThan2_3)
        {
            // The same ratio as the iPad branch, further divided by the scale of tkCamera's first
            // resolution override.
            spriteBackground.scale *= (Norvitia.Globals.norvitiaPlatform.ScreenWidth / (Norvitia.Globals.adminBehavior.tkCamera.resolutionOverride[0].scale * Norvitia.Globals.norvitiaPlatform.OriginalScreenWidth));
        }
		else
		{

		}
	}

	/// <summary>
	/// Transitions from whatever currentMenu is, and drops a request for the screen already shown.
	/// This overload never asks for a fade.
	/// </summary>
	public void StartTransition(MenuType to, float delay = 0)
	{		
		if (to == currentMenu)
			return;
		
		StartTransition(currentMenu, to, delay);
	}
	
	/// <summary>
	/// A call is dropped while isDoingTransition is set or when to equals currentMenu. With from
	/// None there is no outgoing screen, and the incoming one either grows from zero or, with
	/// fadeInsteadOfScale, appears at once at full size. When from equals to, the screen is only
	/// activated and finished without tweens.
	/// </summary>
	public void StartTransition(MenuType from, MenuType to, float delay = 0, bool fadeInsteadOfScale = false)
	{
		if (to == currentMenu)
			return;
		
		if (isDoingTransition)
			return;

		// Set before the hooks below run, so a StartTransition call from inside them returns
		// early.
		isDoingTransition = true;
		
		// For None only transitionFrom is cleared; currentMenuFromBehavior is already null here
		// because ManualLateUpdate resets it after every transition.
		switch (from)
		{
			case MenuType.Main: transitionFrom = MainMenu; currentMenuFromBehavior = Norvitia.Globals.menuMain; break;
			case MenuType.Gameplay: transitionFrom = Gameplay; currentMenuFromBehavior = Norvitia.Globals.menuGameplay; break;
			case MenuType.Settings: transitionFrom = Settings; currentMenuFromBehavior = Norvitia.Globals.menuSettings; break;
			case MenuType.SelectMode: transitionFrom = SelectMode; currentMenuFromBehavior = Norvitia.Globals.menuSelectMode; break;
			case MenuType.SelectPack: transitionFrom = SelectPack; currentMenuFromBehavior = Norvitia.Globals.menuSelectPack; break;
			case MenuType.SelectLevel: transitionFrom = SelectLevel; currentMenuFromBehavior = Norvitia.Globals.menuSelectLevel; break;
			case MenuType.HelpSelectMode: transitionFrom = HelpSelectMode; currentMenuFromBehavior = Norvitia.Globals.menuHelpSelectMode; break;
			case MenuType.HelpGameplay: transitionFrom = HelpGameplay; currentMenuFromBehavior = Norvitia.Globals.menuHelpGameplay; break;
			case MenuType.Goals: transitionFrom = Goals; currentMenuFromBehavior = Norvitia.Globals.menuGoals; break;
			case MenuType.Connect: transitionFrom = Connect; currentMenuFromBehavior = Norvitia.Globals.menuConnect; break;
			case MenuType.Credits: transitionFrom = Credits; currentMenuFromBehavior = Norvitia.Globals.menuCredits; break;
            case MenuType.Upgrade: transitionFrom = Upgrade; currentMenuFromBehavior = Norvitia.Globals.menuUpgrade; break;
			case MenuType.None: transitionFrom = null; break;
			default: Norvitia.Globals.Log("StartTransition: Invalid from transition: " + from); break;
		}
        
		// There is no None case here, so to must name a screen: otherwise transitionTo is not
		// assigned and keeps its previous value.
		switch (to)
		{
			case MenuType.Main: transitionTo = MainMenu;  currentMenuToBehavior = Norvitia.Globals.menuMain; break;
			case MenuType.Gameplay: transitionTo = Gameplay;  currentMenuToBehavior = Norvitia.Globals.menuGameplay; break;
			case MenuType.Settings: transitionTo = Settings; currentMenuToBehavior = Norvitia.Globals.menuSettings; break;
			case MenuType.SelectMode: transitionTo = SelectMode; currentMenuToBehavior = Norvitia.Globals.menuSelectMode; break;
			case MenuType.SelectLevel: transitionTo = SelectLevel; currentMenuToBehavior = Norvitia.Globals.menuSelectLevel; break;
			case MenuType.SelectPack: transitionTo = SelectPack; currentMenuToBehavior = Norvitia.Globals.menuSelectPack; break;						
			case MenuType.HelpSelectMode: transitionTo = HelpSelectMode; currentMenuToBehavior = Norvitia.Globals.menuHelpSelectMode; break;
			case MenuType.HelpGameplay: transitionTo = HelpGameplay; currentMenuToBehavior = Norvitia.Globals.menuHelpGameplay; break;
			case MenuType.Goals: transitionTo = Goals; currentMenuToBehavior = Norvitia.Globals.menuGoals; break;
			case MenuType.Connect: transitionTo = Connect; currentMenuToBehavior = Norvitia.Globals.menuConnect; break;
			case MenuType.Credits: transitionTo = Credits; currentMenuToBehavior = Norvitia.Globals.menuCredits; break;
            case MenuType.Upgrade: transitionTo = Upgrade; currentMenuToBehavior = Norvitia.Globals.menuUpgrade; break;
			default: Norvitia.Globals.Log("StartTransition: Invalid from transition: " + to); break;
		}

		currentMenuBehavior = currentMenuToBehavior; 

		currentTransitionTo = to;
		currentTransitionFrom = from;
		
		// Activated before the hooks below run, so OnTransitionToStart sees the screen active.
		transitionTo.gameObject.SetActive(true);
		
		//Activate transitions
		if (from != MenuType.None && from != to)
		{
            // A missing component only logs, and the transition continues without that hook.
            if(currentMenuFromBehavior != null)
                currentMenuFromBehavior.OnTransitionFromStart(from, to);
            else
                Norvitia.Globals.Log("currentMenuFromBehavior = null for FROM: " + from + ". Remember to GetComponent in Awake and adding the code file in the editor");
		}
		
		// The to-hook also fires when from equals to, while the from-hook above does not.
		if (to != MenuType.None)
		{
            if(currentMenuToBehavior != null)
                currentMenuToBehavior.OnTransitionToStart(from, to);
            else 
                Norvitia.Globals.Log("currentMenuFromBehavior = null for TO: " + to + ". Remember to GetComponent in Awake and adding the code file in the editor");
		}
		
		// The outgoing screen goes back to PositionBehindZ while it shrinks.
		if (transitionFrom != null && from != to)
			transitionFrom.SetZ(PositionBehindZ);
		
		// The incoming screen starts at full scale but 5000 units to the left.
		// TransitionFromFinished or TransitionFadeIn later places it at x = 0.
		if (from != to)
		{
			//Set to states
			transitionTo.localScale = Vector3.one;
			transitionTo.localPosition = new Vector3(-5000, 0, 0); //Move it out of view
			
			if (transitionFrom != null)
			{
        		// The outgoing screen shrinks to zero over 0.30 s after a 0.05 s delay. Its
        		// onComplete starts the incoming 0.30 s grow, so the whole sequence takes about
        		// 0.65 s.
        		Go.to(transitionFrom, 0.30f, new GoTweenConfig().setDelay(0.05f)
							  .scale(Vector3.zero) //Scale terms
							  .setEaseType(GoEaseType.BackIn)
							  .onComplete(TransitionFromFinished));

			} else
			{
				// No outgoing screen: either grow the incoming one straight away or snap it into
				// place for a fade.
				if (!fadeInsteadOfScale)
					TransitionFromFinished(null);
				else
					TransitionFadeIn();
			}
		} else
		{
			// Nothing to animate when from equals to. TransitionFinished will not deactivate the
			// screen, because the stored from and to are equal.
			TransitionFinished(null);
		}
		
		// Main hides the back button and leaves the banner as it is. Gameplay hides both the
		// banner and the button. Every other screen shows both.
		if (to == MenuType.Main)
		{
			HideBackButton();
		}
		else if (to == MenuType.Gameplay)
		{
			Norvitia.Globals.adSystem.HideBannerAd();
			HideBackButton();
		}
		else
		{
			Norvitia.Globals.adSystem.ShowBannerAd(true, false);
			ShowBackButton();
		}
	}
	
	/// <summary>
	/// Acts only when the button is inactive, so repeated calls do not restart its tween. The 0.35
	/// s delay equals the outgoing screen's 0.05 s delay plus its 0.30 s shrink, so the button
	/// grows alongside the incoming screen.
	/// </summary>
	private void ShowBackButton()
	{
		if (!transBackButton.gameObject.activeSelf)
		{
			transBackButton.localScale = Vector3.zero;
			transBackButton.gameObject.SetActive(true);
			
			Go.to(transBackButton, 0.30f, new GoTweenConfig().scale(Vector3.one) //Scale terms
						  											.setDelay(0.35f)
						  											.setEaseType(GoEaseType.BackOut));
		}
	}
	
	/// <summary>
	/// Shrinks the button over 0.30 s, then deactivates it through a OneFrame delayed coroutine
	/// once the tween completes.
	/// </summary>
	private void HideBackButton()
	{
		if (transBackButton.gameObject.activeSelf)
		{
			Go.to(transBackButton, 0.30f, new GoTweenConfig().scale(Vector3.zero) //Scale terms
						  											.setEaseType(GoEaseType.BackIn)
						  											.onComplete((tween) => 
			{
				StartCoroutine(Norvitia.Globals.adminBehavior.DelayedCoroutine(() => {	transBackButton.gameObject.SetActive(false); }, AdminBehavior.DelayedActionType.OneFrame));
			}));
		}
	}
	
	/// <summary>
	/// Alpha is zeroed before activation so the sprite starts fully transparent. It then tweens to
	/// 0.6 over 0.5 s, and RGB is kept.
	/// </summary>
	public void FadeInDarkBackground()
	{		
		Color c = spriteDarkBackground.color;
		spriteDarkBackground.color = new Color(c.r, c.g, c.b, 0);
						
		spriteDarkBackground.gameObject.SetActive(true);
		
		Go.to(spriteDarkBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(c.r, c.g, c.b, 0.6f))); 
	}

	/// <summary>
	/// Fades from the current alpha to 0 over 0.5 s, then deactivates the sprite after a OneFrame
	/// delay. The sprite is not activated here, so it relies on FadeInDarkBackground having shown
	/// it.
	/// </summary>
	public void FadeOutDarkBackground()
	{
		Color c = spriteDarkBackground.color;
		
		Go.to(spriteDarkBackground, 0.5f, new GoTweenConfig().colorProp("color", new Color(c.r, c.g, c.b, 0))
															.onComplete((tween) =>
		{
			StartCoroutine(Norvitia.Globals.adminBehavior.DelayedCoroutine(() => {	spriteDarkBackground.gameObject.SetActive(false); }, AdminBehavior.DelayedActionType.OneFrame));
		}));
	}

	/// <summary>
	/// Reached only when there is no outgoing screen and a fade was requested. It places the
	/// incoming screen at x = 0, front depth and full scale with no tween, then finishes.
	/// </summary>
	private void TransitionFadeIn()
	{
		transitionTo.localScale = Vector3.one;
		transitionTo.localPosition = new Vector3(0, 0, PositionFrontZ);
		
		TransitionFinished(null);
	}
	
	/// <summary>
	/// The argument is the finished tween from Go, or null when StartTransition calls this
	/// directly. The incoming screen moves to x = 0 at the front depth, then grows from scale zero
	/// to one over 0.30 s with BackOut, and TransitionFinished runs on completion.
	/// </summary>
	private void TransitionFromFinished(AbstractGoTween at)
	{
		transitionTo.localScale = Vector3.zero;
		transitionTo.localPosition = new Vector3(0, 0, PositionFrontZ);
		
		//Animate to transition
		Go.to(transitionTo, 0.30f, new GoTweenConfig().setDelay(0)
					      			.scale(Vector3.one) //Scale terms
						  			.setEaseType(GoEaseType.BackOut)
						  			.onComplete(TransitionFinished));
	}
	
	/// <summary>
	/// Deactivates the outgoing screen unless it is also the target, then defers the rest to the
	/// end of the frame.
	/// </summary>
	private void TransitionFinished(AbstractGoTween at)
	{		
		if (transitionFrom != null && currentTransitionFrom != currentTransitionTo)
		{
			transitionFrom.gameObject.SetActive(false);
		}
		
		StartCoroutine(ManualLateUpdate());
	}
	
	/// <summary>
	/// WaitForEndOfFrame resumes after the frame has rendered. isDoingTransition is cleared before
	/// the end hooks are called, but currentMenu is committed only after them, so inside the hooks
	/// it still names the screen that was left.
	/// </summary>
	private IEnumerator ManualLateUpdate()
	{
		yield return new WaitForEndOfFrame();
		
		isDoingTransition = false;
		
		if (currentMenuFromBehavior != null && currentTransitionFrom != currentTransitionTo)
			currentMenuFromBehavior.OnTransitionFromEnd(currentTransitionFrom, currentTransitionTo);
		
		if (currentMenuToBehavior != null)
			currentMenuToBehavior.OnTransitionToEnd(currentTransitionFrom, currentTransitionTo);

		currentMenuToBehavior = null;
		currentMenuFromBehavior = null;
		currentMenu = currentTransitionTo;
		currentTransitionTo = MenuType.None;
		currentTransitionFrom = MenuType.None;
	}
	
	/// <summary>
	/// Public entry for back presses. Unlike OnBackButtonPressedGeneral, it still forwards during a
	/// transition, to the incoming screen.
	/// </summary>
	public void BackButtonPressed()
	{
		if (NorvitiaChartboostEvents.ShowingInterstitial)
			return;
		
		if (currentMenuBehavior != null)
			currentMenuBehavior.OnBackButtonPressed();
	}
	
	/// <summary>
	/// Forwards to the current screen with no interstitial or transition check.
	/// </summary>
	public void MenuButtonPressed()
	{
		if (currentMenuBehavior != null)
			currentMenuBehavior.OnMenuButtonPressed();
	}
	
	/// <summary>
	/// The path repeats the name: "Forest" loads Backgrounds/Forest Data/Forest and shows the
	/// sprite named Forest. A failed load or a wrong type yields null through the as cast.
	/// UnloadUnusedAssets then releases assets nothing references anymore.
	/// </summary>
	public void LoadBackgroundFromResource(string background, tk2dSprite sprite)
	{	
		tk2dSpriteCollectionData spriteCollectionData = Resources.Load("Backgrounds/" + background + " Data/" + background, typeof(tk2dSpriteCollectionData)) as tk2dSpriteCollectionData;
		LoadBackgroundData(spriteCollectionData, background, sprite);
		
		Resources.UnloadUnusedAssets();
	}
	
	private void LoadBackgroundData(tk2dSpriteCollectionData SpriteCollectionData, string background, tk2dSprite sprite)
	{
        sprite.SetSprite(SpriteCollectionData, background);
		
		SetBackgroundScale(sprite);
	}
	
	/// <summary>
	/// Resets scale to one on every axis regardless of screen variation, unlike ScaleBackground.
	/// </summary>
	private void SetBackgroundScale(tk2dSprite sprite)
	{		
		sprite.scale = Vector3.one;
	}
}
