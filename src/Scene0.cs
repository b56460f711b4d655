/*
 * Builds the whole of scene 0 in code and registers a factory for every path that Resources.Load
 * is asked for. Build makes the Game, DebugCanvas and UIRoot trees while their roots are inactive,
 * sets every cross reference and click handler, then activates the roots and opens the main
 * screen. The factories follow the same pattern through New, Wired, Prefab and Children: create
 * inactive, add scripts, fill fields, run Link to disable tweens and hook their finish callbacks,
 * and only then activate. Setup methods reparent a script's widgets into the containers its code
 * shows and hides.
 */
using UnityEngine;
using System;
using System.Reflection;

/// <summary>
/// Scene 0, written as code: creates the game's objects, links them as the scene did, and
/// registers the prefabs that Resources.Load asks for. Widgets that a script needs but the
/// scene does not name are made by the engine when the script is added.
/// </summary>
public static class Scene0
{
	// Tween fields whose finishing calls a method of the same script, as the prefabs linked them.
	static readonly string[][] sTweenLinks =
	{
		new[] { "m_ClosingTween", "CloseTweenDone", "TweenDone" },
		new[] { "m_FadeOutTween", "GoToNextScreen", "ScreenClosed", "FadeoutDone", "FadeOutDone" },
		new[] { "m_FadeInTween", "FadeinDone" },
		new[] { "m_FadeOut", "RemoveArrow" },
		new[] { "m_CenterOnScreenTween", "OpenTweensFinished" },
		new[] { "m_SaleScaleTween", "AmountUpdateTweenDone" },
	};

	/// <summary>
	/// The twelve map buttons, made under the map texture in this order. Each enum name also names
	/// its object and its localization key, and gives its "_Normal" sprite, e.g. "Farm_Normal".
	/// </summary>
	static readonly Database.LocationTypes[] sMapLocations =
	{
		Database.LocationTypes.City, Database.LocationTypes.Castle, Database.LocationTypes.Princess, Database.LocationTypes.Homestead,
		Database.LocationTypes.Lumberyard, Database.LocationTypes.Farm, Database.LocationTypes.Mine, Database.LocationTypes.Quarry,
		Database.LocationTypes.Furnace, Database.LocationTypes.Blacksmith, Database.LocationTypes.Workshop, Database.LocationTypes.Jeweler
	};

