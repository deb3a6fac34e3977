// The example that does Unity's part: it builds the two scenes and their prefabs, runs frames,
// prints the screen as text and turns typed commands into mouse clicks and drags.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Play {
	/// <summary>
	/// Canvas size; Canvas() centres its root at (W/2, H/2) with this size, so its rect spans 0..W
	/// by 0..H and Visible counts anything centred outside it as off screen.
	/// </summary>
	const float W = 1800, H = 1000;

	public static void Main() {
		Start();
		Console.WriteLine(Screen());
		for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";) {
			string error = Do(line.Trim());
			Console.WriteLine(error ?? Screen());
		}
	}

	// Loads the intro and lets it settle.
	public static void Start() {
		// Cleared so a second Start does not append another pair; the list index is the build
		// index SceneManager.LoadScene takes, so 0 builds the intro and 1 the game.
		Runtime.scenes.Clear();
		Runtime.scenes.Add(Intro);
		Runtime.scenes.Add(Game);
		Runtime.Load(0);
		Settle();
	}

	// Runs one command and lets time pass; returns a line saying what is wrong, or null.
	public static string Do(string command) {
		if (command == "wait") {
			for (int i = 0; i < 60; i++) Runtime.Frame();
		} else if (command.StartsWith("click ")) {
			Vector3? p = Find(command.Substring(6));
			if (p == null) return "No visible text: " + command.Substring(6);
			Runtime.Click(p.Value);
		} else if (command.StartsWith("drag ") && command.Contains(" > ")) {
			// "drag Hand > Goblin" splits into "Hand" and "Goblin"; any parts after the second are
			// ignored.
			string[] texts = command.Substring(5).Split(" > ");
			Vector3? from = Find(texts[0]), to = Find(texts[1]);
			if (from == null || to == null) return "No visible text: " + (from == null ? texts[0] : texts[1]);
			Runtime.Drag(from.Value, to.Value);
		} else {
			return "Unknown command: " + command;
		}
		// Only successful commands let time pass, so the printed screen shows the game after it
		// has reacted to the command.
		Settle();
		return null;
	}

	// At least two seconds, then until no coroutine has been pending for three frames, at most 60 seconds.
	static void Settle() {
		// quiet counts consecutive frames with no coroutine or scene load pending; e.g. busy for
		// the first 200 frames, then idle: quiet reaches 3 on frame 203 and the loop ends.
		for (int n = 0, quiet = 0; n < 3600 && (n < 120 || quiet < 3); n++) {
			Runtime.Frame();
			quiet = Runtime.Busy ? 0 : quiet + 1;
		}
	}

	/// <summary>
	/// Besides the inactive objects Walk already skips, this leaves out of Find and Screen any
	/// object with no Canvas above it or whose centre lies outside its canvas rect.
	/// </summary>
	static bool Visible(GameObject g) {
		Canvas c = Runtime.CanvasOf(g);
		return c != null && ((RectTransform)c.transform).Holds(g.transform.position);
	}

	// "TEXT" or "TEXT#2" for its second visible match.
	static Vector3? Find(string text) {
		// "Hand#2" gives text "Hand" and n = 2; hash > 0 keeps a text that starts with '#' whole,
		// with n left at 1.
		int n = 1, hash = text.LastIndexOf('#');
		if (hash > 0 && int.TryParse(text.Substring(hash + 1), out n)) text = text.Substring(0, hash);
		var matches = Runtime.Walk().Select(w => w.Item1).Where(g => g.GetComponent<Text>()?.text == text && Visible(g)).ToList();
		// An n outside 1..matches.Count gives null, e.g. "Hand#3" with only two visible Hands.
		return n >= 1 && n <= matches.Count ? matches[n - 1].transform.position : null;
	}

	// A line per visible Image with the texts below it (down to the next Image); a text with no Image above it has its own.
	public static string Screen() {
		var lines = new List<string>();
		foreach (var (g, depth) in Runtime.Walk()) {
			if (!Visible(g)) continue;
			// Two spaces per Image ancestor: a monster under the Monster Container, which has an
			// Image, is indented two spaces, while a card in the Player Hand, which has none, is
			// not indented.
			int images = 0;
			for (Transform t = g.transform.parent; t != null; t = t.parent) images += t.GetComponent<Image>() != null ? 1 : 0;
			var texts = new List<string>();
			// An Image line joins its own text and the texts below it with " | ", e.g. a card
			// gives its non-empty Title, Description, Type, Quick, Stat Text and Energy Text.
			if (g.GetComponent<Image>() != null) {
				Texts(g.transform, texts);
			} else if (g.GetComponent<Text>() is Text text && images == 0 && text.text != "") {
				texts.Add(text.text);
			}
			// An Image with no text below it, such as a deck whose cards are all hidden, adds no
			// line.
			if (texts.Count > 0) lines.Add(new string(' ', 2 * images) + string.Join(" | ", texts));
		}
		return string.Join("\n", lines) + "\n";
	}

	/// <summary>
	/// Depth first in child order; activeSelf suffices because t was reached through active
	/// objects, and a child Image stops the descent because it gets its own line.
	/// </summary>
	static void Texts(Transform t, List<string> texts) {
		if (t.GetComponent<Text>() is Text text && text.text != "" && Visible(t.gameObject)) texts.Add(text.text);
		for (int i = 0; i < t.childCount; i++) {
			Transform c = t.GetChild(i);
			if (c.gameObject.activeSelf && c.GetComponent<Image>() == null) Texts(c, texts);
		}
	}

	// Scene building

	static RectTransform Box(string name, Transform parent, float x, float y, float w, float h, bool image = false) {
		var g = new GameObject(name);
		var t = (RectTransform)g.transform;
		if (parent != null) t.SetParent(parent);
		// Set after SetParent, which keeps the world position, so x and y end up relative to the
		// parent: a Label at (0, 70) on a card sits 70 above the card's centre.
		t.localPosition = new Vector3(x, y);
		t.sizeDelta = new Vector2(w, h);
		if (image) g.AddComponent<Image>();
		return t;
	}

	static T Add<T>(Transform t) where T : Component, new() {
		return t.gameObject.AddComponent<T>();
	}

	static Text Label(string name, Transform parent, float x, float y, string text = "", float w = 110) {
		Text label = Add<Text>(Box(name, parent, x, y, w, 20));
		label.text = text;
		return label;
	}

	/// <summary>
	/// E.g. a 1000-wide row with spacing 20 gets padding.left 20, so HorizontalLayoutGroup.Layout
	/// centres 200-wide children at -380, -160, 60 and so on.
	/// </summary>
	static HorizontalLayoutGroup Row(Transform t, float spacing) {
		var row = Add<HorizontalLayoutGroup>(t);
		row.spacing = spacing;
		row.padding.left = row.padding.right = (int)spacing;
		return row;
	}

	static GameObject Panel(string name, Transform parent, float x, float y, float w, float h, string text) {
		RectTransform panel = Box(name, parent, x, y, w, h, true);
		if (text != "") Label("Text", panel, 0, 0, text, w - 20);
		panel.gameObject.SetActive(false);
		return panel.gameObject;
	}

	static Transform Canvas() {
		// Inactive while the scene is built, so AddComponent runs no OnEnable yet; activating it
		// later makes Runtime.Enabled call OnEnable across the finished subtree.
		RectTransform canvas = Box("Canvas", null, W / 2, H / 2, W, H);
		Add<Canvas>(canvas);
		canvas.gameObject.SetActive(false);
		return canvas;
	}

	static void Intro() {
		Transform canvas = Canvas();
		Add<BouncyText>(Label("Click To Start", canvas, 0, 0, "Click to start", 200).transform);
		// The overlay follows the label in Walk, so Runtime.Hits lists it first; neither has a
		// Button, so clicking the start text invokes nothing and only sets the mouse-up flag for
		// the next frame.
		RectTransform overlay = Box("Overlay", canvas, 0, 0, W, H, true);
		Add<CanvasGroup>(overlay);
		Add<IntroTransition>(overlay);
		canvas.gameObject.SetActive(true);
	}

	static void Game() {
		// The Game root stays inactive until the end, so no OnEnable runs before the prefab and
		// object fields below are filled in.
		Transform game = Box("Game", null, 0, 0, 0, 0);
		game.gameObject.SetActive(false);
		var utilities = Add<Utilities>(Box("Utilities", game, 0, 0, 0, 0));
		var initializer = Add<GameInitializer>(Box("GameInitializer", game, 0, 0, 0, 0));
		var cards = Add<CardInitializer>(Box("CardInitializer", game, 0, 0, 0, 0));
		var manager = Add<GameManager>(Box("GameManager", game, 0, 0, 0, 0));
		// Templates under this inactive root never get Start or Update; each template stays active
		// itself and Instantiate copies that flag, so copies come out active as new roots.
		Transform prefabs = Box("Prefabs", null, 0, 0, 0, 0);
		prefabs.gameObject.SetActive(false);
		var icons = new Dictionary<string, GameObject>();
		foreach (string name in new[] { "Stunned", "Poisoned", "Stoned", "Armor", "Thorns", "Free", "Quick", "Block", "Flying" }) {
			Transform icon = Label(name, prefabs, 0, 0, name, 60).transform;
			Label("Duration", icon, 0, -20, "", 60);
			icons[name] = icon.gameObject;
		}
		ConditionBox Conditions(Transform parent, float y) {
			RectTransform t = Box("Conditions", parent, 0, y, 190, 30);
			Row(t, 0);
			var box = Add<ConditionBox>(t);
			box.prefabStunned = icons["Stunned"];
			box.prefabPoisoned = icons["Poisoned"];
			box.prefabStoned = icons["Stoned"];
			box.prefabDamageReduction = icons["Armor"];
			box.prefabThorns = icons["Thorns"];
			box.prefabFreeCasts = icons["Free"];
			box.prefabQuickCasts = icons["Quick"];
			box.prefabBlocking = icons["Block"];
			box.prefabFlying = icons["Flying"];
			return box;
		}

		RectTransform card = Box("Card", prefabs, 0, 0, 120, 180, true);
		Add<Card>(card);
		Add<CanvasGroup>(card);
		Label("Title", card, 0, 70);
		Label("Description", card, 0, 25);
		Label("Type", card, 0, -25);
		Label("Quick Action", card, 0, -50, "Quick");
		Box("Card Glow", card, 0, 0, 0, 0, true);
		Box("Stat-Buff", card, -45, -75, 20, 20, true);
		Box("Stat-Attack", card, -45, -75, 20, 20, true);
		Label("Stat Text", card, -45, -75, "", 20);
		Label("Energy Text", Box("Stat-Energy", card, 45, 75, 20, 20), 0, 0, "", 20);

		RectTransform monster = Box("Monster", prefabs, 0, 0, 200, 260, true);
		Add<Monster>(monster);
		var animator = Add<Animator>(monster);
		// After SetTrigger, Attack and Cast report the tag BlockingAnimation for 0.5 seconds of
		// game time and then return to Base.Idle; Die has 0 seconds, so Base.Dead stays.
		animator.AddState("Attack", "Base.Attack", "BlockingAnimation", 0.5f);
		animator.AddState("Cast", "Base.Cast", "BlockingAnimation", 0.5f);
		animator.AddState("Die", "Base.Dead", "", 0);
		Transform graphics = Box("Graphics", monster, 0, 0, 200, 260);
		Label("Title", graphics, 0, 100, "", 190);
		Label("Description", graphics, 0, 60, "", 190);
		Label("Traits", graphics, 0, 20, "", 190);
		Label("hitPoints", Box("Health BG", graphics, -60, -100, 40, 40), 0, 0, "", 40);
		Label("attack", Box("Attack Power", graphics, 60, -100, 40, 40), 0, 0, "", 40);
		RectTransform bubble = Box("Speech Bubble", monster, 0, 150, 200, 30);
		Add<CanvasGroup>(bubble);
		Label("Speech Text", bubble, 0, 0, "", 200);
		Conditions(monster, -60);

		RectTransform travelCard = Box("Travel Card", prefabs, 0, 0, 280, 200, true);
		var travel = Add<TravelCard>(travelCard);
		// The listener targets this template's TravelCard; when Instantiate copies the prefab,
		// listeners whose target was copied are rebound, so each copy's Button calls its own
		// TravelCard.
		Add<Button>(travelCard).onClick.AddListener(travel.Clicked);
		Label("Title", travelCard, 0, 70, "", 260);
		Label("Description", travelCard, 0, 0, "", 260);

		GameObject Floating(string name) {
			Text text = Label(name, prefabs, 0, 0, "", 60);
			Add<FloatingText>(text.transform);
			Add<CanvasGroup>(text.transform);
			return text.gameObject;
		}
		GameObject damageText = Floating("Damage Text"), healingText = Floating("Healing Text");
		Text skull = Label("Skull", prefabs, 0, 0, "(skull)", 60);
		Add<TextSplosion>(skull.transform);

		Transform canvas = Canvas();
		RectTransform stats = Box("Player Stat Block", canvas, -730, 420, 320, 140, true);
		Label("Endurance Text", stats, 0, 40, "", 300);
		Label("Hand Limit Text", stats, 0, 15, "", 300);
		Conditions(stats, -30);

		RectTransform travelPanel = Box("Travel Mode", canvas, 0, 0, 0, 0);
		// No states are added, so this Animator reports Base.Idle whatever parameters are set.
		Add<Animator>(travelPanel);
		RectTransform encounterDeck = Box("Encounter Deck", travelPanel, 760, -100, 160, 200, true);
		var travelDeck = Add<TravelDeck>(Box("Travel Card Container", encounterDeck, 0, 0, 160, 200));
		RectTransform picker = Box("Encounter Picker", canvas, 100, -20, 1000, 260, true);
		RectTransform pickerRow = Box("Cards", picker, 0, 0, 1000, 220);
		Row(pickerRow, 20);
		travelDeck.travelCardPicker = picker.gameObject;
		travelDeck.travelCardPickerContainer = pickerRow.gameObject;
		Box("In-Play Encounter", canvas, -750, 220, 300, 200);
		Box("Travel Card Discard", canvas, -750, -40, 300, 200);

		RectTransform monsters = Box("Monster Container", canvas, 100, 280, 1000, 280, true);
		Row(monsters, 20);
		Row(Box("Player Hand", canvas, 50, -370, 1100, 200), 10);
		Add<Deck>(Box("Player Deck", canvas, 760, -370, 140, 200, true));
		Add<Deck>(Box("Player Discard", canvas, -750, -370, 140, 200, true));

		Transform tutorial = Box("Tutorial", canvas, 760, 370, 0, 0);
		foreach (var (hint, y, text) in new[] { ("Quick Action", 60, "Quick cards don't end your turn."), ("Endurance", -60, "Hits cost endurance; at 0 you take a wound.") }) {
			GameObject panel = Panel(hint, tutorial, 0, y, 260, 100, text);
			Add<ClickToDismiss>(panel.transform);
			// panel is a new variable on each pass, so each Button hides its own hint.
			Add<Button>(panel.transform).onClick.AddListener(() => panel.SetActive(false));
		}
		Box("Bounds", canvas, 0, 0, W, H);

		GameObject Button(string name, Transform parent, float x, float y, string text, Action onClick) {
			RectTransform button = Box(name, parent, x, y, 200, 50, true);
			Add<Button>(button).onClick.AddListener(onClick);
			Label("Text", button, 0, 0, text, 180);
			return button.gameObject;
		}
		GameObject loot = Panel("Loot Window", canvas, 0, 0, 600, 500, "");
		Label("Title", loot.transform, 0, 200, "", 560);
		Box("CardPlaceholder", loot.transform, 0, 30, 0, 0);
		Button("Button_Accept", loot.transform, -120, -180, "", manager.AcceptLoot);
		Button("Button_Decline", loot.transform, 120, -180, "Leave it", manager.DeclineLoot);

		GameObject selection = Panel("Card Selection", canvas, 0, 0, 1400, 600, "");
		var dialog = selection.AddComponent<CardSelectionDialog>();
		Label("Title", selection.transform, 0, 250, "", 1300);
		Button("Button_Decline", selection.transform, 0, -250, "Close", dialog.CloseWindow);
		RectTransform scroll = Box("Scroll", selection.transform, 0, 0, 1300, 400);
		Add<ScrollRect>(scroll);
		RectTransform grid = Box("Grid", scroll, 0, 0, 0, 200);
		Row(grid, 10);
		Add<ResizeGrid>(grid);

		GameObject gameOver = Panel("Game Over", canvas, 0, 0, W, H, "Game Over");
		GameObject win = Panel("Win Screen", canvas, 0, 0, W, H, "You win!");

		utilities.colorCommon = new Color(1, 1, 1);
		utilities.colorRare = new Color(0.2f, 0.4f, 1);
		utilities.colorEpic = new Color(0.6f, 0.2f, 0.8f);
		utilities.colorLegendary = new Color(1, 0.6f, 0);
		utilities.colorWound = new Color(0.8f, 0, 0);
		initializer.travelCardPrefab = travelCard.gameObject;
		initializer.monsterCardPrefab = monster.gameObject;
		cards.cardPrefab = card.gameObject;
		manager.monsterContainer = monsters.gameObject;
		manager.travelModePanel = travelPanel.gameObject;
		manager.gameOverScreen = gameOver;
		manager.winScreen = win;
		manager.floatingDamageTextPrefab = damageText;
		manager.floatingHealingTextPrefab = healingText;
		manager.floatingSkullPrefab = skull.gameObject;
		manager.windowLoot = loot;
		manager.windowCardSelection = selection;

		// The canvas is enabled first, so its OnEnable calls come first; Start runs on the next
		// Frame in root order: Utilities, GameInitializer, CardInitializer, GameManager, then the
		// canvas scripts.
		canvas.gameObject.SetActive(true);
		game.gameObject.SetActive(true);
	}
}
