// The two scenes the game's scripts expect, built as the scene files would hold them: the objects,
// their components, the inspector fields, the prefabs and the pools. Art is blank: sprites carry
// only a colour, a size and (where the code names one) a sprite name. Positions are world units
// with the origin at the screen's centre, 640 wide and 960 high, y up.
using System.Collections.Generic;
using System.Linq;
using Norvitia;
using PathologicalGames;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds each scene from code. Node, Text, Sprite, Button and the other helpers create objects
	/// and components, and the Build methods wire them into the fields of the game's components.
	/// </summary>
	public static class Scenes
	{
		/// <summary>
		/// Any other scene name returns false, and nothing is built.
		/// </summary>
		public static bool Build(string name)
		{
			switch (name)
			{
				case Globals.SCENE_LOADER: BuildLoad(); return true;
				case Globals.SCENE_MAIN: BuildMain(); return true;
				default: return false;
			}
		}

		#region Helpers
		/// <summary>
		/// SetParent keeps the local position, so x and y are relative to the parent, and z is
		/// always 0. The object is made active or inactive only after it has been parented and
		/// placed.
		/// </summary>
		static GameObject Node(string name, Transform parent, float x = 0, float y = 0, bool active = true)
		{
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.transform.localPosition = new Vector3(x, y, 0);
			go.SetActive(active);
			return go;
		}

		/// <summary>
		/// Used for every prefab in this file (platform, level item, goal item, cell tile, number,
		/// note, killer sum, combinations window), unlike Node.
		/// </summary>
		static GameObject Asset(string name) { return Engine.CreateAsset(name); }

		/// <summary>
		/// Without a textId, no TextBehavior is added and the label's text is left for the game's
		/// code to set.
		/// </summary>
		static tk2dTextMesh Text(Transform parent, string name, float x, float y, string textId = null)
		{
			tk2dTextMesh t = Node(name, parent, x, y).AddComponent<tk2dTextMesh>();
			t.maxChars = 256;
			if (textId != null) t.gameObject.AddComponent<TextBehavior>().TextID = textId;
			return t;
		}

		/// <summary>
		/// A sprite name is applied only together with a collection; without one, the sprite keeps
		/// only its object and position.
		/// </summary>
		static T Sprite<T>(Transform parent, string name, float x, float y, bool active = true, tk2dSpriteCollectionData collection = null, string sprite = null) where T : tk2dBaseSprite
		{
			T s = Node(name, parent, x, y, active).AddComponent<T>();
			if (collection != null)
			{
				s.Collection = collection;
				s.SetSprite(sprite);
			}
			return s;
		}

		/// <summary>
		/// Program's "press" matches method plus target component, and "click" matches the object's
		/// name. The optional label is a child named "Label" at the button's centre.
		/// </summary>
		static GameObject Button(Transform parent, string name, float x, float y, Component target, string method, string labelId = null, bool active = true)
		{
			GameObject go = Node(name, parent, x, y, active);
			tk2dUIItem item = go.AddComponent<tk2dUIItem>();
			item.sendMessageTarget = target.gameObject;
			item.SendMessageOnClickMethodName = method;
			if (labelId != null) Text(go.transform, "Label", 0, 0, labelId);
			return go;
		}

		/// <summary>
		/// The label sits 200 units to the left. The result is the base toggle type whatever T is,
		/// so callers cast it back when they need the subtype.
		/// </summary>
		static tk2dUIToggleButton Toggle<T>(Transform parent, string name, float x, float y, Component target, string method, string labelId = null) where T : tk2dUIToggleButton
		{
			T toggle = Node(name, parent, x, y).AddComponent<T>();
			toggle.sendMessageTarget = target.gameObject;
			toggle.SendMessageOnToggleMethodName = method;
			if (labelId != null) Text(toggle.transform, "Label", -200, 0, labelId);
			return toggle;
		}

		/// <summary>
		/// Only the sprite names are stored, in the order given.
		/// </summary>
		static tk2dSpriteCollectionData Collection(Transform parent, string name, params string[] sprites)
		{
			tk2dSpriteCollectionData c = Node(name, parent).AddComponent<tk2dSpriteCollectionData>();
			c.spriteNames = sprites.ToList();
			return c;
		}

		/// <summary>
		/// For example, Pool("Killer Sums") makes a root object named "Pool Killer Sums" whose
		/// poolName is "Killer Sums".
		/// </summary>
		static SpawnPool Pool(string name)
		{
			SpawnPool pool = Node("Pool " + name, null).AddComponent<SpawnPool>();
			pool.poolName = name;
			return pool;
		}
		#endregion

		/// <summary>
		/// The loader scene has three root objects. The Camera object carries both
		/// LoadAdminBehavior and the Camera that its CameraGame field points to.
		/// </summary>
		static void BuildLoad()
		{
			Node("Network", null).AddComponent<NorvitiaNetwork>();
			Node("Exception Handler", null).AddComponent<NorvitiaExceptionHandler>();
			GameObject camera = Node("Camera", null);
			LoadAdminBehavior load = camera.AddComponent<LoadAdminBehavior>();
			load.CameraGame = camera.AddComponent<Camera>();
		}

		static void BuildMain()
		{
			// AdminBehavior wakes first and MenuAdminBehavior second; GameBehavior wakes before the
			// number buttons. The engine wakes components in the order they are added.
			GameObject adminObject = Node("Admin", null);
			AdminBehavior admin = adminObject.AddComponent<AdminBehavior>();
			GameObject menusObject = Node("Menus", null);
			MenuAdminBehavior menus = menusObject.AddComponent<MenuAdminBehavior>();

			// The camera looks along +z from in front of the screens.
			GameObject cameraObject = Node("Camera", null);
			cameraObject.transform.localPosition = new Vector3(0, 0, -100);
			Camera camera = cameraObject.AddComponent<Camera>();
			tk2dCamera tkCamera = cameraObject.AddComponent<tk2dCamera>();
			admin.tkCamera = tkCamera;
			admin.GameCamera = camera;
			admin.SceneObject = adminObject;
			// The analytics, ad-event and platform components all sit on the Admin object next to
			// AdminBehavior.
			admin.googleAnalytics = adminObject.AddComponent<GoogleAnalyticsV3>();
			// The flag names that the Settings screen's Flag sprite draws from. It starts on
			// "flag-english".
			admin.spriteCollectionMain = Collection(adminObject.transform, "Main Sprites", "flag-english", "flag-norwegian", "flag-danish",
				"flag-finnish", "flag-swedish", "flag-german", "flag-french", "flag-italian", "flag-american_spanish", "flag-brazil_portuguese",
				"flag-russian", "flag-japanese", "flag-china", "flag-dutch", "flag-korean");
			// One collection is shared by the check marks, the stars, the notes icon, the won
			// marks and the menu background.
			tk2dSpriteCollectionData ui = Collection(adminObject.transform, "UI Sprites", "Check", "Star", "Star Off", "Obtained", "Notes", "Background");
			admin.spriteFadeFromBlack = Sprite<tk2dTiledSprite>(adminObject.transform, "Fade From Black", 0, 0);
			// The game's own promotions from its feed. Each component sits on an active object, so
			// that it can fetch its image, above what the game shows or hides: the interstitial's
			// panel (parked until shown) and the house banner.
			NorvitiaAdInterstitial promo = Node("House Interstitial", adminObject.transform).AddComponent<NorvitiaAdInterstitial>();
			admin.norvitiaInterstitial = promo;
			promo.MaterialInterstitialAd = new Material();
			// Parked at 5000,5000 and inactive, so Program.Visible hides its Yes, Maybe Later and
			// No buttons until the panel is moved into view.
			admin.transNorvitiaInterstitial = Node("Panel", promo.transform, 5000, 5000, false).transform;
			promo.SpriteBlackBackground = Sprite<tk2dSlicedSprite>(admin.transNorvitiaInterstitial, "Black Back", 0, 0, false);
			promo.TransformWindow = Node("Window", admin.transNorvitiaInterstitial).transform;
			promo.LabelMessage = Text(promo.TransformWindow, "Message", 0, 100);
			Button(promo.TransformWindow, "Yes", -200, -100, promo, "ButtonInterstitialYes", "YES");
			Button(promo.TransformWindow, "Maybe Later", 0, -100, promo, "ButtonInterstitialMaybeLater", "BTN LATER");
			Button(promo.TransformWindow, "No", 200, -100, promo, "ButtonInterstitialNo", "NO");
			// Placed at y -430, just above the bottom edge of the 960-high screen at -480. Its
			// inner Banner object starts inactive.
			admin.norvitiaBanner = Node("House Banner", adminObject.transform, 0, -430).AddComponent<NorvitiaAdBanner>();
			admin.norvitiaBanner.MaterialBannerAd = new Material();
			admin.transNorvitiaBanner = Node("Banner", admin.norvitiaBanner.transform, 0, 0, false).transform;
			GameObject platform = Asset("Platform Google Play");
			platform.AddComponent<PlatformGooglePlayBehavior>();
			admin.prefabPlatformGooglePlay = platform.transform;
			adminObject.AddComponent<NorvitiaAdmobEvents>();
			adminObject.AddComponent<NorvitiaChartboostEvents>();
			adminObject.AddComponent<NorvitiaUnityAnalytics>();

			// The screens
			Transform main = Node("Main Menu", null, 0, 0, false).transform;
			Transform gameplay = Node("Gameplay", null).transform;
			Transform settings = Node("Settings", null, 0, 0, false).transform;
			Transform selectMode = Node("Select Mode", null, 0, 0, false).transform;
			Transform selectPack = Node("Select Pack", null, 0, 0, false).transform;
			Transform selectLevel = Node("Select Level", null, 0, 0, false).transform;
			Transform helpSelectMode = Node("Help", null, 0, 0, false).transform;
			Transform helpGameplay = Node("How To Play", null, 0, 0, false).transform;
			Transform goals = Node("Goals", null, 0, 0, false).transform;
			Transform connect = Node("Connect", null, 0, 0, false).transform;
			Transform credits = Node("Credits", null, 0, 0, false).transform;
			Transform upgrade = Node("Upgrade", null, 0, 0, false).transform;
			menus.MainMenu = main;
			menus.Gameplay = gameplay;
			menus.Settings = settings;
			menus.SelectMode = selectMode;
			menus.SelectPack = selectPack;
			menus.SelectLevel = selectLevel;
			menus.HelpSelectMode = helpSelectMode;
			menus.HelpGameplay = helpGameplay;
			menus.Goals = goals;
			menus.Connect = connect;
			menus.Credits = credits;
			menus.Upgrade = upgrade;
			// The general back button starts inactive at the top left (-270,440) and has no label.
			menus.transBackButton = Button(menusObject.transform, "Back Button", -270, 440, menus, "OnBackButtonPressedGeneral", null, false).transform;
			menus.spriteBackground = Sprite<tk2dSprite>(menusObject.transform, "Background", 0, 0, true, ui, "Background");
			menus.spriteDarkBackground = Sprite<tk2dTiledSprite>(menusObject.transform, "Dark Background", 0, 0, false);

			// The root message box. A second one, "Quick Help", is built inside the Gameplay
			// screen.
			admin.the_messageBoxBehavior = MessageBox(null, "Message Box");
			// The Build calls only add components and children under screens that already exist,
			// and they share the ui and flag collections made above.
			BuildGameplay(gameplay, ui);
			BuildMainMenu(main);
			BuildSelectMode(selectMode, ui);
			BuildSelectPack(selectPack);
			BuildSelectLevel(selectLevel);
			BuildSettings(settings, admin.spriteCollectionMain);
			BuildHelp(helpSelectMode, helpGameplay, connect, credits);
			BuildGoals(goals, ui);
			BuildUpgrade(upgrade);

			// The banner text starts at y 520, above the top edge at 480, and is inactive. Banner
			// Position marks y 380.
			GoalBehavior goalBehavior = Node("Goal Banners", null).AddComponent<GoalBehavior>();
			goalBehavior.transMoveBannerToPosition = Node("Banner Position", goalBehavior.transform, 0, 380).transform;
			goalBehavior.transBannersToShow = Node("Banner", goalBehavior.transform, 0, 520, false).transform;
			goalBehavior.textBannerDescription = Text(goalBehavior.transBannersToShow, "Banner Text", 0, 0);
		}

		/// <summary>
		/// Builds a box parked at 5000,5000 and inactive. Its black backdrop is itself a button
		/// that sends ButtonClickedOutsideButtons, and its buttons carry unlabelled text for the
		/// game to fill. Because of the MessageBoxBehaviour above them, Program.Buttons lists these
		/// buttons first.
		/// </summary>
		static MessageBoxBehaviour MessageBox(Transform parent, string name)
		{
			MessageBoxBehaviour box = Node(name, parent).AddComponent<MessageBoxBehaviour>();
			box.transMessageBox = Node("Box", box.transform, 5000, 5000, false).transform;
			box.spriteBlackBack = Sprite<tk2dSlicedSprite>(box.transMessageBox, "Black Back", 0, 0);
			box.spriteBlackBack.gameObject.AddComponent<tk2dUIItem>().sendMessageTarget = box.gameObject;
			// The item added on the line above is fetched again here to set its method.
			box.spriteBlackBack.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "ButtonClickedOutsideButtons";
			box.transBlackBack = box.spriteBlackBack.transform;
			box.transContents = Node("Contents", box.transMessageBox).transform;
			box.textMessage = Text(box.transContents, "Message", 0, 60);
			box.GoButtonConfirm = Button(box.transContents, "Confirm", -120, -100, box, "ButtonConfirm");
			box.LabelButtonConfirm = Text(box.GoButtonConfirm.transform, "Label", 0, 0);
			box.GoButtonCancel = Button(box.transContents, "Cancel", 120, -100, box, "ButtonCancel");
			box.LabelButtonCancel = Text(box.GoButtonCancel.transform, "Label", 0, 0);
			// OK sends the same ButtonConfirm as Confirm, so "press MessageBoxBehaviour
			// ButtonConfirm" takes whichever visible one comes first, while "click OK" names it
			// directly.
			box.GoButtonOK = Button(box.transContents, "OK", 0, -100, box, "ButtonConfirm");
			box.LabelButtonOK = Text(box.GoButtonOK.transform, "Label", 0, 0);
			// The rating group starts inactive, with its three buttons 200 apart at y -100.
			box.GoRate = Node("Rate", box.transContents, 0, 0, false);
			box.LabelMessageRate = Text(box.GoRate.transform, "Rate Text", 0, 60, "RATE TEXT");
			Button(box.GoRate.transform, "Rate Yes", -200, -100, box, "ButtonRateYes", "BTN RATE");
			Button(box.GoRate.transform, "Rate Maybe", 0, -100, box, "ButtonRateMaybe", "BTN LATER");
			Button(box.GoRate.transform, "Rate No", 200, -100, box, "ButtonRateNo", "BTN NO THANKS");
			return box;
		}

		/// <summary>
		/// The five buttons are stacked 100 apart, from y 150 down to -250. Only Upgrade is kept in
		/// a field.
		/// </summary>
		static void BuildMainMenu(Transform screen)
		{
			MenuMain menu = screen.gameObject.AddComponent<MenuMain>();
			Button(screen, "Play", 0, 150, menu, "ButtonPlay", "BTN PLAY");
			Button(screen, "Help", 0, 50, menu, "ButtonHelp", "BTN HELP");
			Button(screen, "Settings", 0, -50, menu, "ButtonSettings", "BTN SETTINGS");
			menu.goButtonUpgrade = Button(screen, "Upgrade", 0, -150, menu, "ButtonUpgrade", "BTN UPGRADE");
			Button(screen, "More Games", 0, -250, menu, "ButtonMoreGames", "BTN MORE GAMES");
		}

		static void BuildSelectMode(Transform screen, tk2dSpriteCollectionData ui)
		{
			MenuSelectMode menu = screen.gameObject.AddComponent<MenuSelectMode>();
			Button(screen, "Back", -270, 380, menu, "ButtonBack", "BTN BACK");
			// The button's own label object is what the menu keeps, so the game can write the
			// current mode and difficulty on it.
			menu.textMode = Text(Button(screen, "Mode", 0, 250, menu, "ButtonComboGameMode").transform, "Label", 0, 0);
			menu.textDifficulty = Text(Button(screen, "Difficulty", 0, 150, menu, "ButtonComboDifficulty").transform, "Label", 0, 0);
			Button(screen, "Start Game", 0, 0, menu, "ButtonStartGame", "BTN START GAME");
			GameObject seeAll = Button(screen, "See All Puzzles", 0, -100, menu, "ButtonSeeAllPuzzles", "BTN SEE ALL PUZZLES");
			menu.anchorSeeAllButton = seeAll.AddComponent<GuiAnchor>();
			menu.anchorSeeAllButton.anchorHorizontal = GuiAnchor.AnchorHorizontal.Center;
			menu.anchorSeeAllButton.anchorVertical = GuiAnchor.AnchorVertical.None;
			Button(screen, "Daily Challenge", 0, -200, menu, "ButtonDailyChallenge", "DAILY CHALLENGE");
			menu.spriteComboBlackBack = Sprite<tk2dTiledSprite>(screen, "Combo Black Back", 0, 0, false);

			menu.transComboMode = Node("Mode Combo", screen, 0, 0, false).transform;
			// A scale of zero makes Program.Visible treat the combo's entries as hidden even after
			// it is activated, until something scales it up.
			menu.transComboMode.localScale = Vector3.zero;
			menu.goCheckClassic = ComboItem(menu.transComboMode, "Classic", 150, menu, "ButtonClassic", "CLASSIC", ui);
			menu.goCheckMini = ComboItem(menu.transComboMode, "Mini", 50, menu, "ButtonMini", "MINI", ui);
			menu.goCheckWordoku = ComboItem(menu.transComboMode, "Wordoku", -50, menu, "ButtonWordoku", "WORDOKU", ui);
			menu.goCheckKiller = ComboItem(menu.transComboMode, "Killer", -150, menu, "ButtonKiller", "KILLER", ui);

			menu.transComboDiff = Node("Difficulty Combo", screen, 0, 0, false).transform;
			menu.transComboDiff.localScale = Vector3.zero;
			menu.goCheckEasiest = ComboItem(menu.transComboDiff, "Easiest", 200, menu, "ButtonDiffEasiest", "DIFF EASIEST", ui);
			menu.goCheckEasier = ComboItem(menu.transComboDiff, "Easier", 100, menu, "ButtonDiffEasier", "DIFF EASIER", ui);
			menu.goCheckMedium = ComboItem(menu.transComboDiff, "Medium", 0, menu, "ButtonDiffMedium", "DIFF MEDIUM", ui);
			menu.goCheckHarder = ComboItem(menu.transComboDiff, "Harder", -100, menu, "ButtonDiffHarder", "DIFF HARDER", ui);
			menu.goCheckHardest = ComboItem(menu.transComboDiff, "Hardest", -200, menu, "ButtonDiffHardest", "DIFF HARDEST", ui);
			// ComboItem returns the check mark, so its parent is the entry's button.
			menu.transButtonEasiest = menu.goCheckEasiest.transform.parent;
			menu.transButtonEasier = menu.goCheckEasier.transform.parent;
			menu.transButtonMedium = menu.goCheckMedium.transform.parent;
			menu.transButtonHarder = menu.goCheckHarder.transform.parent;
			menu.transButtonHardest = menu.goCheckHardest.transform.parent;
		}

		// A combo entry: a button with its label and a check mark, which is returned.
		static GameObject ComboItem(Transform combo, string name, float y, Component target, string method, string labelId, tk2dSpriteCollectionData ui)
		{
			// Entries are centred at x 0; y sets their order in the list.
			GameObject button = Button(combo, name, 0, y, target, method, labelId);
			// The check mark sits 150 to the right of the label and starts inactive.
			return Sprite<tk2dSprite>(button.transform, "Check", 150, 0, false, ui, "Check").gameObject;
		}

		static void BuildSelectPack(Transform screen)
		{
			MenuSelectPack menu = screen.gameObject.AddComponent<MenuSelectPack>();
			menu.textDescription = Text(screen, "Description", 0, 400);
			menu.goBasicPacks = Node("Basic Packs", screen);
			menu.goPremiumPacks = Node("Premium Packs", screen, 0, 0, false);
			// Packs 1 to 9 go under Basic Packs and 10 to 18 under the inactive Premium Packs.
			// Each sits in a 3-wide grid: x = -200 + (i % 3) * 200 and y = 320 - (i / 3) * 100.
			// For example, pack 5 (i = 4) lands at (0,220), and pack 10 (i = 9) at (-200,20). The
			// objects are named PackA to PackR.
			for (int pack = 1; pack <= 18; pack++)
			{
				Transform parent = pack <= 9 ? menu.goBasicPacks.transform : menu.goPremiumPacks.transform;
				int i = pack - 1;
				GameObject tile = Node("Pack" + (char)('A' + i), parent, -200 + (i % 3) * 200, 320 - (i / 3) * 100);
				PackItemBehavior item = tile.AddComponent<PackItemBehavior>();
				// The item gets no target or method here, so "press" cannot find it, while "click
				// PackE" matches it by name.
				item.uiItem = tile.AddComponent<tk2dUIItem>();
				item.packNumber = pack;
				item.textHeading = Text(tile.transform, "Heading", 0, 15);
				item.textDescription = Text(tile.transform, "Description", 0, -15);
			}
		}

		static void BuildSelectLevel(Transform screen)
		{
			MenuSelectLevel menu = screen.gameObject.AddComponent<MenuSelectLevel>();
			Button(screen, "Back", -270, 440, menu, "ButtonBack", "BTN BACK");
			menu.scMain = Collection(screen, "Level Sprites", "Star Small", "Star Small Off");
			// The level list scrolls in an area 100 below the screen's top edge.
			menu.scrollHelper = ScrollArea(screen, menu, -100, out menu.scrollAreaLevels);
			menu.scrollAreaLevels.ContentLength = 100 * 64f; // as the inspector gives it: the 100 tiles, 64 apart

			// The level-item prefab, with a number, a time and two stars that start on "Star Small
			// Off".
			GameObject item = Asset("Level Item");
			SelectLevelItem level = item.AddComponent<SelectLevelItem>();
			level.uiItem = item.AddComponent<tk2dUIItem>();
			level.spriteBackground = item.AddComponent<tk2dSlicedSprite>();
			level.textLevelNo = Text(item.transform, "Number", -200, 0);
			level.textTime = Text(item.transform, "Time", 0, 0);
			level.spriteStar1 = Sprite<tk2dSprite>(item.transform, "Star 1", 150, 0, true, menu.scMain, "Star Small Off");
			level.spriteStar2 = Sprite<tk2dSprite>(item.transform, "Star 2", 200, 0, true, menu.scMain, "Star Small Off");
			menu.prefabLevelItem = item.transform;
			// Creates the "Level Items" pool object; nothing is added to it here.
			Pool("Level Items");
		}

		/// <summary>
		/// Builds a scroll area hung from a Top node at y 480, the top edge of the screen. The
		/// area, the scrollbar (300 to the right) and the top mask all sit y below that edge, and
		/// the bottom mask sits 960 below it, at the screen's bottom. Program.InScrollWindow
		/// measures from the area's own y.
		/// </summary>
		static ScrollHelperBehavior ScrollArea(Transform screen, Component target, float y, out tk2dUIScrollableArea area)
		{
			// The game measures the masks from the top of the screen (ScrollHelperBehavior.SetupMasks).
			Transform top = Node("Top", screen, 0, 480).transform;
			area = Node("Scroll Area", top, 0, y).AddComponent<tk2dUIScrollableArea>();
			// This Content object is the container that InScrollWindow looks for when it walks up
			// from a button.
			area.contentContainer = Node("Content", area.transform);
			area.SendMessageTarget = target.gameObject;
			area.SendMessageOnScrollMethodName = "OnScrollBarScrolling";
			area.scrollBar = Node("Scrollbar", top, 300, y).AddComponent<tk2dUIScrollbar>();
			ScrollHelperBehavior helper = Node("Scroll Helper", screen).AddComponent<ScrollHelperBehavior>();
			helper.scrollArea = area;
			helper.transTopMask = Node("Top Mask", top, 0, y).transform;
			// The Top node is at 480, so a local -960 puts this mask at world -480 while the
			// screen is at the origin.
			helper.transBottomMask = Node("Bottom Mask", top, 0, -960).transform;
			helper.spriteScrollBarBackground = Sprite<tk2dSlicedSprite>(area.scrollBar.transform, "Bar", 0, 0);
			helper.spriteScrollKnob = Sprite<tk2dSlicedSprite>(area.scrollBar.transform, "Knob", 0, 0);
			return helper;
		}

		static void BuildSettings(Transform screen, tk2dSpriteCollectionData flags)
		{
			MenuSettings menu = screen.gameObject.AddComponent<MenuSettings>();
			Button(screen, "Back", -270, 440, menu, "ButtonBack", "BTN BACK");
			// The arrow buttons have no labels; "click Next Language" finds them by name.
			Button(screen, "Previous Language", -270, 380, menu, "ButtonPrevLanguage");
			menu.spriteFlag = Sprite<tk2dSprite>(screen, "Flag", -150, 380, true, flags, "flag-english");
			menu.textLanguage = Text(screen, "Language", 0, 380);
			Button(screen, "Next Language", 270, 380, menu, "ButtonNextLanguage");
			Button(screen, "Previous Colour", -270, 300, menu, "ButtonPrevColor");
			menu.textColorScheme = Text(screen, "Colour Scheme", 0, 300);
			Button(screen, "Next Colour", 270, 300, menu, "ButtonNextColor");
			// With the screen at the origin, the area is at world y 280. The toggles below sit
			// from -20 to -420 in the content, 50 apart, so whether each one passes InScrollWindow
			// depends on the scroll position and the area's visible length.
			menu.scrollHelper = ScrollArea(screen, menu, -200, out tk2dUIScrollableArea area);
			Transform list = area.contentContainer.transform;
			// Each object is named after the menu field that holds it, so "toggle MenuSettings
			// toggleShowTime" finds it by reflection, and all of them report through ToggleOption.
			menu.toggleCompleteSet = Toggle<tk2dUIToggleButton>(list, "toggleCompleteSet", 200, -20, menu, "ToggleOption", "OPT COMPLETE SETS");
			menu.toggleInvalidNumbers = Toggle<tk2dUIToggleButton>(list, "toggleInvalidNumbers", 200, -70, menu, "ToggleOption", "OPT INVALID NUMBERS");
			menu.toggleDoubleNumbers = Toggle<tk2dUIToggleButton>(list, "toggleDoubleNumbers", 200, -120, menu, "ToggleOption", "OPT DOUBLE NUMBERS");
			menu.toggleShowTime = Toggle<tk2dUIToggleButton>(list, "toggleShowTime", 200, -170, menu, "ToggleOption", "OPT SHOW TIME");
			menu.toggleRemainingSum = Toggle<tk2dUIToggleButton>(list, "toggleRemainingSum", 200, -220, menu, "ToggleOption", "OPT REMAINING SUMS");
			menu.toggleFillNotesStart = Toggle<tk2dUIToggleButton>(list, "toggleFillNotesStart", 200, -270, menu, "ToggleOption", "OPT FILL NOTES START");
			menu.toggleInputMethod = Toggle<tk2dUIToggleButton>(list, "toggleInputMethod", 200, -320, menu, "ToggleOption", "OPT INPUT METHOD");
			menu.toggleUpdateNotes = Toggle<tk2dUIToggleButton>(list, "toggleUpdateNotes", 200, -370, menu, "ToggleOption", "OPT UPDATE NOTES");
			menu.toggleMarkNumberButton = Toggle<tk2dUIToggleButton>(list, "toggleMarkNumberButton", 200, -420, menu, "ToggleOption", "OPT MARK NUMBER BUTTON");
		}

		static void BuildHelp(Transform helpSelectMode, Transform helpGameplay, Transform connect, Transform credits)
		{
			MenuHelpSelectMode help = helpSelectMode.gameObject.AddComponent<MenuHelpSelectMode>();
			Button(helpSelectMode, "Back", -270, 440, help, "ButtonBack", "BTN BACK");
			Button(helpSelectMode, "How To Play", 0, 100, help, "ButtonHowToPlay", "BTN HOW TO PLAY");
			Button(helpSelectMode, "Credits", 0, 0, help, "ButtonCredits", "BTN CREDITS");
			Button(helpSelectMode, "Connect", 0, -100, help, "ButtonConnect", "BTN CONNECT");

			MenuHelpGameplay howTo = helpGameplay.gameObject.AddComponent<MenuHelpGameplay>();
			Button(helpGameplay, "Back", -270, 440, howTo, "ButtonBack", "BTN BACK");
			// The three help sections are all created active at the same place (0,200).
			howTo.goSections = new GameObject[]
			{
				Text(helpGameplay, "General", 0, 200, "HELP GENERAL").gameObject,
				Text(helpGameplay, "Wordoku", 0, 200, "HELP WORDOKU").gameObject,
				Text(helpGameplay, "Killer", 0, 200, "HELP KILLER").gameObject
			};

			MenuConnect connectMenu = connect.gameObject.AddComponent<MenuConnect>();
			Button(connect, "Back", -270, 440, connectMenu, "ButtonBack", "BTN BACK");
			Text(connect, "Connect Text", 0, 100, "CONNECT TEXT");

			MenuCredits creditsMenu = credits.gameObject.AddComponent<MenuCredits>();
			Button(credits, "Back", -270, 440, creditsMenu, "ButtonBack", "BTN BACK");
			// The credits text has no text ID; its content is left to MenuCredits.
			creditsMenu.textCredits = Text(credits, "Credits Text", 0, 100);
		}

		static void BuildGoals(Transform screen, tk2dSpriteCollectionData ui)
		{
			MenuGoals menu = screen.gameObject.AddComponent<MenuGoals>();
			Button(screen, "Back", -270, 440, menu, "ButtonBack", "BTN BACK");
			// Goal rows are built from the prefab below, under this list node at y 400, with an
			// itemHeight of 22.
			menu.transGoalList = Node("Goal List", screen, 0, 400).transform;
			menu.itemHeight = 22f;
			GameObject item = Asset("Goal Item");
			GoalItem goalItem = item.AddComponent<GoalItem>();
			goalItem.textGoalDescription = Text(item.transform, "Description", -120, 0);
			goalItem.textGoalReward = Text(item.transform, "Reward", 200, 0);
			goalItem.textGoalProgress = Text(item.transform, "Progress", 250, 0);
			goalItem.spriteObtained = Sprite<tk2dSprite>(item.transform, "Obtained", 300, 0, false, ui, "Obtained");
			menu.prefabGoalItem = item.transform;
		}

		static void BuildUpgrade(Transform screen)
		{
			MenuUpgrade menu = screen.gameObject.AddComponent<MenuUpgrade>();
			Button(screen, "Back", -270, 440, menu, "ButtonBack", "BTN BACK");
			menu.textUpgradeMessage = Text(screen, "Upgrade Message", 0, 250);
			menu.textTrialMinutes = Text(screen, "Trial Minutes", 0, 180);
			Button(screen, "Buy", 0, 50, menu, "ButtonUpgrade", "BTN BUY");
			menu.goButtonRestore = Button(screen, "Restore", 0, -50, menu, "ButtonRestore", "BTN RESTORE");
			// Restore gets a GuiAnchor centred horizontally and left alone vertically, the same
			// settings as the See All Puzzles button.
			menu.anchorButtonRestore = menu.goButtonRestore.AddComponent<GuiAnchor>();
			menu.anchorButtonRestore.anchorHorizontal = GuiAnchor.AnchorHorizontal.Center;
			menu.anchorButtonRestore.anchorVertical = GuiAnchor.AnchorVertical.None;
			// The code button starts inactive, to the right of Restore at the same height.
			menu.transButtonCode = Button(screen, "Code", 160, -50, menu, "ButtonCode", "ENTER CODE", false).transform;
			// The spinner sprite inside starts inactive.
			menu.progressIcon = Node("Progress", screen, 0, -150).AddComponent<ProgressButton>();
			menu.progressIcon.transProgressSprite = Sprite<tk2dSprite>(menu.progressIcon.transform, "Spinner", 0, 0, false).transform;
		}

		static void BuildGameplay(Transform screen, tk2dSpriteCollectionData ui)
		{
			MenuGameplay menu = screen.gameObject.AddComponent<MenuGameplay>();
			// The GameBehavior sits on a child named Game inside Gameplay, so it is active only
			// while that screen is active. Program.Gesture drops gestures otherwise.
			GameBehavior game = Node("Game", screen).AddComponent<GameBehavior>();

			// The board: the 9x9 and 6x6 puzzles with their backgrounds, borders and cell tiles, and the
			// numbers, notes and killer sums that both share.
			Transform board = Node("Board", screen).transform;
			// Both boards are at y 160; the 6x6 one starts inactive.
			game.transPuzzle = Node("Puzzle 9x9", board, 0, 160).transform;
			game.transPuzzle6x6 = Node("Puzzle 6x6", board, 0, 160, false).transform;
			// Numbers, notes and killer sums use one set of parents that both board sizes share.
			game.transNumbersObject = Node("Numbers", board).transform;
			game.transMarkups = Node("Notes", board).transform;
			game.transKillerSumsParent = Node("Killer Sums", board).transform;
			// One cell-tile prefab serves both boards' stretch helpers.
			GameObject tile = Asset("Cell Tile");
			tile.AddComponent<tk2dSprite>();
			// This runs after the shared parents above are set, because Stretch copies
			// game.transNumbersObject and game.transMarkups; running it earlier would copy nulls.
			// The 9x9 board gets a background at y 320 with 20 border sprites, and the 6x6 board a
			// background at y 0 with 14.
			game.helperBoardStretch9 = Stretch(game.transPuzzle, 320, 20, game, tile);
			game.helperBoardStretch6 = Stretch(game.transPuzzle6x6, 0, 14, game, tile);

			// The four selection edges are tiled sprites under an inactive parent at the board's
			// height. Each one's transform is also stored on its own.
			game.transCellSelection = Node("Cell Selection", board, 0, 160, false).transform;
			game.spriteCellSelectionHor1 = Sprite<tk2dTiledSprite>(game.transCellSelection, "Top", 0, 0);
			game.spriteCellSelectionHor2 = Sprite<tk2dTiledSprite>(game.transCellSelection, "Bottom", 0, 0);
			game.spriteCellSelectionVer1 = Sprite<tk2dTiledSprite>(game.transCellSelection, "Left", 0, 0);
			game.spriteCellSelectionVer2 = Sprite<tk2dTiledSprite>(game.transCellSelection, "Right", 0, 0);
			game.transCellSelectionHor1 = game.spriteCellSelectionHor1.transform;
			game.transCellSelectionHor2 = game.spriteCellSelectionHor2.transform;
			game.transCellSelectionVer1 = game.spriteCellSelectionVer1.transform;
			game.transCellSelectionVer2 = game.spriteCellSelectionVer2.transform;

			GameObject number = Asset("Number");
			// A placed number allows up to 4 characters and a note up to 32.
			number.AddComponent<tk2dTextMesh>().maxChars = 4;
			game.prefabNumber = number.transform;
			GameObject markup = Asset("Note");
			markup.AddComponent<tk2dTextMesh>().maxChars = 32;
			game.prefabMarkup = markup.transform;
			GameObject sum = Asset("Killer Sum");
			// The killer-sum prefab's text is a child named Sum. Its pool is created next.
			sum.AddComponent<KillerSumBehavior>().textSum = Text(sum.transform, "Sum", 0, 0);
			game.prefabKillerSum = sum.transform;
			Pool("Killer Sums");

			// The number buttons and the tool buttons below the board
			menu.spriteButtons = new tk2dSlicedSprite[10];
			for (int n = 1; n <= 9; n++)
			{
				// x = -284 + (n - 1) * 71 spreads the buttons evenly: 1 at -284, 5 at 0, 9 at 284,
				// all at y -215. Each sends "Button" + n, so "press MenuGameplay Button3" reaches
				// number 3.
				GameObject buttonObject = Button(screen, "Button " + n, -284 + (n - 1) * 71, -215, menu, "Button" + n);
				NumberButton button = buttonObject.AddComponent<NumberButton>();
				button.number = n;
				// The same sliced sprite is stored both as the button's spriteButton and in the
				// menu's array below.
				button.spriteButton = buttonObject.AddComponent<tk2dSlicedSprite>();
				button.textNumber = Text(buttonObject.transform, "Number", 0, 0);
				button.goIcon = Sprite<tk2dSprite>(buttonObject.transform, "Notes Icon", 25, 25, false, ui, "Notes").gameObject;
				button.transMarkings = Node("Markings", buttonObject.transform).transform;
				// The buttons get 9 markings for the 9x9 board and 6 for the 6x6 board, all at the
				// button's centre.
				for (int i = 0; i < 9; i++) Node("Marking", button.transMarkings).AddComponent<tk2dTiledSprite>();
				button.transMarkings6x6 = Node("Markings 6x6", buttonObject.transform).transform;
				for (int i = 0; i < 6; i++) Node("Marking", button.transMarkings6x6).AddComponent<tk2dTiledSprite>();
				menu.spriteButtons[n] = button.spriteButton;
			}
			// The tool row is at y -300, x from -256 to 256 in steps of 128. Three of the five
			// buttons keep their sprites for the menu.
			menu.spriteButtons[0] = Button(screen, "Erase", -256, -300, menu, "ButtonX", "BTN ERASE").AddComponent<tk2dSlicedSprite>();
			menu.spriteButtonNotes = Button(screen, "Notes", -128, -300, menu, "ButtonNotes", "BTN NOTES").AddComponent<tk2dSlicedSprite>();
			menu.spriteButtonUndo = Button(screen, "Undo", 0, -300, menu, "ButtonUndo", "BTN UNDO").AddComponent<tk2dSlicedSprite>();
			Button(screen, "Menu", 128, -300, menu, "ButtonMenu", "BTN MENU");
			Button(screen, "Tools", 256, -300, menu, "ButtonGameplayMenu", "BTN TOOLS");
			menu.textTime = Text(screen, "Time", 0, -380);

			// The pause menu and the tools menu
			menu.spriteIngamePopupMenuDarkenedBackground = Sprite<tk2dSlicedSprite>(screen, "Menu Background", 0, 0, false);
			menu.transIngamePopupMenu = Node("Pause Menu", screen, 0, 0, false).transform;
			menu.textMenuPuzzleInfo = Text(menu.transIngamePopupMenu, "Puzzle Info", 0, 250);
			Button(menu.transIngamePopupMenu, "Resume", 0, 150, menu, "ButtonCloseIngamePopupMenu", "BTN RESUME");
			Button(menu.transIngamePopupMenu, "Restart", 0, 80, menu, "ButtonRestart", "BTN RESTART");
			Button(menu.transIngamePopupMenu, "Settings", 0, 10, menu, "ButtonSettings", "BTN SETTINGS");
			Button(menu.transIngamePopupMenu, "Goals", 0, -60, menu, "ButtonGoals", "BTN GOALS");
			Button(menu.transIngamePopupMenu, "Help", 0, -130, menu, "ButtonHelpFromMenu", "BTN HELP");
			Button(menu.transIngamePopupMenu, "Main Menu", 0, -200, menu, "ButtonBackToMenu", "BTN MAIN MENU");
			menu.goButtonShowWordoku = Button(menu.transIngamePopupMenu, "Show Word", 0, -270, menu, "ButtonShowWordokuWord", "BTN SHOW WORD");

			menu.transIngameGameplayMenu = Node("Tools Menu", screen, 0, 0, false).transform;
			menu.textMenuGameplay = Text(menu.transIngameGameplayMenu, "Tip", 0, 250);
			menu.spriteButtonGetHint = Button(menu.transIngameGameplayMenu, "Hint", 0, 150, menu, "ButtonGetHint", "BTN HINT").AddComponent<tk2dSlicedSprite>();
			// Toggle returns the base type, hence the cast back to the control type this field
			// holds.
			menu.toggleAutoNotes = (tk2dUIToggleControl)Toggle<tk2dUIToggleControl>(menu.transIngameGameplayMenu, "toggleAutoNotes", 0, 80, menu, "ButtonToggleAutonotes");
			// The label is added here instead of through Toggle's labelId, so it can be kept and
			// set as the toggle's description text.
			menu.textToggleAutoNotes = Text(menu.toggleAutoNotes.transform, "Label", -200, 0, "BTN AUTO NOTES");
			menu.toggleAutoNotes.descriptionTextMesh = menu.textToggleAutoNotes;
			Button(menu.transIngameGameplayMenu, "Fill Notes", 0, 10, menu, "ButtonFillNotesOnce", "BTN FILL NOTES");
			Button(menu.transIngameGameplayMenu, "Clear Notes", 0, -60, menu, "ButtonClearAllNotes", "BTN CLEAR NOTES");
			Button(menu.transIngameGameplayMenu, "Help", 0, -200, menu, "ButtonHelp", "BTN HELP");
			Button(menu.transIngameGameplayMenu, "Close", 0, -270, menu, "ButtonCloseIngameGameplayMenu", "BTN CLOSE");

			// The window shown on a win
			menu.transPuzzleWonMessage = Node("Puzzle Won", screen, 0, 0, false).transform;
			menu.spriteWinBackgroundBlack = Sprite<tk2dSlicedSprite>(menu.transPuzzleWonMessage, "Win Background", 0, 0);
			menu.transPuzzleWonMessageContents = Node("Contents", menu.transPuzzleWonMessage).transform;
			Transform won = menu.transPuzzleWonMessageContents;
			menu.textHeading = Text(won, "Heading", 0, 200);
			menu.textWinTime = Text(won, "Win Time", 0, 120);
			menu.spriteStar1 = Sprite<tk2dSprite>(won, "Star 1", -60, 40, false, ui, "Star Off");
			menu.spriteStar2 = Sprite<tk2dSprite>(won, "Star 2", 60, 40, false, ui, "Star Off");
			menu.spriteStar1_2 = Sprite<tk2dSprite>(won, "Star 1 Won", -60, 40, false, ui, "Star");
			menu.spriteStar2_2 = Sprite<tk2dSprite>(won, "Star 2 Won", 60, 40, false, ui, "Star");
			menu.spriteButtonNextLevel = Button(won, "Next Level", 0, -60, menu, "ButtonWonNextLevel", "BTN NEXT").AddComponent<tk2dSlicedSprite>();
			menu.spriteButtonReplayLevel = Button(won, "Replay", 0, -140, menu, "ButtonWonReplayLevel", "BTN REPLAY").AddComponent<tk2dSlicedSprite>();
			menu.spriteButtonMainMenu = Button(won, "Main Menu", 0, -220, menu, "ButtonWonMainMenu", "BTN MAIN MENU").AddComponent<tk2dSlicedSprite>();

			// The killer combinations window, spawned from its pool
			GameObject window = Asset("Combinations");
			CombinationWindowBehavior combinations = window.AddComponent<CombinationWindowBehavior>();
			combinations.spriteBackground = window.AddComponent<tk2dSlicedSprite>();
			combinations.textCombinations = Text(window.transform, "Combinations", -120, -30);
			BoxCollider collider = window.AddComponent<BoxCollider>();
			// A 200 by 200 box centred at (-100,-100) covers x -200 to 0 and y -200 to 0 from the
			// window's origin. The Close button at (-20,-20) lies inside its top-right corner.
			collider.center = new Vector3(-100, -100, 0);
			collider.size = new Vector3(200, 200, 1);
			window.layer = Globals.UNITY_LAYER_GUI;
			Button(window.transform, "Close", -20, -20, combinations, "ButtonCloseCombinationWindow");
			menu.prefabCombinationWindow = window.transform;
			Pool("Combinations");

			// This second message box also puts its buttons at the front of Program.Buttons,
			// because of the MessageBoxBehaviour above them.
			menu.mbQuickHelp = MessageBox(screen, "Quick Help");
		}

		// A board's stretch helper: its background, its border lines and the holder of its cell tiles.
		static HelperBoardStretch Stretch(Transform puzzle, float backgroundY, int borders, GameBehavior game, GameObject tile)
		{
			// The helper sits on the puzzle object itself and points its number and note parents
			// at the board-shared objects the GameBehavior holds.
			HelperBoardStretch stretch = puzzle.gameObject.AddComponent<HelperBoardStretch>();
			stretch.transPuzzle = puzzle;
			stretch.spriteBackground = Sprite<tk2dTiledSprite>(puzzle, "Background", 0, backgroundY);
			stretch.transBorders = Node("Borders", puzzle).transform;
			// Makes the requested number of border sprites, all at the puzzle's origin.
			stretch.spriteBorders = Enumerable.Range(0, borders).Select(i => Sprite<tk2dTiledSprite>(stretch.transBorders, "Border", 0, 0)).ToArray();
			stretch.transKillerBackground = Node("Cell Tiles", puzzle).transform;
			stretch.transNumbers = game.transNumbersObject;
			stretch.transMarkups = game.transMarkups;
			stretch.prefabKillerTile = tile.transform;
			return stretch;
		}
	}
}