	public static void Build()
	{
		// Prefabs are registered before anything loads them; the SwitchToScreen call at the end
		// already asks for Screens/Main.
		RegisterPrefabs();
		PaymentSystem.purchaseCompleted = Gameplay.OnAdFreeBoostsPurchased;

		// Game stays inactive until the end, so Gameplay and the scripts below are fully wired
		// before any of them wakes.
		GameObject game = New("Game", null);
		Gameplay gameplay = game.AddComponent<Gameplay>();
		game.AddComponent<TipsManagement>();
		gameplay.m_DailyPunchCard = game.AddComponent<DailyPunchCard>();
		gameplay.m_BoostsAndUpgrades = game.AddComponent<BoostManagement>();
		gameplay.m_PrincessAnimator = New("Princess", game.transform).AddComponent<Animator>();
		// Both animators sit on the same Princess object.
		gameplay.m_PrincessScaleAnimator = gameplay.m_PrincessAnimator.gameObject.AddComponent<Animator>();
		gameplay.m_Homestead = New("Homestead", game.transform).AddComponent<Homestead>();
		GameObject levels = New("Levels", gameplay.m_Homestead.transform);
		// Five homestead levels, Level1 to Level5 under Levels, each with a BuildFX particle
		// system as its child.
		gameplay.m_Homestead.m_Levels = new GameObject[5];
		for (int i = 0; i < gameplay.m_Homestead.m_Levels.Length; i++)
		{
			gameplay.m_Homestead.m_Levels[i] = New("Level" + (i + 1), levels.transform);
			New("BuildFX", gameplay.m_Homestead.m_Levels[i].transform).AddComponent<ParticleSystem>();
		}

		GameObject debugCanvas = New("DebugCanvas", null);
		GameObject debugPanel = New("DebugPanel", debugCanvas.transform);
		gameplay.DebugLabel = New("DebugLabel", debugPanel.transform).AddComponent<UnityEngine.UI.Text>();
		gameplay.DebugLabel_Full = New("DebugLabel_Full", debugPanel.transform).AddComponent<UnityEngine.UI.Text>();
		// The debug panel starts hidden; its two Text components show only once something turns it
		// on.
		debugPanel.SetActive(false);

		GameObject root = New("UIRoot", null);
		root.AddComponent<UIRoot>();
		// ScreenSystem wakes, and sets its Instance, only when UIRoot is activated near the end,
		// which is why SwitchToScreen is called after that.
		ScreenSystem screens = New("ScreenSystem", root.transform).AddComponent<ScreenSystem>();
		// m_TimeCatchupScreen already exists, made when the script was added, so its label only
		// needs its localization key.
		screens.m_TimeCatchupScreen.gameObject.AddComponent<UILocalize>().key = "TimeCatchup";

		GameWorld world = New("GameWorld", root.transform).AddComponent<GameWorld>();
		// The map nests as container, scroll view, map texture; the location buttons go under the
		// texture, inside the scroll view.
		world.m_MapScrollView.transform.SetParent(world.m_Container.transform, false);
		world.m_MapTexture.transform.SetParent(world.m_MapScrollView.transform, false);
		world.m_MapScrollView.gameObject.AddComponent<UICenterOnChild>();
		// Link runs before the location buttons exist; each button links itself in
		// AddLocationButton.
		Link(world.gameObject);
		foreach (Database.LocationTypes location in sMapLocations)
			AddLocationButton(world.m_MapTexture.transform, location);

		// One boost indicator and one scale tween per boost slot, named BoostIndicator0,
		// BoostIndicator1 and so on.
		screens.m_TopMenu = Wired("TopMenu", root.transform, typeof(TopMenu)).GetComponent<TopMenu>();
		screens.m_TopMenu.m_BoostIndicators = Children<UISprite>(screens.m_TopMenu, "BoostIndicator", BoostManagement.kSlotCount);
		screens.m_TopMenu.m_BoostScaleTweens = Children<TweenScale>(screens.m_TopMenu, "BoostScaleTween", BoostManagement.kSlotCount);
		screens.m_BottomMenu = Wired("BottomMenu", root.transform, typeof(BottomMenu)).GetComponent<BottomMenu>();

		gameplay.m_OptionsMenu = Wired("OptionsMenu", root.transform, typeof(OptionsMenu)).GetComponent<OptionsMenu>();
		// The two language buttons share toggle group 1, so selecting one clears the other. A
		// click first calls OnLanguageButton with the button's language, then the broadcast added
		// next, in that order.
		foreach (LanguageButton.ELanguage language in new[] { LanguageButton.ELanguage.English, LanguageButton.ELanguage.German })
		{
			GameObject button = New("Language_" + language, gameplay.m_OptionsMenu.m_LanguageButtonContainer.transform);
			button.AddComponent<UIWidget>();
			button.AddComponent<LanguageButton>().m_Language = language;
			button.AddComponent<UIToggle>().group = 1;
			OnClick(button, gameplay.m_OptionsMenu, "OnLanguageButton", language);
			// The screens and menus outside the options menu relabel themselves too
			EventDelegate.Add(button.GetComponent<UIButton>().onClick, () => root.BroadcastMessage("OnLanguageChanged", SendMessageOptions.DontRequireReceiver));
		}
		OptionsMenu options = gameplay.m_OptionsMenu;
		// The four option toggles call their handlers whenever their value changes.
		EventDelegate.Add(options.m_MusicEnabled.onChange, options.ToggleMusic);
		EventDelegate.Add(options.m_SFXEnabled.onChange, options.ToggleSFX);
		EventDelegate.Add(options.m_NotificationsEnabled.onChange, options.ToggleNotifications);
		EventDelegate.Add(options.m_AccesibilityEnabled.onChange, options.ToggleAccessibility);
		// The options menu starts hidden; ShowOptionsMenu turns it on.
		options.gameObject.SetActive(false);
		GameAudio.m_Music = New("Music", game.transform).AddComponent<AudioSource>();

		// Activation order is Game, then UIRoot with ScreenSystem and the menus, then the debug
		// canvas; the scripts added above wake here.
		game.SetActive(true);
		root.SetActive(true);
		debugCanvas.SetActive(true);

		// Loads the Screens/Main prefab registered above and makes it the current screen.
		ScreenSystem.SwitchToScreen(ScreenSystem.ScreenId.Main);
	}

