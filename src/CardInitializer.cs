/*
 * Fills the card database and deals the starting deck when Start runs: NewCard turns one hidden
 * copy of cardPrefab into each card kind and registers it with GameManager under its rarity. A
 * card's behaviour is the delegates set on it here, which call back into GameManager, the card and
 * the monster passed in. Only after every kind exists are six Hand and four Forearm cards added to
 * the player deck by title, and the deck is then shuffled.
 */
using UnityEngine;

public class CardInitializer : MonoBehaviour {
	public GameObject cardPrefab;

	// Use this for initialization
	void Start () {
		// Comes first because AddCardToDeck is given only titles, those of the cards these calls
		// put in the database.
		CreateCards();

		// Starter deck
		for(int i = 0; i < 6; i++) {
			GameManager.instance.AddCardToDeck("Hand");
		}
		for(int i = 0; i < 4; i++) {
			GameManager.instance.AddCardToDeck("Forearm");
		}
		// Shuffle walks i from the last child down to 1, moving a random child among the first i+1
		// to index i; DrawCard takes the last child.
		Utilities.PlayerDeck().GetComponent<Deck>().Shuffle();
	}

	/// <summary>
	/// Defaults are attack 0 and endsTurn true; the card is returned so callers can attach more
	/// delegates.
	/// </summary>
	private Card NewCard(Rarity rarity, string title, string description, string type, int cost, Playability playability, int attack = 0, bool endsTurn = true) {
		// Templates are kept hidden and are never used in play directly.
		Card card = GameObject.Instantiate(cardPrefab).GetComponent<Card>();
		// Hidden at once, so the template stays out of Walk, Screen and clicks; Instantiate copies
		// the active flag, so copies of a template start hidden too.
		card.gameObject.SetActive(false);
		card.title = title;
		card.description = description;
		card.typeDescription = type;
		card.endCost = cost;
		card.playability = playability;
		card.attack = attack;
		card.endsTurn = endsTurn;
		GameManager.instance.AddCardToDatabase(rarity, card);
		return card;
	}

