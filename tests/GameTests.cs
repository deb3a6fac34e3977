using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
	static GameManager Game => GameManager.instance;
	static Transform Hand => Utilities.PlayerHand().transform;

	// Starts the game with a seed, then runs each command as play/ does.
	static string Run(int seed, params string[] commands) {
		UnityEngine.Random.InitState(seed);
		Play.Start();
		return Do(commands);
	}

	static string Do(params string[] commands) {
		foreach (string c in commands) Assert.Null(Play.Do(c));
		return Play.Screen();
	}

	// A combat against these monsters, the hand holding just these cards.
	static void Fight(int seed, string[] monsters, params string[] cards) {
		Run(seed, "click Click to start");
		foreach (string m in monsters) Game.SpawnMonster(m);
		Game.DiscardHand();
		foreach (string c in cards) Game.AddCardToHand(Game.allCards[c]);
		Do("wait");
	}

	static Monster Monster(int i) => Game.AllMonsters()[i];

	static string[] TravelTitles(string pile) {
		Transform t = GameObject.Find(pile).transform;
		return Enumerable.Range(0, t.childCount).Select(i => t.GetChild(i).GetComponent<TravelCard>().title).ToArray();
	}

	static string[] Titles(Transform pile) => Enumerable.Range(0, pile.childCount).Select(i => pile.GetChild(i).GetComponent<Card>().title).ToArray();

	[Fact]
	public void IntroClickStartsTheGame() {
		Assert.Equal("Click to start\n", Run(1));
		string screen = Run(1, "click Click to start");
		Assert.Contains("Orc Party | You kick open the door", screen);
		Assert.Contains("Endurance: 15 / 15 | Hand Limit: 0 / 5", screen);
	}

	[Fact]
	public void PickingAnEncounterSpawnsItsMonstersAndDealsTheHand() {
		string screen = Run(1, "click Click to start", "click Orc Party");
		Assert.Null(GameObject.Find("Encounter Picker"));
		Assert.Equal("Orc Party", GameObject.Find("In-Play Encounter").transform.GetComponentInChildren<TravelCard>().title);
		Assert.Equal(new[] { "Orc", "Orc", "Orc" }, Game.AllMonsters().Select(m => m.title));
		Assert.Equal(5, Hand.childCount);
		Assert.Contains("Hand Limit: 5 / 5", screen);
	}

	[Fact]
	public void PlayingACardOnAMonsterEndsTheTurnAndTheMonstersAct() {
		string screen = Run(3, "click Click to start", "click Orc Party", "drag Hand > Orc");
		Assert.Equal(new[] { 1, 2, 2 }, Game.AllMonsters().Select(m => m.hitPoints));
		Assert.Equal("Hand", Utilities.PlayerDiscard().transform.GetChild(0).GetComponent<Card>().title);
		Assert.Contains("ORC SMASH!", screen);
		Assert.Contains("Endurance: 9 / 15 | Hand Limit: 5 / 5 | 2", screen);

		// Dropped on no monster, a card goes back to the hand; a wound can't be dragged.
		Game.AddCardToHand(Game.allCards["Wound"]);
		Do("wait", "drag Wound > Orc", "drag Hand > Orc Party");
		Assert.Equal(9, Game.endurance);
		Assert.Equal(6, Hand.childCount);
	}

	// Plays each card on the first monster, and gives the endurance left after each turn.
	static int[] PlayEach(params string[] cards) {
		return cards.Select(c => {
			Do("drag " + c + " > " + Monster(0).title);
			return Game.endurance;
		}).ToArray();
	}

	[Fact]
	public void BlockArmorThornsAndFlyingGuardThePlayer() {
		string[] cards = { "Forearm", "Thick Hide", "Thick Hide", "Bone Spurs", "Wings" };
		Fight(1, new[] { "Orc Commander" }, cards);
		// A block takes a whole hit; armor leaves at least 1; thorns hurt the attacker; flying stops melee hits.
		Assert.Equal(new[] { 14, 10, 7, 4, 1 }, PlayEach(cards));
		Assert.Equal(5, Monster(0).hitPoints);
		Assert.Contains("Endurance: 1 / 15 | Hand Limit: 5 / 5 | Thorns | 1 | Flying | 1", Play.Screen());
	}

	[Fact]
	public void FreeAndQuickCastsKeepTheTurn() {
		Fight(1, new[] { "Orc Commander" }, "Scalpel", "Adrenaline", "Third Eye", "Hand", "Hand");
		Assert.Equal(new[] { 14, 14 }, PlayEach("Scalpel", "Adrenaline"));
		Assert.Contains("Endurance: 14 / 15 | Hand Limit: 3 / 5 | Free | 2 | Quick | 2", Play.Screen());
		// The third eye draws two cards past the limit.
		Assert.Equal(new[] { 14, 14, 8 }, PlayEach("Third Eye", "Hand", "Hand"));
		Assert.Equal(2, Monster(0).hitPoints);
	}

	[Fact]
	public void PoisonStunAndStoneHoldTheMonster() {
		Fight(1, new[] { "Orc Commander" }, "Poison Needle", "Leg", "Stone Gaze", "Hand");
		Assert.Equal(new[] { 10 }, PlayEach("Poison Needle"));
		Assert.Contains("Orc Commander | No smarter than the average orc, just bigger. | Melee | 5 | 4 | ORC SMASH! | Poisoned | 2", Play.Screen());
		// Stunned, then stoned: no attacks, and stone takes no poison or card damage.
		Assert.Equal(new[] { 7, 4, 2 }, PlayEach("Leg", "Stone Gaze", "Hand"));
		Assert.Equal(2, Monster(0).hitPoints);

		// A monster that dies of poison on its turn doesn't cost the next monster its turn.
		Fight(1, new[] { "Orc", "Orc Commander" }, "Poison Needle", "Hand");
		Assert.Equal(new[] { 8 }, PlayEach("Poison Needle"));
		Do("drag Hand > Orc Commander");
		Assert.Equal(8 - 2 - 4, Game.endurance);
		Assert.Equal(new[] { "Orc Commander" }, Game.AllMonsters().Select(m => m.title));
	}

	[Fact]
	public void SweepAndRicochetHitSeveralMonsters() {
		Fight(1, new[] { "Skeleton", "Skeleton", "Skeleton" }, "Sweep", "Ricochet");
		Do("drag Sweep > Skeleton");
		Assert.Equal(new[] { 1, 1, 1 }, Game.AllMonsters().Select(m => m.hitPoints));
		Do("drag Ricochet > Skeleton");
		Assert.Single(Game.AllMonsters());
	}

	[Fact]
	public void HealingAndBodyPartsInHand() {
		Fight(1, new[] { "Orc Commander" }, "Second Heart", "Second Heart", "Extra Arm", "Bandage");
		// The heart in hand takes 1 off each hit; the extra arm raises the hand limit each turn.
		Assert.Equal(new[] { 10, 11 }, PlayEach("Second Heart", "Bandage"));
		Assert.Contains("Endurance: 11 / 20 | Hand Limit: 4 / 6", Play.Screen());
		Do("drag Extra Arm > Orc Commander");
		Assert.Equal(3, Monster(0).hitPoints);
	}

	[Fact]
	public void MonstersActByTheirOwnRules() {
		// The dragon takes a deep breath, then breathes fire for double damage that flying doesn't stop.
		Fight(2, new[] { "The Dragon" }, "Bandage", "Bandage", "Wings");
		PlayEach("Bandage", "Bandage");
		Assert.Contains("<i>*Takes a Deep Breath*</i>", Play.Screen());
		int endurance = Game.endurance;
		PlayEach("Wings");
		Assert.Equal(endurance - 3 - 10, Game.endurance);
		Assert.Contains("<i>*Breaths Fire*</i>", Play.Screen());

		// The shaman heals every monster on its second turn.
		Fight(1, new[] { "Orc Shaman", "Orc Commander" }, "Hand", "Hand");
		Do("drag Hand > Orc Commander", "drag Hand > Orc Shaman");
		Assert.Equal(new[] { 4, 6 }, Game.AllMonsters().Select(m => m.hitPoints));

		// The necromancer raises skeletons while fewer than three monsters stand; skeletons are immune to poison.
		Fight(1, new[] { "Necromancer" }, "Forearm", "Forearm", "Poison Needle");
		PlayEach("Forearm", "Forearm");
		Assert.Equal(new[] { "Necromancer", "Skeleton", "Skeleton" }, Game.AllMonsters().Select(m => m.title));
		string screen = Do("drag Poison Needle > Skeleton");
		Assert.Contains("Immune!", screen);
		Assert.Equal(3, Game.AllMonsters().Count);
		Assert.Empty(Monster(1).poisonStacks);
	}

	[Fact]
	public void RunningOutOfEnduranceWoundsAndHintsShowOnce() {
		Fight(1, new[] { "Orc Commander" }, "Hand", "Hand", "Hand");
		const string hint = "Hits cost endurance; at 0 you take a wound.";
		Assert.Equal(new[] { 9 }, PlayEach("Hand"));
		Assert.Contains(hint, Play.Screen());
		Assert.DoesNotContain(hint, Do("click " + hint));
		// Endurance at 0 or below adds a wound and fills up again.
		Assert.Equal(new[] { 3, 12 }, PlayEach("Hand", "Hand"));
		Assert.Equal(1, Game.NumWounds());
		Assert.DoesNotContain(hint, Play.Screen());

		// The first quick card drawn shows its hint, once.
		const string quickHint = "Quick cards don't end your turn.";
		Game.AddCardToDeck("Scalpel");
		Assert.Contains(quickHint, Do("drag Wound > Orc Commander", "drag Forearm > Orc Commander"));
		Game.AddCardToDeck("Scalpel");
		Assert.DoesNotContain(quickHint, Do("click " + quickHint, "drag Hand > Orc Commander"));
		Assert.Equal(2, Titles(Hand).Count(t => t == "Scalpel"));
	}

	[Fact]
	public void CardSelectionWindows() {
		// Over the hand limit at the end of a turn, a non-wound card goes to the discard, then the monsters act.
		Fight(1, new[] { "Orc Commander" }, "Wound", "Hand", "Hand", "Hand", "Hand", "Forearm", "Hand");
		string screen = Do("drag Hand > Orc Commander");
		Assert.Contains("Hand is over your limit, discard a non-wound.", screen);
		Assert.Equal(15 - 2, Game.endurance);
		screen = Do("click Forearm");
		Assert.DoesNotContain("over your limit", screen);
		Assert.Equal(new[] { "Wound", "Hand", "Hand", "Hand", "Hand" }, Titles(Hand));
		Assert.Equal(13 - 4, Game.endurance);

		// The surgeon's kit destroys a chosen wound; grave robbing takes a chosen attack card into the hand.
		Game.AddCardToHand(Game.allCards["Surgeon's Kit"]);
		Game.AddCardToHand(Game.allCards["Grave Robbing"]);
		Game.AddCardToDiscard("Leg");
		Assert.Contains("Choose a wound to remove.", Do("wait", "drag Surgeon's Kit > Orc Commander"));
		Do("click Wound");
		Assert.Equal(0, Game.NumWounds());
		Assert.Contains("Choose a card to take.", Do("drag Grave Robbing > Orc Commander"));
		Do("click Leg");
		Assert.Equal(new[] { "Hand", "Hand", "Hand", "Hand", "Leg" }, Titles(Hand));
	}

	[Fact]
	public void WinningAFightOffersLootThenTheNextEncounters() {
		Run(3, "click Click to start", "click Orc Party", "drag Hand > Orc");
		Game.AddCardToHand(Game.allCards["Wound"]);
		Game.DamageAllMonsters(99);
		// The hand is discarded but for its wounds, and endurance fills up.
		Assert.Contains("Endurance: 15 / 15 | Hand Limit: 1 / 5", Do("wait"));
		Assert.True(Game.windowLoot.activeSelf);
		// Declining takes a wound from the hand, or with none raises the maximum endurance.
		Do("click Leave it", "click Orc Patrol");
		Assert.Equal(0, Game.NumWounds());
		Game.DamageAllMonsters(99);
		Assert.Contains("Endurance: 15 / 16", Do("wait", "click Leave it"));
		Do("click Orc Party");
		Assert.Equal(new[] { "Orc Party", "Orc Patrol" }, TravelTitles("Travel Card Discard"));
		Assert.Equal(new[] { "Orc Patrol", "Orc Party" }, TravelTitles("In-Play Encounter"));
		Game.DamageAllMonsters(99);
		Do("wait");
		Card loot = Game.windowLoot.transform.GetComponentInChildren<Card>();
		Do("click " + Game.windowLoot.transform.Find("Button_Accept/Text").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal(loot, Utilities.PlayerDiscard().transform.GetChild(Utilities.PlayerDiscard().transform.childCount - 1).GetComponent<Card>());
	}

	[Fact]
	public void AThirdWoundInHandLosesTheGame() {
		// A wound from a hit...
		Fight(1, new[] { "Orc Commander" }, "Wound", "Wound", "Hand", "Hand", "Hand");
		Assert.DoesNotContain("Game Over", Do("drag Hand > Orc Commander", "drag Hand > Orc Commander"));
		Assert.Contains("Game Over", Do("drag Hand > Orc Commander"));
		// ...or a wound drawn.
		Fight(1, new[] { "Orc Commander" }, "Wound", "Wound", "Forearm");
		Game.AddCardToDeck("Wound");
		Assert.Contains("Game Over", Do("drag Forearm > Orc Commander"));
	}

	[Fact]
	public void CompletingTheDragonEncounterWins() {
		Run(1, "click Click to start");
		for (TravelCard offered; (offered = GameObject.Find("Encounter Picker")?.transform.GetComponentInChildren<TravelCard>()) != null;) {
			Assert.DoesNotContain("You win!", Do("click " + offered.title));
			Game.DamageAllMonsters(999);
			Do("wait");
			if (Game.windowLoot.activeSelf) Do("click Leave it");
		}
		Assert.Equal("The Dragon", GameObject.Find("In-Play Encounter").transform.GetComponentInChildren<TravelCard>().title);
		Assert.Contains("You win!", Play.Screen());
	}
}