	static void AddLocationButton(Transform map, Database.LocationTypes location)
	{
		// The button's widgets exist once the script is added. Here they get the location's
		// sprite, localized name, an accessibility element and a status icon sprite, and the buy
		// and enter buttons are wired to the script's handlers.
		LocationButton button = New(location.ToString(), map).AddComponent<LocationButton>();
		button.m_Location = location;
		button.m_LocationTexture.spriteName = location + "_Normal";
		button.m_LocationName.gameObject.AddComponent<UILocalize>().key = location.ToString();
		button.m_BuyLocationButton.gameObject.AddComponent<UAP_BaseElement>();
		button.m_StatusIcon.AddComponent<UISprite>().spriteName = "map_altert";
		EventDelegate.Add(button.m_BuyLocationButton.onClick, button.OnBuyLocation);
		EventDelegate.Add(button.m_EnterLocationButton.onClick, button.OnEnterLocation);
		Link(button.gameObject);
	}

	//-------------------------------------------------
	// Prefabs

	static void RegisterPrefabs()
	{
		// Maps each path that game code passes to Resources.Load to the factory that builds it.
		// Most factories are Wired: one object, named as the prefab, carrying one script.
		Resources.Register("Game/Database", () => Wired("Database", null, typeof(Database)));
		Resources.Register("Game/InternetReachability", () => Wired("InternetReachability", null, typeof(InternetReachabilityVerifier)));
		Resources.Register("Game/Location", () => Wired("Location", null, typeof(Location)));
		// The unlock effect carries two components, added in this order.
		Resources.Register("Particles/BuildingUnlockFX", () => Wired("BuildingUnlockFX", null, typeof(RenderQueueModifier), typeof(ParticleSystem)));
		Resources.Register("UIElements/TreasureChest", TreasureChestPrefab);
		Resources.Register("UIElements/RewardPopup2D", () => Popup("RewardPopup2D"));
		Resources.Register("UIElements/TreasureChestRewardPopup2D", () => Popup("TreasureChestRewardPopup2D"));
		Resources.Register("UIElements/MarketProductButton", () => Prefab<MarketProductButton>(SetUpMarketProductButton));
		Resources.Register("UIElements/QuestButton", () => Wired("QuestButton", null, typeof(QuestButton)));
		Resources.Register("UIElements/UpgradeButton", () => Wired("UpgradeButton", null, typeof(UpgradeButton)));
		Resources.Register("UIElements/RestartListEntry", () => Wired("RestartListEntry", null, typeof(RestartListEntry)));

		Resources.Register("Screens/Main", () => Wired("MainMenu", null, typeof(MainMenuScreen)));
		Resources.Register("Screens/MapView", () => Wired("MapView", null, typeof(MapViewScreen)));
		Resources.Register("Screens/Location", () => Wired("LocationScreen", null, typeof(LocationScreen)));
		Resources.Register("Screens/Market", () => Wired("MarketScreen", null, typeof(MarketScreen)));
		Resources.Register("Screens/Quests", () => Prefab<QuestsScreen>(SetUpQuestsScreen));
		Resources.Register("Screens/Boosts", () => Wired("BoostsScreen", null, typeof(BoostsScreen)));
		Resources.Register("Screens/Upgrades", () => Wired("UpgradesScreen", null, typeof(UpgradesScreen)));
		Resources.Register("Screens/Princess", () => Wired("PrincessScreen", null, typeof(PrincessScreen)));
		Resources.Register("Screens/Homestead", () => Wired("HomesteadScreen", null, typeof(HomesteadScreen)));
		Resources.Register("Screens/RestartRewards", () => Prefab<RestartRewardsScreen>(SetUpRestartRewardsScreen));
		Resources.Register("Screens/MoreGames", () => Wired("MoreGamesScreen", null, typeof(MoreGamesScreen)));

		Resources.Register("Windows/BuyLocationWindow", () => Prefab<BuyLocationWindow>(SetUpBuyLocationWindow));
		foreach (Type window in new[] { typeof(ConfirmationWindow), typeof(ExtendStorageWindow),
			typeof(DebugWindow), typeof(QuestInfoWindow), typeof(BoostInfoWindow) })
		{
			// Each lambda captures its own type, so "Windows/QuestInfoWindow" builds a
			// QuestInfoWindow.
			Type type = window;
			Resources.Register("Windows/" + type.Name, () => Wired(type.Name, null, type));
		}
		// Tutorial and help pages take their localization keys from field names; see Pages.
		Resources.Register("Windows/TutorialWindow", () => Pages(typeof(TutorialWindow), "m_Tut_", "Tut_"));
		Resources.Register("Windows/HelpWindow", () => Pages(typeof(HelpWindow), "m_Content_", "Help_"));
		Resources.Register("Windows/BuildingInfoWindow", () => Prefab<BuildingInfoWindow>(SetUpBuildingInfoWindow));
		Resources.Register("Windows/RefreshAllInfoWindow", () => Prefab<RefreshAllInfoWindow>(window => Text(window.transform, "InfoLabel", "RefreshAll_Info")));
		Resources.Register("Windows/RateAppWindow", () => Prefab<RateAppWindow>(window => Text(window.transform, "m_Text", "RateApp_Text")));
		Resources.Register("Windows/HelpArrow", HelpArrowPrefab);
		Resources.Register("Windows/ResetGameWindow", () => Prefab<ResetGameWindow>(SetUpResetGameWindow));
		Resources.Register("Windows/BoostConfirmationWindow", () => Prefab<BoostConfirmationWindow>(SetUpBoostConfirmationWindow));
	}