	private void CreateCards() {
		// Effect shared by the plain attack cards: one hit on the monster passed in for the card's
		// CalculatedAttack.
		System.Action<Card, Monster> hit = (c, m) => {
			c.DealDamage(m, c.CalculatedAttack());
		};

		// Starter
		NewCard(Rarity.Starter, "Hand", "Punch a monster.", "Body Part", 2, Playability.Attack, 1).onPlayedMonster = hit;
		NewCard(Rarity.Starter, "Forearm", "Block the next hit.", "Body Part", 1, Playability.Buff).onPlayed = (c) => {
			GameManager.instance.blockHits++;
		};
		// A wound has no play callback, so it can't be played.
		NewCard(Rarity.Wound, "Wound", "Can't be played. Three in hand and you die.", "Wound", 0, Playability.None).onDrawn = (c) => {
			GameManager.instance.CheckLoseCondition();
		};

		// Common
		NewCard(Rarity.Common, "Scalpel", "A quick cut.", "Tool", 1, Playability.Attack, 2, false).onPlayedMonster = hit;
		NewCard(Rarity.Common, "Bandage", "Heal 5 endurance.", "Tool", 1, Playability.Utility).onPlayed = (c) => {
			GameManager.instance.HealPlayer(5);
		};
		NewCard(Rarity.Common, "Leg", "Kick a monster and stun it.", "Body Part", 3, Playability.Attack, 2).onPlayedMonster = (c, m) => {
			c.DealDamage(m, c.CalculatedAttack());
			m.ApplyCondition(Condition.Stunned, 1);
		};
		NewCard(Rarity.Common, "Poison Needle", "Poison a monster for 3 turns.", "Tool", 1, Playability.Attack, 1).onPlayedMonster = (c, m) => {
			m.AddPoisonStack(new PoisonStack(c.CalculatedAttack(), 3));
		};

		// Rare
		NewCard(Rarity.Rare, "Thick Hide", "Take 2 less damage for 3 turns.", "Body Part", 2, Playability.Buff).onPlayed = (c) => {
			GameManager.instance.AddDamageReduction(new DamageReduction(2, 3));
		};
		NewCard(Rarity.Rare, "Bone Spurs", "Melee attackers take 1 damage for 3 turns.", "Body Part", 2, Playability.Buff).onPlayed = (c) => {
			GameManager.instance.AddThorns(new Thorns(1, 3));
		};
		// An Attack card that still sets onPlayed, not onPlayedMonster: it damages all monsters
		// through GameManager with one CalculatedAttack value.
		NewCard(Rarity.Rare, "Sweep", "Hit every monster.", "Maneuver", 3, Playability.Attack, 1).onPlayed = (c) => {
			GameManager.instance.DamageAllMonsters(c.CalculatedAttack());
		};
		NewCard(Rarity.Rare, "Wings", "Fly over melee attacks for 2 turns.", "Body Part", 3, Playability.Buff).onPlayed = (c) => {
			GameManager.instance.flying += 2;
		};

		// Epic
		NewCard(Rarity.Epic, "Stone Gaze", "Turn a monster to stone for 2 turns.", "Body Part", 3, Playability.Utility).onPlayedMonster = (c, m) => {
			m.ApplyCondition(Condition.Stoned, 2);
		};
		NewCard(Rarity.Epic, "Adrenaline", "Your next 2 cards are free and quick.", "Tool", 0, Playability.Buff, 0, false).onPlayed = (c) => {
			GameManager.instance.freeCasts += 2;
			GameManager.instance.quickCasts += 2;
		};
		NewCard(Rarity.Epic, "Ricochet", "Hit a monster, then another at random.", "Maneuver", 2, Playability.Attack, 2).onPlayedMonster = (c, m) => {
			c.DealDamage(m, c.CalculatedAttack());
			GameManager.instance.DamageRandomMonster(c.CalculatedAttack(), true, m);
		};
		NewCard(Rarity.Epic, "Third Eye", "Draw 2 cards.", "Body Part", 1, Playability.Utility, 0, false).onPlayed = (c) => {
			GameManager.instance.DrawCard(true);
			GameManager.instance.DrawCard(true);
		};

		// Legendary
		Card card = NewCard(Rarity.Legendary, "Second Heart", "Gain 5 max endurance. In hand: take 1 less damage.", "Body Part", 2, Playability.Buff);
		card.onPlayed = (c) => {
			GameManager.instance.ChangeMaxEndurance(5);
		};
		card.onPlayerDamaged = (c, m, damage) => {
			return damage - 1;
		};
		// Extra Arm gets both the shared hit and a turn-start hook that raises handMax by 1 on
		// each call.
		card = NewCard(Rarity.Legendary, "Extra Arm", "In hand: your hand limit is 1 higher.", "Body Part", 2, Playability.Attack, 3);
		card.onPlayedMonster = hit;
		card.onTurnStart = (c) => {
			GameManager.instance.handMax += 1;
		};
		NewCard(Rarity.Legendary, "Surgeon's Kit", "Remove a wound.", "Tool", 2, Playability.Utility).onPlayed = (c) => {
			GameManager.instance.ShowCardSelectionWindow("Choose a wound to remove.", (selection) => {
				selection.DestroyCard();
			}, true, false, true, CardSelectionDialog.Filter_IsWound);
		};
		NewCard(Rarity.Legendary, "Grave Robbing", "Take an attack card from your deck or discard.", "Maneuver", 2, Playability.Utility, 0, false).onPlayed = (c) => {
			GameManager.instance.ShowCardSelectionWindow("Choose a card to take.", (selection) => {
				// Moves the chosen card under the Player Hand; SetParent keeps its world position.
				selection.transform.SetParent(Utilities.PlayerHand().transform);
			}, false, true, true, CardSelectionDialog.Filter_IsAttack);
		};
	}
}
