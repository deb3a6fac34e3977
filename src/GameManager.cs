/*
 * Runs a card-battle game in Unity: a singleton manager switches between travel and combat, moves
 * cards between hand, deck and discard, and settles damage, endurance and wounds for the player.
 * Combat mode holds whenever the monster container has children. Monsters act one at a time in a
 * coroutine that waits on modal windows and on a queue of animation callbacks drained in Update. A
 * monster destroys itself once its death animation ends. The small classes hold timed effects
 * whose durations tick down each turn, and the last two drive an intro fade and a grid width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
	/// <summary>
	/// Set in OnEnable, so other scripts reach the manager through this field; the newest enabled
	/// GameManager wins.
	/// </summary>
	public static GameManager instance;

	public GameObject monsterContainer;
	public GameObject combatModePanel;
	public GameObject travelModePanel;

	/// <summary>
	/// Templates keyed by name; SpawnMonster clones them and never adds monsters to the scene
	/// straight from here.
	/// </summary>
	public Dictionary<string, Monster> monsterDatabase;

	public GameObject gameOverScreen;
	
	/// <summary>
	/// Card templates by title, filled by AddCardToDatabase; the add calls clone from here.
	/// </summary>
	public Dictionary<string, Card> allCards;
	/// <summary>
	/// One list per Rarity value, made empty in OnEnable so lookups by any rarity never miss a key.
	/// </summary>
	public Dictionary<Rarity, List<Card>> cardsByRarity;

	// Encounter callbacks
	public System.Action pendingEncounterReward;

	// Animation queue
	private System.Func<bool> currAnimation;
	/// <summary>
	/// Each callback returns true while its animation is still running and false once it has ended;
	/// DoAnimation runs them in order, one at a time.
	/// </summary>
	private Queue<System.Func<bool>> animationQueue;

	// Victory Screen
	public GameObject winScreen;
	
	private GameObject playerStatBlock;
	public ConditionBox playerConditionBox;
	public GameObject floatingDamageTextPrefab;
	public GameObject floatingHealingTextPrefab;
	public GameObject floatingMessageTextPrefab;
	public GameObject floatingSkullPrefab;

	public GameObject windowLoot;
	public GameObject windowCardSelection;

	[System.NonSerialized]
	public int maxEndurance = 15;

	[System.NonSerialized]
	public int endurance = 15;

	/// <summary>
	/// Number of wound cards in hand that ends the game, checked by CheckLoseCondition.
	/// </summary>
	private int woundLimit = 3;

	// Temporary player stats from cards.
	public int handMax = 5;
	/// <summary>
	/// Whole hits still to be absorbed; DamagePlayer spends one per hit that would do damage.
	/// </summary>
	public int blockHits;
	/// <summary>
	/// Turns left in which melee monsters cannot hurt the player; counts down in
	/// StartNewPlayerTurn.
	/// </summary>
	public int flying;
	/// <summary>
	/// Card casts still to be paid for without endurance; LoseEndurance spends one per cardCost
	/// call.
	/// </summary>
	public int freeCasts;
	public int quickCasts;
	public List<DamageReduction> damageReductions;
	public List<Thorns> thorns;

	/// <summary>
	/// True while queued animations are playing; with isModal it makes IsPaused report true.
	/// </summary>
	private bool isAnimating = false;
	/// <summary>
	/// Set when a loot or card-selection window opens and cleared only by CloseWindow;
	/// DoMonsterTurn and Update's travel handling wait on it.
	/// </summary>
	public bool isModal = false;
	
	// Keep track of tutorial screens we've shown, so those don't repeat
	private List<string> shownTutorials;

	/// <summary>
	/// Shows the travel panel and draws the next travel card from the encounter deck.
	/// </summary>
	private void StartTravelMode() {
		travelModePanel.SetActive(true);
		travelModePanel.GetComponent<Animator>().SetBool("Shown", true);
		travelModePanel.transform.Find("Encounter Deck/Travel Card Container").GetComponent<TravelDeck>().DrawTravelCard();
	}

	// OnEnable is called when the GameObject is created, before Awake() and Start().
	void OnEnable() {
		// Activated before the Find calls below, because GameObject.Find only returns active
		// objects.
		travelModePanel.SetActive(true);
		instance = this;

		allCards = new Dictionary<string, Card>();
		cardsByRarity = new Dictionary<Rarity, List<Card>>();
		animationQueue = new Queue<System.Func<bool>>();

		damageReductions = new List<DamageReduction>();
		thorns = new List<Thorns>();

		// The condition box is taken from the player stat block, which must be in the scene when
		// this runs.
		playerStatBlock = GameObject.Find("Player Stat Block");
		playerConditionBox = playerStatBlock.transform.GetComponentInChildren<ConditionBox>();

		// Intialize card grab-bag
		foreach (Rarity r in System.Enum.GetValues(typeof(Rarity))) {
			cardsByRarity[r] = new List<Card>();
		}
	}

	// Use this for initialization
	void Start () {
		StartTravelMode();
	}

	// Dammage Reducation stuff
	public void AddDamageReduction(DamageReduction dr) {
		damageReductions.Add(dr);
	}

	public void AddThorns(Thorns t) {
		thorns.Add(t);
	}

	// Animation queue

	public void EnqueueAnimation(System.Func<bool> animCallback) {
	    // Set at once, so IsPaused reports true from the same frame instead of waiting for the
	    // next Update.
	    isAnimating = true;
        this.animationQueue.Enqueue(animCallback);
	}

	/// <summary>
	/// Returns true while there is still animation work. For a queue of A then B: A is dequeued and
	/// returns true while it plays; when A returns false its slot clears and true is still returned
	/// because B waits; B is taken next frame; when B ends with the queue empty, false is returned.
	/// </summary>
	private bool DoAnimation() {
		if (currAnimation == null && animationQueue.Count > 0) {
			currAnimation = animationQueue.Dequeue();
		}

		// Call current animation and handle whether it is done.
		if (currAnimation != null) {
			if (currAnimation() == false) {
				// We are finished this animation.
				currAnimation = null;
				if (animationQueue.Count > 0) {
					// There is another animation we want to do.
					return true;
				}
			} else {
				// Not yet done.
				return true;
			}
		} else {
			return false;
		}

		// Did not have any animation to do.
		return false;
	}

	// Player controlled actions

	public void DiscardHand(bool trashWoundsToo = false) {
		// Remove any wounds, because they have "Retain" property true.
		List<Card> woundCards = new List<Card>();
		// Each pass reads child 0 again, so the loop ends only once AddCard has taken each card
		// out of the hand.
		while (Utilities.PlayerHand().transform.childCount > 0) {
			var card = Utilities.PlayerHand().transform.GetChild(0).GetComponent<Card>();
			if (card.rarity == Rarity.Wound) {
				woundCards.Add(card);
			}
			Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(card);
		}

		// Wound cards go to the discard with the rest and are then parented back into the hand, so
		// they stay unless trashWoundsToo is set.
		if (!trashWoundsToo) {
			// Put wounds back
			foreach (Card card in woundCards) {
				card.StopMoveAnimation();
				card.transform.parent = Utilities.PlayerHand().transform;
			}
		}
	}

	public void DiscardRandomCard(bool ignoreIfWound = false) {
		if (Utilities.PlayerHand().transform.childCount > 0) {
			// Picks any child in hand; with ignoreIfWound a drawn wound means nothing is
			// discarded, and no other card is tried in its place.
			Transform t = Utilities.PlayerHand().transform.GetChild(Random.Range(0, Utilities.PlayerHand().transform.childCount));
			if (ignoreIfWound && t.GetComponent<Card>().rarity == Rarity.Wound) {
				// Doesn't discard.
				return;
			}

			Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(t.GetComponent<Card>());
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Do animation logic.
		if (DoAnimation()) {
		    // While animations run, the rest of Update is skipped, so encounter rewards and the
		    // HUD wait until the queue is empty.
		    isAnimating = true;
            return;
        } else {
		    isAnimating = false;
        }

		// Update world state based on what we found in backend.
		 if(IsCombatMode()) {
			// Once monsters exist the travel panel is told to hide; its animator handles the
			// change.
			travelModePanel.GetComponent<Animator>().SetBool("Shown", false);
		} else if (pendingEncounterReward != null) {
			// After combat the pending reward runs once: the hand is discarded, wounds kept,
			// endurance refilled, then the callback runs and is cleared.
			DiscardHand();
			endurance = maxEndurance;
			pendingEncounterReward();
			pendingEncounterReward = null;
		} else if (!isModal) {
			// We have inbetween combat stuff to deal with.
			var discard = GameObject.Find("Travel Card Discard");
			var encounter = GameObject.Find("In-Play Encounter");
			// With more than one encounter card in play, the oldest one (index 0) moves to the
			// travel discard and is reset to the origin.
			if (encounter.transform.childCount > 1) {
				var inEncounter = encounter.transform.GetChild(0);
				inEncounter.SetParent(discard.transform);
				inEncounter.localPosition = Vector3.zero;
				inEncounter.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
		}
		// Update HUD instrumentation
		GameObject.Find("Endurance Text").GetComponent<Text>().text = "Endurance: " + endurance.ToString() + " / " + maxEndurance.ToString();
		// Also shows a hand count above handMax, which EndPlayerTurn then asks the player to fix.
		GameObject.Find("Hand Limit Text").GetComponent<Text>().text = "Hand Limit: " + Utilities.PlayerHand().transform.childCount.ToString() + " / " + handMax.ToString();
	}

	public bool IsTravelMode() { return !IsCombatMode(); }

	public bool IsCombatMode() {
		// Dying monsters count until their own Update unparents them, so combat lasts until the
		// last one is gone.
		return monsterContainer.transform.childCount > 0;
	}

	public bool IsPaused() {
		return isAnimating || isModal;
	}

	public void EndPlayerTurn () {
		// Opens a required pick for a non-wound card to discard. The coroutine starts at once, but
		// DoMonsterTurn first waits for isModal to clear, so the pick comes before any monster
		// acts.
		if (Utilities.PlayerHand().transform.childCount > instance.handMax) {
			instance.ShowCardSelectionWindow("Hand is over your limit, discard a non-wound.", (Card selection) => {
				Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(selection);
			}, true, false, false, CardSelectionDialog.Filter_NotWound);
		}
		StartCoroutine("DoMonsterTurn");
	}

	public IEnumerator DoMonsterTurn () {
		Debug.Log("DoMonsterTurn");
		if (IsCombatMode()) {
			// Wait for isModal to be false
			while (isModal) { 
			    yield return null;
			}

			// Wait for dead monsters to be destroyed
            bool noDeaths = false;
		    // Repeats each frame until no child of the container has hit points at or below zero,
		    // which happens only after dead monsters unparent themselves.
		    while (noDeaths == false) {
		        noDeaths = true;
		        
		        for (int i = 0; i < monsterContainer.transform.childCount; ++i)
		        {
		            var mon = monsterContainer.transform.GetChild(i).GetComponent<Monster>();
		            if (mon.hitPoints <= 0) {
		                // monster is dead.
		                noDeaths = false;
                    }
		        }
		        yield return null;
            }

			// Do monster actions one-by-one.
		    for (int i = 0; i < monsterContainer.transform.childCount; i++) {
		        // Half-second pause before each monster acts, the first one included.
		        yield return new WaitForSeconds(0.5f);
		        
		        var mon = monsterContainer.transform.GetChild(i).GetComponent<Monster>();
		        mon.DoTurn();
		        mon.transform.GetComponentInChildren<ConditionBox>().UpdateConditions();

		        // DoTurn may enqueue an attack animation; the next monster waits until the queue
		        // is drained.
		        while (isAnimating) {
		            yield return null;
		        }

		        // A monster that died on its turn leaves the container, and the next one takes its index.
		        if (mon.hitPoints <= 0) {
		            while (mon != null) {
		                yield return null;
		            }
		            i--;
		        }
		    }
		}

		// Reached in travel mode too, where StartNewPlayerTurn returns at once because no monsters
		// remain.
		StartNewPlayerTurn();
	}

	private void StartNewPlayerTurn() {
		if (AllMonsters().Count == 0) {
			// We won? Why would we do any of this if all monsters are dead.
			return;
		}

		// Tick down player status effects
		foreach (DamageReduction dr in damageReductions) {
			// Expired effects stay in their lists at zero duration; every use checks duration, so
			// they no longer count.
			if (dr.duration > 0) {
				dr.duration--;
			}
		}
		if (flying > 0) {
			flying--;
		}
		foreach (Thorns t in thorns) {
			if (t.duration > 0) {
				t.duration--;
			}
		}
		// Reset before cards' onTurnStart callbacks run, so a card in hand can raise the limit
		// again for this turn.
		handMax = 5;
		Transform hand = Utilities.PlayerHand().transform;
		for (int i = 0; i < hand.childCount; ++i) {
			var card = hand.GetChild(i).GetComponent<Card>();
			if (card.onTurnStart != null) {
				card.onTurnStart(card);
			}
		}

		instance.playerConditionBox.UpdateConditions();
			
		// Player draws a card at the start of their turn.
		DrawCard();
	}

    public void DrawCard(bool ignoreHandLimit = false, int effectiveHandMax = -1) {
        // A negative effectiveHandMax means the current handMax is used. With a hand of 5 and
        // handMax 5 nothing is drawn unless ignoreHandLimit is set.
        if (effectiveHandMax < 0) effectiveHandMax = instance.handMax;
        if (ignoreHandLimit || Utilities.PlayerHand().transform.childCount < effectiveHandMax) {
            var card = Utilities.PlayerDeck().GetComponent<Deck>().DrawCard();
            // Any card that doesn't end the turn brings up the "Quick Action" tutorial, shown at
            // most once.
            if (!card.endsTurn) {
                instance.ShowTutorial("Quick Action");
            }
        }
    }

	public void StartNewCombat() {
		Debug.Log("StartNewCombat: Cards in hand: " + Utilities.PlayerDeck().transform.childCount);

        handMax = 5;
        endurance = instance.maxEndurance;
        // The limit is passed in fixed at 5 for every draw. Five draws are tried, each only while
        // the hand holds fewer than 5, so a hand holding 2 kept wounds gets 3 new cards.
        int tempHandSize = handMax;
        for (int i = 0; i < tempHandSize; ++i) {
            instance.DrawCard(false, tempHandSize);
        }
        
        Debug.Log("StartNewCombat Complete: Cards in hand: " + Utilities.PlayerDeck().transform.childCount);
	}


	// Monster management

	public void SpawnMonster(string monsterName) {
		Debug.Log("SPAWN MONSTER!");
		// Runs before the monster is parented, so only the first spawn of a fight draws a fresh
		// hand; later spawns find combat mode already on.
		if (!IsCombatMode()) {
			StartNewCombat();
		}
		if (!monsterDatabase.ContainsKey(monsterName)) {
			Debug.LogError("No monster with name: " + monsterName);
			return;
		}

		GameObject newMonster = Instantiate(monsterDatabase[monsterName].gameObject);
		Monster m = newMonster.GetComponent<Monster>();
		// Instantiate copies only serialized data, so the action delegate is taken from the
		// template by hand.
		m.onMonsterAction = monsterDatabase[monsterName].onMonsterAction;  // We want the logic to not be in the prefab templates
		newMonster.transform.SetParent(monsterContainer.transform);
		newMonster.transform.localScale = Vector3.one;
		newMonster.gameObject.SetActive(true);
	}

	public void LoseEndurance(int amt, bool cardCost = false) {
		// A free cast is spent on any cardCost call, whatever amt is, and no endurance is taken.
		if (cardCost && freeCasts > 0) {
			freeCasts--;
			return;  // Endurance is not actually lost since the first cast is free.
		}
		endurance -= amt;
		// Each time endurance falls to zero or below a wound is added and a full bar is refilled.
		// Endurance 3 of 15 losing 20 gives -17, then -2, then 13, with two wounds added.
		while (endurance <= 0) {
			instance.AddWoundCardToHand();
			endurance += instance.maxEndurance;
		}

		GameObject.Find("Endurance Text").GetComponent<Text>().text = "Endurance: " + endurance.ToString() + " / " + maxEndurance.ToString();
	}

	public void HealPlayer(int amt) {
		// Clamped to the missing endurance: at 12 of 15, healing 5 adds 3, and the floating text
		// shows 3.
		amt = Mathf.Min(maxEndurance - endurance, amt);
		endurance += amt;
		GameObject newText = Instantiate(floatingHealingTextPrefab);
		newText.transform.SetParent(playerStatBlock.transform);
		newText.transform.localScale = Vector3.one;
		newText.transform.localPosition = Vector3.zero;
		newText.GetComponent<Text>().text = amt.ToString();
	}

	public void DamagePlayer(int amt, Monster monster) {
		// Monster also might have conditions that apply here.

		// Player-side condition checks.  // Will want to pay attention to which monster is doing attack, type of attack, etc.
		if (instance.flying > 0 && monster.type == MonsterType.Melee) {
			Debug.Log("Deal with it, melee monster!");
			return;	// You are not even getting shot at, nothing happens.
		}
		foreach (Thorns t in thorns) {
			// Each active thorns effect hits back a melee attacker on every attack, including
			// attacks later cancelled by a block.
			if (t.duration > 0 && monster.type == MonsterType.Melee) {
				monster.DamageMonster(t.amount, false);  // Melee so that thorns does not reset off-guard
			}
		}
		for (var i = 0; i < Utilities.PlayerHand().transform.childCount; i ++) {
			Card c = Utilities.PlayerHand().transform.GetChild(i).GetComponent<Card>();
			if (c.onPlayerDamaged != null) {
				// Cards run in hand order, and each one gets the amount the card before it
				// returned.
				amt = c.onPlayerDamaged(c, monster, amt);
			}
		}

		// Only runs when some damage is left, so a hit already at zero does not use up a block.
		if (instance.blockHits > 0 && amt > 0) {
			instance.blockHits--;
			amt = 0;
		}

		foreach (DamageReduction dr in damageReductions) {
			if (dr.duration > 0 && amt > 0) {
				// A reduction never brings a hit below 1. For 4 damage with reductions 3 and 2: 4
				// becomes 1, then stays 1.
				amt = Mathf.Max(1, amt - dr.amount);
			}
		}

		if (amt <= 0) {
			Debug.LogError("Do a neat animation to show that player took no damage.");
			return;
		}

		instance.ShowTutorial("Endurance");
		GameObject newText = Instantiate(floatingDamageTextPrefab);
		newText.transform.SetParent(playerStatBlock.transform);
		newText.transform.localScale = Vector3.one;
		newText.transform.localPosition = Vector3.zero;
		newText.GetComponent<Text>().text = amt.ToString();

		instance.LoseEndurance(amt);
	}
	
	/// <summary>
	/// Counts only wound cards in hand; wounds in the deck or discard don't count toward the limit.
	/// </summary>
	public int NumWounds() {
		Transform hand = Utilities.PlayerHand().transform;
		int counter = 0;
		for (int i = 0; i < hand.childCount; ++i) {
			if (hand.GetChild(i).GetComponent<Card>().rarity == Rarity.Wound) {
				counter += 1;
			}
		}
		return counter;
	}

	public void CheckLoseCondition() {
		// With woundLimit 3, the game ends as the third wound reaches the hand.
		if (NumWounds() >= woundLimit) {
			GameOver();
		}
	}

	public void GameOver() {
		instance.gameOverScreen.SetActive(true);
	}

	public void WinScreen() {
		instance.winScreen.SetActive(true);
	}

	// Endurance adjustment abilities.

	public void ChangeMaxEndurance(int change) {
		// Endurance is lowered to fit a smaller maximum but never raised when the maximum grows.
		maxEndurance += change;
		if (endurance > maxEndurance) {
			endurance = maxEndurance;
		}

		// Player died trying to cast ability
		if (maxEndurance <= 0) {
			Debug.LogError(" PLAYER IS DEAD ");
		}
	}

	// Player hand management

	void AddWoundCardToHand() {
		// Picks one registered Wound template at random, so at least one card must be stored under
		// Rarity.Wound before this runs.
		var idx = UnityEngine.Random.Range(0, cardsByRarity[Rarity.Wound].Count);
		instance.AddCardToHand(cardsByRarity[Rarity.Wound][idx]);
		CheckLoseCondition();
	}

	/// <summary>
	/// Looks up the template by title and logs an error if none exists; AddCardToDeck below does
	/// the same.
	/// </summary>
	public void AddCardToDiscard (string title) {
		if (!allCards.ContainsKey(title)) {
			Debug.LogError("No player card with title: " + title);
			return;
		}

		Card original = allCards[title];
		instance.AddCardToDiscard(original);
	}

	public void AddCardToDeck (string title) {
		if (!allCards.ContainsKey(title)) {
			Debug.LogError("No player card with title: " + title);
			return;
		}

		Card original = allCards[title];
		instance.AddCardToDeck(original);
	}

	/// <summary>
	/// Clones the template with its actions and parks the copy inactive in the discard;
	/// AddCardToDeck does the same for the deck, while AddCardToHand leaves its copy active.
	/// </summary>
	public void AddCardToDiscard (Card c) {
		Debug.Log("AddCardToDiscard: " + c.title);
		GameObject newCardObj = Instantiate(c.gameObject);
		newCardObj.GetComponent<Card>().CopyActionsFrom(c);
		newCardObj.transform.SetParent(Utilities.PlayerDiscard().transform);
		newCardObj.SetActive(false);
	}

	public void AddCardToDeck (Card c) {
		GameObject newCardObj = Instantiate(c.gameObject);
		newCardObj.GetComponent<Card>().CopyActionsFrom(c);
		newCardObj.transform.SetParent(Utilities.PlayerDeck().transform);
		newCardObj.SetActive(false);
	}

	public void AddCardToHand (Card c) {
		var newCardObj = Instantiate(c.gameObject);
		newCardObj.GetComponent<Card>().CopyActionsFrom(c);
		newCardObj.transform.SetParent(Utilities.PlayerHand().transform);
		newCardObj.SetActive(true);
	}

	public void DoLootCard(int common, int rare, int epic, int legendary) {
		// Create a pool of cards to select from.
		int weightTotal = common + rare + epic + legendary;
		// A weighted pick across rarities: with weights 6, 3, 1, 0 the total is 10, so 0 to 5
		// picks common, 6 to 8 rare, and 9 epic. With all weights zero idx is 0 and no test
		// passes, so legendary is chosen.
		int idx = Random.Range(0, weightTotal);

		Card chosenCard;
		if (idx < common) {
			chosenCard = cardsByRarity[Rarity.Common][Random.Range(0, cardsByRarity[Rarity.Common].Count)];
		} else if (idx < common + rare) {
			chosenCard = cardsByRarity[Rarity.Rare][Random.Range(0, cardsByRarity[Rarity.Rare].Count)];
		} else if (idx < common + rare + epic) {
			chosenCard = cardsByRarity[Rarity.Epic][Random.Range(0, cardsByRarity[Rarity.Epic].Count)];
		} else {
			chosenCard = cardsByRarity[Rarity.Legendary][Random.Range(0, cardsByRarity[Rarity.Legendary].Count)];
		}

		Card lootCard = GameObject.Instantiate(chosenCard.gameObject).GetComponent<Card>();
		lootCard.CopyActionsFrom(chosenCard);
		// The copy waits in the loot window until AcceptLoot or DeclineLoot deals with it.
		ShowLootWindow(lootCard);
	}

	public void ShowLootWindow(Card c) {
		instance.windowLoot.SetActive(true);
		// Sets isModal without the open-window check that ShowCardSelectionWindow makes.
		isModal = true;
		Transform cardHolder = instance.windowLoot.transform.Find("CardPlaceholder").transform;

		c.gameObject.SetActive(true);
		// The heading and button text depend on typeDescription; any type other than Tool or
		// Maneuver gets the body-part text.
		if (c.typeDescription == "Tool") {
			instance.windowLoot.transform.Find("Title").GetComponent<Text>().text = "You found some old medical supplies...";
			instance.windowLoot.transform.Find("Button_Accept/Text").GetComponent<Text>().text = "Pick it up!";
		} else if (c.typeDescription == "Maneuver") {
			instance.windowLoot.transform.Find("Title").GetComponent<Text>().text = "You learned a new trick!";
			instance.windowLoot.transform.Find("Button_Accept/Text").GetComponent<Text>().text = "I'll use that!";
		} else {
			instance.windowLoot.transform.Find("Title").GetComponent<Text>().text = "You found a body part that's in good shape...";
			instance.windowLoot.transform.Find("Button_Accept/Text").GetComponent<Text>().text = "Stitch it on!";
		}
		c.transform.SetParent(cardHolder);
		c.transform.localScale = Vector3.one;
		c.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}

	public void ShowCardSelectionWindow(string windowTitle, System.Action<Card> cardSelectionCallback, bool hand, bool deck, bool discard, System.Func<Card, bool> filter = null, bool optional = true) {
		// Only one window may be open; a second request is logged and its callback is never
		// called.
		if (isModal) {
			Debug.LogError("A window is already open.");
			return;
		}
		instance.windowCardSelection.SetActive(true);
		instance.windowCardSelection.transform.Find("Title").GetComponent<Text>().text = windowTitle;
		isModal = true;
		instance.windowCardSelection.GetComponent<CardSelectionDialog>().AddCards(cardSelectionCallback, hand, deck, discard, filter);
		// An optional selection shows the decline button; a required one hides it.
		if (optional) {
			instance.windowCardSelection.transform.Find("Button_Decline").gameObject.SetActive(true);
		} else {
			instance.windowCardSelection.transform.Find("Button_Decline").gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// A fresh list each call, so callers may remove entries, as DamageRandomMonster does. It
	/// includes monsters that are dying but not yet gone.
	/// </summary>
	public List<Monster> AllMonsters() {
		List<Monster> result = new List<Monster>();
		for(int i = 0; i < monsterContainer.transform.childCount; ++i) {
			result.Add(monsterContainer.transform.GetChild(i).GetComponent<Monster>());
		}
		return result;
	}

	public void DamageAllMonsters(int amt, bool melee = true) {
		foreach (Monster m in instance.AllMonsters()) {
			m.DamageMonster(amt, melee);
		}
	}

	public void DamageRandomMonster(int amt, bool melee = true, Monster excluding = null) {
		var monsters = instance.AllMonsters();
		if (excluding != null) {
			// If the excluded monster is the only one left, no monster is hit.
			monsters.Remove(excluding);
		}
		if (monsters.Count > 0) {
			var index = Random.Range(0, monsters.Count);
			monsters[index].DamageMonster(amt, melee);
		}
	}

	public void AcceptLoot() {
		var card = instance.windowLoot.transform.GetComponentInChildren<Card>();
		// Moves the shown copy from the loot window into the discard before the window closes.
		Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(card);
		instance.CloseWindow(instance.windowLoot);
		instance.StartTravelMode();
	}

	public void DeclineLoot() {
		// Destroy object.
		var card = instance.windowLoot.transform.GetComponentInChildren<Card>();
		GameObject.Destroy(card.gameObject);

		// bonus.
		if (instance.NumWounds() > 0) {
			// Discard a wound from hand.
			for (int i = 0; i < Utilities.PlayerHand().transform.childCount; ++i) {
				var c = Utilities.PlayerHand().transform.GetChild(i).GetComponent<Card>();
				if (c.rarity == Rarity.Wound) {
					Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(c);
					break;
				}
			}
		} else {
			// Increase max endurance
			++instance.maxEndurance;
		}
		instance.CloseWindow(instance.windowLoot);
		instance.StartTravelMode();
	}

	public void CloseWindow(GameObject wnd) {
		wnd.SetActive(false);
		// Clears isModal whatever window is closed.
		isModal = false;
	}

	public void AddCardToDatabase(Rarity r, Card c) {
		c.gameObject.name = c.title;
		c.rarity = r;
		// Titles must be unique: Dictionary.Add throws on a title that is already there. The
		// template is also renamed and parented under the manager.
		allCards.Add(c.title, c);

		// additionally store cards by rarity
		cardsByRarity[r].Add(c);

		c.transform.SetParent(transform);
	}

	// Tutorials

	public void ShowTutorial(string s) {
		// The list is made on first use. A name is recorded only when a matching child is found,
		// so a missing tutorial is looked for again on the next call.
		if (shownTutorials == null) {
			shownTutorials = new List<string>();
		} else if (shownTutorials.Contains(s)) {
			return;
		}

		// Tutorial panels are found by matching a child's name to the string.
		var tutorialContainer = GameObject.Find("Tutorial").transform;
		for (int i = 0; i < tutorialContainer.childCount; ++i) {
			var child = tutorialContainer.GetChild(i);
			if (child.gameObject.name == s) {
				child.gameObject.SetActive(true);
				shownTutorials.Add(s);
				return;
			}
		}
	}
}
/// <summary>
/// Fades the canvas group out after showing it fully; a mouse release starts a fade back in, and
/// when the alpha reaches 1 the next scene in the build order loads.
/// </summary>
public class IntroTransition : MonoBehaviour {
    private bool isTransitioning = false;

    // Use this for initialization
    void Start () {
        GetComponent<CanvasGroup>().alpha = 1;
    }
	
	// Update is called once per frame
	void Update () {
        if (isTransitioning) {
            // Rises about one unit of alpha per second; the load call repeats each frame while
            // alpha stays at 1.
            GetComponent<CanvasGroup>().alpha += Time.deltaTime;
            if (GetComponent<CanvasGroup>().alpha >= 1.0f) {
                UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex+ 1);
            }
        } else {
            GetComponent<CanvasGroup>().alpha -= Time.deltaTime;
            if (Input.GetMouseButtonUp(0)) {
                isTransitioning = true;
            }
        }
	}
}
/// <summary>
/// A poison effect whose damage hits the monster once for each of its turns while duration is above
/// zero.
/// </summary>
public class PoisonStack {
	public int damage;
	public int duration;

	public PoisonStack(int damage, int duration) {
		this.damage = damage;
		this.duration = duration;
	}
}
/// <summary>
/// A player effect that takes amount off each hit, never below 1, while duration is above zero;
/// StartNewPlayerTurn counts it down.
/// </summary>
public class DamageReduction {
	public int amount;
	public int duration;

	public DamageReduction(int amount, int duration) {
		this.amount = amount;
		this.duration = duration;
	}
}
/// <summary>
/// A player effect that hits a melee attacker back for amount while duration is above zero.
/// </summary>
public class Thorns {
	public int amount;
	public int duration;

	public Thorns(int amount, int duration) {
		this.amount = amount;
		this.duration = duration;
	}
}
// Base class for Monster that is created as a prefab and injected into left editor pane.
public class Monster : MonoBehaviour {
	public string title;
	public string description;
	public int maxHitPoints;
	public MonsterType type;
	/// <summary>
	/// Also the starting maximum, since Start copies it into maxHitPoints.
	/// </summary>
	public int hitPoints = 2;
	public int attack = 2;
	/// <summary>
	/// Timers counted down by one each turn the monster acts; what each slot means is left to the
	/// monster's action.
	/// </summary>
	public int[] cooldown = new int[10];

	public System.Action<Monster> onMonsterAction;

	/// <summary>
	/// Turns left per condition; an entry at zero stays in the dictionary but HasCondition treats
	/// it as absent.
	/// </summary>
	public Dictionary<Condition, int> conditionTimers;
	private Animator animator;
	public string animationToUse = "Attack";
	public bool undead = false;
	public List<PoisonStack> poisonStacks;

	private CanvasGroup speechBubble;
	private Text speechText;

	void Start() {
		// Whatever hitPoints holds on the prefab becomes the cap used by HealMonster.
		maxHitPoints = hitPoints;
		conditionTimers = new Dictionary<Condition, int>();
		poisonStacks = new List<PoisonStack>();
		animator = GetComponent<Animator>();

		// Setup
		transform.Find("Graphics/Title").GetComponent<Text>().text = title;
		transform.Find("Graphics/Description").GetComponent<Text>().text = description;

		// Store component reference to object for interactions later
		speechBubble = transform.Find("Speech Bubble").GetComponent<CanvasGroup>();
		speechText = transform.Find("Speech Bubble/Speech Text").GetComponent<Text>();

		// Tags
		var tags = type.ToString();
        // The trait line shows the monster type, then "Undead" after a comma when the flag is set.
        if (undead) {
			if (tags != string.Empty) {
				tags += ", ";
			}
            tags += "Undead";
		}
		transform.Find("Graphics/Traits").GetComponent<Text>().text = tags;
	}

	void Update() {
		// update instrumentation
		transform.Find("Graphics/Health BG/hitPoints").GetComponent<Text>().text = hitPoints.ToString();
		transform.Find("Graphics/Attack Power/attack").GetComponent<Text>().text = attack.ToString();

		// Remove self when finished dying
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Base.Dead")) {
			// Remove monster
			transform.SetParent(null);
			GameObject.Destroy(gameObject);
		}
	}

	// Condition management

	public bool HasCondition(Condition c) {
		return conditionTimers.ContainsKey(c) && conditionTimers[c] > 0;
	}

	// Animation callback functions
	public bool Animation_Attacking() {
		// Returns true while the attack should hold the queue. The flag set in DoTurn keeps it
		// waiting; inside a state tagged BlockingAnimation the flag is cleared but waiting goes
		// on; once the state leaves that tag with the flag off, false ends the wait.
		if (animator == null) {
			return false;
		}
		if (animator.GetCurrentAnimatorStateInfo(0).IsTag("BlockingAnimation")) {
			animator.SetBool(animationToUse, false);
			return true;
		}
		if (animator.GetBool(animationToUse)) {
			return true;
		}
		return false;
	}

	// resolves fained, stunned, etc.
	// Returns damage actually done.
	public int DamageMonster(int amt, bool melee) {
		// A stoned monster takes no damage and 0 is returned.
		if (HasCondition(Condition.Stoned)) {
			Debug.LogError("Monster is stoned (420) -- show this to the player.");
			return 0;
		}

		if (melee) {
			// Offguard, Flying, other things player can get out of being hit in melee?
			// Can also check for "Demote" /// on monster that was attached from player demote ability.
		}

		// Damage is capped at remaining hit points: 5 damage on 3 hit points deals 3 and shows 3.
		amt = Mathf.Min(amt, hitPoints);  // At most it does the monster's health.
		hitPoints -= amt;

		GameObject newText = Instantiate(GameManager.instance.floatingDamageTextPrefab);
		newText.transform.SetParent(GameObject.Find("Bounds").transform);
		newText.transform.localScale = Vector3.one;
		newText.transform.position = transform.position;
		newText.GetComponent<Text>().text = amt.ToString();

		// Needs amt above zero, so hitting a monster already at zero deals 0 and does not call Die
		// again.
		if (hitPoints <= 0 && amt > 0) {
			Die();
		}
		return amt;
	}

	public void HealMonster(int amt) {
		if (HasCondition(Condition.Stoned)) {
			return;
		}
		// Clamped to missing hit points, the same way as HealPlayer.
		amt = Mathf.Min(maxHitPoints - hitPoints, amt);
		hitPoints += amt;

		GameObject newText = Instantiate(GameManager.instance.floatingHealingTextPrefab);
		newText.transform.SetParent(GameObject.Find("Bounds").transform);
		newText.transform.localScale = Vector3.one;
		newText.transform.position = transform.position;
		newText.GetComponent<Text>().text = amt.ToString();
	}

	public void AddPoisonStack(PoisonStack ps) {
		// Undead monsters say "Immune!" and keep no poison stack.
		if (undead) {
			DoMonsterSpeech("Immune!");
			return;
		}

		poisonStacks.Add(ps);
	}

	public void DoTurn() {
		// Take any damage over time.
		if (hitPoints <= 0) {
			return;
		}
		// Every active stack deals its damage and loses one turn; a stack that kills still lets
		// later stacks run on the dead monster, each dealing 0.
		foreach (PoisonStack ps in poisonStacks) {
			if (ps.duration > 0) {
				DamageMonster(ps.damage, false);  // Not melee because poison does not reset Off-Guard, etc.
				ps.duration--;
			}
		}

		// Did poison kill it?
		if (hitPoints <= 0) {
			return;
		}

		// Do rest of turn
		if (!HasCondition(Condition.Stunned) && !HasCondition(Condition.Stoned)) {
			// Take own action.
			if (onMonsterAction == null) {
				Debug.LogError("Monster '" + title + "' doesn't have any actions.");
			} else {
				onMonsterAction(this);
				// The attack flag is set after the action runs, and Animation_Attacking then holds
				// the turn loop until the animation ends.
				animator.SetBool(animationToUse, true);
			    GameManager.instance.EnqueueAnimation(this.Animation_Attacking);
			}

			// Tick down cooldown timers.
			for (int i = 0; i < cooldown.Length; ++i) {
				if (cooldown[i] > 0) {
					cooldown[i]--;
				}
			}
		}
		
		// Tick down conditions.
		var removeKeys = new List<Condition>(conditionTimers.Keys);
		foreach (var key in removeKeys) {
			if (conditionTimers[key] > 0) {
				conditionTimers[key] = conditionTimers[key] - 1;
			}
		}
	    GameManager.instance.playerConditionBox.UpdateConditions();
    }

	public void Die() {
		GameObject newText = Instantiate(GameManager.instance.floatingSkullPrefab);
		newText.transform.SetParent(GameObject.Find("Bounds").transform);
		newText.transform.localScale = Vector3.one;
		newText.transform.position = transform.position;
		// The "Die" trigger leads to the Dead state, where Update destroys the monster.
		animator.SetTrigger("Die");
	}

	public void DoMonsterSpeech(string s) {
		speechText.text = s;
		animator.SetTrigger("Speech");
	}

	public void ApplyCondition(Condition cond, int duration) {
		// Keeps the longer timer: with 2 turns of Stunned, applying 1 leaves 2 and applying 3 sets
		// 3.
		if (!conditionTimers.ContainsKey(cond) || conditionTimers[cond] < duration) {
			conditionTimers[cond] = duration;
		}
	}
}

/// <summary>
/// Also runs in the editor, so the width follows the child count while editing.
/// </summary>
[ExecuteInEditMode()]
public class ResizeGrid : MonoBehaviour {
	void Update () {
		var hzlGrp = GetComponent<HorizontalLayoutGroup>();
		int cardsInRow = 1;
		
		// With one card per row, totalRows equals the child count. Four children with spacing 10
		// and padding 5 and 5 give 4 × 160 + 10 = 650 wide; the height is kept.
		int totalRows = Mathf.CeilToInt(transform.childCount / (float)cardsInRow);

		GetComponent<RectTransform>().sizeDelta = new Vector2(
			totalRows * (150 + hzlGrp.spacing) + hzlGrp.padding.left + hzlGrp.padding.right, 
			GetComponent<RectTransform>().sizeDelta.y);
		var scrollRect = transform.parent.GetComponent<ScrollRect>();
		// Rebuilds the parent scroll view so it picks up the new width.
		scrollRect.Rebuild(CanvasUpdate.Prelayout);
	}
}