	// Each content page holds its text and stays hidden until Init turns it on.
	static GameObject Pages(Type type, string field, string key)
	{
		// Every public field whose name starts with the prefix must hold a GameObject. The rest of
		// the name completes the key, so a field m_Content_X gets a "Text" label with key
		// "Help_X". Fields are read from the first MonoBehaviour on the object, which is the only
		// one Wired added.
		GameObject go = Wired(type.Name, null, type);
		foreach (FieldInfo page in type.GetFields())
			if (page.Name.StartsWith(field))
			{
				GameObject content = (GameObject)page.GetValue(go.GetComponent<MonoBehaviour>());
				Text(content.transform, "Text", key + page.Name.Substring(field.Length));
				content.SetActive(false);
			}
		return go;
	}

	static void SetUpQuestsScreen(QuestsScreen screen)
	{
		// One boost button per slot; the first is also stored as m_ArrowTarget_FirstBoostButton.
		screen.m_BoostButtons = Children<BoostButton>(screen, "BoostButton", BoostManagement.kSlotCount);
		screen.m_ArrowTarget_FirstBoostButton = screen.m_BoostButtons[0].transform;
		// Each slot: a padlock when locked, a free sign when open, the countdown while a boost runs.
		foreach (BoostButton button in screen.m_BoostButtons)
		{
			button.m_DisabledLayer.AddComponent<UISprite>().spriteName = "icon_padlock";
			button.m_EnabledLayer.AddComponent<UISprite>().spriteName = "rewards";
			// The duration bar and label move under the active layer, so they are hidden whenever
			// that layer is.
			button.m_RemainingDurationBar.transform.SetParent(button.m_ActiveLayer.transform, false);
			button.m_RemainingDurationLabel.transform.SetParent(button.m_ActiveLayer.transform, false);
		}
	}

	static void SetUpResetGameWindow(ResetGameWindow window)
	{
		// The entry made with the script is destroyed and replaced by the registered
		// RestartListEntry prefab.
		UnityEngine.Object.Destroy(window.m_RestartListEntry);
		window.m_RestartListEntry = Resources.Load("UIElements/RestartListEntry") as GameObject;
		window.m_NoRewardsLabel.gameObject.AddComponent<UILocalize>().key = "Restart_NoRewards";
	}

	// Each store's price sits on its purchase button. The offer is set as the window is made, so that
	// the window's own "no internet" text can replace it when it starts.
	static void SetUpBoostConfirmationWindow(BoostConfirmationWindow window)
	{
		window.m_TextLabelHeader1.gameObject.AddComponent<UILocalize>().key = "BoostConfirmation_Header";
		// Localization.Get reads this text once, in the current language; unlike the header, it
		// has no UILocalize to update it.
		window.m_TextLabel.text = Localization.Get("BoostConfirmation_Text");
		window.m_PriceLabel_Android.transform.SetParent(window.m_Android_PurchaseButton.transform, false);
		window.m_PriceLabel_iOS.transform.SetParent(window.m_iOS_PurchaseButton.transform, false);
	}

	// The OK button waits, hidden in its container, until the rewards have been shown.
	static void SetUpRestartRewardsScreen(RestartRewardsScreen screen)
	{
		screen.m_OkButton.transform.SetParent(screen.m_OKButtonContainer.transform, false);
		Text(screen.m_OkButton.transform, "Label", "OK");
		screen.m_OKButtonContainer.SetActive(false);
	}

	static void SetUpBuyLocationWindow(BuyLocationWindow window)
	{
		// Four access elements, Product_Access0 to Product_Access3.
		window.m_Products = Children<UAP_BaseElement>(window, "Product_Access", 4);
	}

	static GameObject HelpArrowPrefab()
	{
		GameObject go = Wired("HelpArrow", null, typeof(UIWidget), typeof(HelpArrow));
		// The arrow's sprite is set after Wired has built and activated the object.
		go.GetComponent<HelpArrow>().m_Arrow.gameObject.AddComponent<UISprite>().spriteName = "help_arrow";
		return go;
	}

	// The closed and the opened chest, each a sprite that shows which one is up.
	static GameObject TreasureChestPrefab()
	{
		TreasureChest chest = Wired("TreasureChest", null, typeof(UISprite), typeof(TreasureChest)).GetComponent<TreasureChest>();
		chest.m_ClosedChest.AddComponent<UISprite>().spriteName = "chest_closed";
		chest.m_OpenedChest.AddComponent<UISprite>().spriteName = "chest_open";
		return chest.gameObject;
	}

	static GameObject Popup(string name)
	{
		// Unlike the other factories, a popup has no script and is not linked: it is just a Label
		// with an accessibility element under it, activated at once.
		GameObject popup = New(name, null);
		UILabel label = New("Label", popup.transform).AddComponent<UILabel>();
		New("Access", label.transform).AddComponent<UAP_BaseElement>();
		popup.SetActive(true);
		return popup;
	}

	static void SetUpMarketProductButton(MarketProductButton button)
	{
		button.m_SliderThumb.gameObject.AddComponent<BoxCollider>();
		button.m_SliderThumb.gameObject.AddComponent<UIWidget>();
		button.m_SaleSlider.gameObject.AddComponent<UIWidget>();
		// Four sell buttons and four matching access elements, SellButton0 to SellButton3 and
		// SellButton_Access0 to SellButton_Access3.
		button.m_SellButtons = Children<UIButton>(button, "SellButton", 4);
		button.m_SellButtons_Access = Children<UAP_BaseElement>(button, "SellButton_Access", 4);
		// As Init labels them: 0 sells all, 1 fifty, 2 ten, 3 one (the int is passed but unused).
		EventDelegate.Add(button.m_SellButtons[0].onClick, button.OnSellAll);
		OnClick(button.m_SellButtons[1].gameObject, button, "OnSellFifty", 50);
		OnClick(button.m_SellButtons[2].gameObject, button, "OnSellTen", 10);
		OnClick(button.m_SellButtons[3].gameObject, button, "OnSellOne", 1);
		EventDelegate.Add(button.m_SaleSlider.onChange, button.SliderMoved);
	}

	static void SetUpBuildingInfoWindow(BuildingInfoWindow window)
	{
		// The four product buttons share toggle group 2, so one product is selected at a time.
		window.m_Product_1 = ProductButton(window, 1);
		window.m_Product_2 = ProductButton(window, 2);
		window.m_Product_3 = ProductButton(window, 3);
		window.m_Product_4 = ProductButton(window, 4);
		window.m_Products_Access = Children<UAP_BaseElement>(window, "Product_Access", 4);
		window.m_Container_2Ingredient_Product_Access = Children<UAP_BaseElement>(window, "Ingredient2_Access", 2);
		window.m_Container_3Ingredient_Product_Access = Children<UAP_BaseElement>(window, "Ingredient3_Access", 3);
		// Each ingredient icon sits in its container next to its count label.
		Ingredient(window.m_Container_1Ingredient, window.m_Container_1Ingredient_I1);
		Ingredient(window.m_Container_2Ingredients, window.m_Container_2Ingredients_I1);
		Ingredient(window.m_Container_2Ingredients, window.m_Container_2Ingredients_I2);
		Ingredient(window.m_Container_3Ingredients, window.m_Container_3Ingredients_I1);
		Ingredient(window.m_Container_3Ingredients, window.m_Container_3Ingredients_I2);
		Ingredient(window.m_Container_3Ingredients, window.m_Container_3Ingredients_I3);
		// Labels and icons sit in the parts that the window shows and hides.
		window.m_Container_0Ingredient_Product.transform.SetParent(window.m_Container_0Ingredient.transform, false);
		window.m_Container_1Ingredient_Product.transform.SetParent(window.m_Container_1Ingredient.transform, false);
		window.m_Container_2Ingredients_Product.transform.SetParent(window.m_Container_2Ingredients.transform, false);
		window.m_Container_3Ingredients_Product.transform.SetParent(window.m_Container_3Ingredients.transform, false);
		window.m_ProductSalesPrice.transform.SetParent(window.m_SalePriceInlay, false);
		window.m_ProductProductionTime.transform.SetParent(window.m_ProductionTimeInlay, false);
		window.m_UnlockPrice.transform.SetParent(window.m_UnlockInlay.transform, false);
		window.m_AutomationPrice.transform.SetParent(window.m_AutomationButton.transform, false);
	}

	static BuildingProductButton ProductButton(BuildingInfoWindow window, int index)
	{
		// The object is named Product_1 to Product_4 by index; the UIButton is added before the
		// script so that its click can call ProductButtonClicked.
		GameObject go = New("Product_" + index, window.transform);
		go.AddComponent<UIToggle>().group = 2;
		go.AddComponent<UIButton>();
		BuildingProductButton button = go.AddComponent<BuildingProductButton>();
		EventDelegate.Add(go.GetComponent<UIButton>().onClick, button.ProductButtonClicked);
		return button;
	}

	static void Ingredient(GameObject container, UISprite icon)
	{
		// The holder takes the icon's name, the icon moves under it, and a sibling "Count" label
		// is added, giving container/Name/Name for the icon and container/Name/Count for its
		// label.
		GameObject holder = New(icon.name, container.transform);
		icon.transform.SetParent(holder.transform, false);
		New("Count", holder.transform).AddComponent<UILabel>();
	}

	//-------------------------------------------------
	// Building blocks

	// A new object; a root stays inactive until its builder has linked it.
	static GameObject New(string name, Transform parent)
	{
		// Passing false to SetParent keeps the new object's local position, rotation and scale
		// instead of its world ones; a child then follows its parent's active state.
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		else
			go.SetActive(false);
		return go;
	}

	// A prefab of one script, set up before it wakes.
	static GameObject Prefab<T>(Action<T> setup) where T : MonoBehaviour
	{
		// The object is named after the script type, so Prefab<QuestsScreen> makes "QuestsScreen".
		// Setup fills the fields while the object is inactive, then Link runs, then the object is
		// activated.
		GameObject go = New(typeof(T).Name, null);
		setup(go.AddComponent<T>());
		Link(go);
		go.SetActive(true);
		return go;
	}

	// A label that shows the text of a localization key.
	static void Text(Transform parent, string name, string key)
	{
		New(name, parent).AddComponent<UILabel>().gameObject.AddComponent<UILocalize>().key = key;
	}

	static GameObject Wired(string name, Transform parent, params Type[] components)
	{
		// Components are added in the given order, then linked and activated; with a parent, the
		// object follows that parent's active state.
		GameObject go = New(name, parent);
		foreach (Type type in components)
			go.AddComponent(type);
		Link(go);
		go.SetActive(true);
		return go;
	}

	static T[] Children<T>(Component owner, string name, int count) where T : Component
	{
		T[] children = new T[count];
		for (int i = 0; i < count; i++)
		{
			// Made with new GameObject rather than New because each gets a parent right away;
			// named by name plus index, e.g. "SellButton0". Each is linked on its own, and Link's
			// duplicate check stops a later Link over the owner from hooking the same method
			// twice.
			GameObject child = new GameObject(name + i);
			child.transform.SetParent(owner.transform, false);
			children[i] = child.AddComponent<T>();
			Link(child);
		}
		return children;
	}

	static void OnClick(GameObject go, MonoBehaviour target, string method, object argument)
	{
		// An existing UIButton is reused, so several calls add several handlers to one button.
		UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
		EventDelegate call = new EventDelegate(target, method);
		// The single parameter carries the argument, e.g. 50 for OnSellFifty.
		call.parameters = new[] { new EventDelegate.Parameter { value = argument } };
		button.onClick.Add(call);
	}

	// Tweens rest until a script plays them, and their finishing calls the linked method.
	static void Link(GameObject go)
	{
		// Passing true includes tweens in inactive children as well.
		foreach (UITweener tween in go.GetComponentsInChildren<UITweener>(true))
			tween.enabled = false;

		foreach (MonoBehaviour script in go.GetComponentsInChildren<MonoBehaviour>(true))
			foreach (string[] link in sTweenLinks)
			{
				// Only public fields are found by name; if the field is missing or does not hold a
				// tween, that link is skipped.
				FieldInfo field = script.GetType().GetField(link[0]);
				UITweener tween = field == null ? null : field.GetValue(script) as UITweener;
				if (tween == null)
					continue;
				// The first name that the script defines as a public method with no parameters
				// wins. A script with ScreenClosed but no GoToNextScreen gets ScreenClosed for its
				// m_FadeOutTween.
				string method = Array.Find(link, name => script.GetType().GetMethod(name, Type.EmptyTypes) != null);
				// Link can run more than once over the same object, as when Prefab links a tree
				// whose Children were already linked, so a call that already exists is not added
				// again.
				if (method != null && !tween.onFinished.Exists(call => call.target == script && call.methodName == method))
					tween.onFinished.Add(new EventDelegate(script, method));
			}
	}
}
