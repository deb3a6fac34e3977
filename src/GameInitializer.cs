/*
 * Builds the game's content at startup: it registers the travel-card encounters and the adventure
 * deck, then creates one inactive template per monster and stores it in
 * GameManager.instance.monsterDatabase under its title. Each monster's behaviour is a lambda on
 * onMonsterAction that picks speech, an animation name and an effect; each encounter's onCardDrawn
 * spawns monsters by title and onEncounterComplete grants loot or shows the win screen. Encounters
 * and monsters are linked only by title strings, so names passed to SpawnMonster must match titles
 * registered here. Encounters are created before monsters, which works because SpawnMonster is
 * only called inside the lambdas, when a card is drawn.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameInitializer : MonoBehaviour {
	public GameObject travelCardPrefab;
	public GameObject monsterCardPrefab;

	// Use this for initialization
	void Start () {
		CreateEncounters();
		CreateMonsters();
	}

	private void CreateMonsters()	{
		// Replaces any previous database; Dictionary.Add below throws if two monsters share a
		// title.
		GameManager.instance.monsterDatabase = new Dictionary<string, Monster>();

		// The Dragon
		GameObject dragon = GameObject.Instantiate(monsterCardPrefab);
		Monster monster = dragon.GetComponent<Monster>();
		// Templates are parented under this object and deactivated so they stay out of play.
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "The Dragon";
		monster.description = "How else could this have ended?";
		monster.hitPoints = 50;
		monster.attack = 5;
		// The dragon's cooldown starts at 2; the branches below react to its current value.
		monster.cooldown[0] = 2;
		monster.onMonsterAction += (m) => {
			// At cooldown 1 the dragon only speaks and plays Cast; at 0 or below it breathes fire
			// for attack * 2, which is 10 with attack 5.
			if(m.cooldown[0] == 1) {
				m.DoMonsterSpeech("<i>*Takes a Deep Breath*</i>");
				m.animationToUse = "Cast";
			} else if(m.cooldown[0] <= 0) {
				m.DoMonsterSpeech("<i>*Breaths Fire*</i>");
				m.animationToUse = "Attack";
				// Type is Ranged only for the fire damage call and is set to Melee afterwards.
				m.type = MonsterType.Ranged;
				GameManager.instance.DamagePlayer(m.attack * 2, m);
				m.type = MonsterType.Melee;
			} else if(Random.Range(0, 3) == 1) {
				m.DoMonsterSpeech("<i>*Tail Swipe*</i>");
				m.animationToUse = "Attack";
				GameManager.instance.DiscardRandomCard(true);
				GameManager.instance.DiscardRandomCard(true);
			} else {
				string[] lines = { "I will end you!", "I bet you taste great.", "NOM NOM NOM", "Feel the Wrath of Vexmaw!"};
				// Picks one of the four lines uniformly.
				m.DoMonsterSpeech(lines[Random.Range(0, lines.Length)]);
				m.animationToUse = "Attack";
				GameManager.instance.DamagePlayer(m.attack, m);
			}
		};
		// The template is registered under its title, the key that encounter lambdas pass to
		// SpawnMonster.
		GameManager.instance.monsterDatabase.Add(monster.title, monster);


		// Orc
		GameObject card  = GameObject.Instantiate(monsterCardPrefab);
		monster = card.GetComponent<Monster>();
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "Orc";
		monster.description = "A hulking brute.";
		monster.hitPoints = 2;
		monster.attack = 2;
		monster.onMonsterAction += (m) => {
			// Random.Range(0, 2) returns 0 or 1, so the orc attacks on about half its turns.
			switch(Random.Range(0, 2)) {
			case 0:
				m.DoMonsterSpeech("Orc smash weird-looking human...but not this turn.");
				m.animationToUse = "Cast";
				break;
			case 1:
				m.DoMonsterSpeech("ORC SMASH!");
				m.animationToUse = "Attack";
				GameManager.instance.DamagePlayer(m.attack, m);
				break;
			}
		};
		GameManager.instance.monsterDatabase.Add(monster.title, monster);



		// Orc Shaman
		card  = GameObject.Instantiate(monsterCardPrefab);
		monster = card.GetComponent<Monster>();
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "Orc Shaman";
		monster.description = "Has a healing aura that heals himself and his allies.";
		monster.hitPoints = 4;
		monster.attack = 2;
		// The shaman starts at cooldown 1; at 0 or below it calls HealMonster(1) on each monster
		// from AllMonsters instead of attacking, then resets the cooldown to 2.
		monster.cooldown[0] = 1;
		monster.onMonsterAction += (m) => {
			Debug.Log("m.cooldown[0]: " + m.cooldown[0]);
			if(m.cooldown[0] <= 0) {
				m.animationToUse = "Cast";
				foreach(Monster enemy in GameManager.instance.AllMonsters()) {
					enemy.HealMonster(1);
				}
				m.cooldown[0] = 2;
			} else {
				m.animationToUse = "Attack";
				GameManager.instance.DamagePlayer(m.attack, m);
			}
		};
		GameManager.instance.monsterDatabase.Add(monster.title, monster);


		// Orc Commander
		card  = GameObject.Instantiate(monsterCardPrefab);
		monster = card.GetComponent<Monster>();
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "Orc Commander";
		monster.description = "No smarter than the average orc, just bigger.";
		monster.hitPoints = 6;
		monster.attack = 4;
		monster.onMonsterAction += (m) => {
			// Both cases deal damage; they differ only in the line spoken.
			switch(Random.Range(0, 2)) {
			case 0:
				m.DoMonsterSpeech("Orc smash weird-looking human...but not this turn.");
				GameManager.instance.DamagePlayer(m.attack, m);
				break;
			case 1:
				m.DoMonsterSpeech("ORC SMASH!");
				GameManager.instance.DamagePlayer(m.attack, m);
				break;
			}
		};
		GameManager.instance.monsterDatabase.Add(monster.title, monster);

		// Skeleton
		card  = GameObject.Instantiate(monsterCardPrefab);
		monster = card.GetComponent<Monster>();
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "Skeleton";
		monster.description = "A rattling bunch of bones.";
		monster.hitPoints = 2;
		monster.attack = 1;
		// Marks the skeleton as undead; its action is a plain attack every turn.
		monster.undead = true;
		monster.onMonsterAction += (m) => {
			GameManager.instance.DamagePlayer(m.attack, m);

		};
		GameManager.instance.monsterDatabase.Add(monster.title, monster);


		// Necromancer
		card  = GameObject.Instantiate(monsterCardPrefab);
		monster = card.GetComponent<Monster>();
		monster.transform.SetParent(transform);
		monster.gameObject.SetActive(false);
		monster.title = "Necromancer";
		monster.description = "Gets lonely if he doesn't have enough friends.";
		monster.hitPoints = 5;
		monster.attack = 2;
		monster.type = MonsterType.Ranged;
		monster.onMonsterAction += (m) => {
			// While AllMonsters returns fewer than 3 entries the necromancer spawns a Skeleton
			// instead of attacking.
			if(GameManager.instance.AllMonsters().Count < 3) {
				m.animationToUse = "Cast";
				GameManager.instance.SpawnMonster("Skeleton");
			} else {
				m.animationToUse = "Attack";
				GameManager.instance.DamagePlayer(m.attack, m);
			}
		};
		GameManager.instance.monsterDatabase.Add(monster.title, monster);
	}

	private void CreateEncounters()	{
		GameObject card;
		// The encounter deck is located by the scene object's name.
		TravelDeck deck = GameObject.Find("Travel Card Container").GetComponent<TravelDeck>();

		// Orc
		card = GameObject.Instantiate(travelCardPrefab);
		TravelCard travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "Orc Party";
		travelCard.description = "You kick open the door and see three orcs drinking tea. They are upset at the interruption.";
		// SpawnMonster is called once per listed title, so repeats such as three Orcs request
		// three of the same monster.
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Orc");
			GameManager.instance.SpawnMonster("Orc");
			GameManager.instance.SpawnMonster("Orc");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(6, 3, 1, 0);
		};
		deck.AddEncounterToDatabase(travelCard);


		// Orc Patrol
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "Orc Patrol";
		travelCard.description = "The fact that they don't seem surprised to see you makes you a little nervous.";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Orc");
			GameManager.instance.SpawnMonster("Orc Shaman");
			GameManager.instance.SpawnMonster("Orc");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(6, 3, 2, 1);
		};
		deck.AddEncounterToDatabase(travelCard);



		// Orc Boss Fight
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "Orc Boss Fight";
		travelCard.description = "You're pretty sure this is how you get the good loot.";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Orc");
			GameManager.instance.SpawnMonster("Orc Commander");
			GameManager.instance.SpawnMonster("Orc Shaman");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(3, 3, 2, 1);
		};
		deck.AddEncounterToDatabase(travelCard);




		// Necro-Orkancy
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "Necro-Orkancy";
		travelCard.description = "And I thought LIVING orcs smelled bad!";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Orc");
			GameManager.instance.SpawnMonster("Necromancer");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(3, 3, 2, 1);
		};
		deck.AddEncounterToDatabase(travelCard);



		// ORC SMASH
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "ORC SMASH";
		travelCard.description = "";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Orc Commander");
			GameManager.instance.SpawnMonster("Orc Commander");
			GameManager.instance.SpawnMonster("Orc Commander");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(3, 3, 2, 1);
		};
		deck.AddEncounterToDatabase(travelCard);



		// Necromancy x3
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "Necromancy x3";
		travelCard.description = "";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("Necromancer");
			GameManager.instance.SpawnMonster("Necromancer");
			GameManager.instance.SpawnMonster("Necromancer");
		};
		travelCard.onEncounterComplete = () => {
			GameManager.instance.DoLootCard(3, 3, 2, 1);
		};
		deck.AddEncounterToDatabase(travelCard);



		// The Dragon
		card = GameObject.Instantiate(travelCardPrefab);
		travelCard = card.GetComponent<TravelCard>();
		travelCard.title = "The Dragon";
		travelCard.description = "";
		travelCard.onCardDrawn = () => {
			GameManager.instance.SpawnMonster("The Dragon");
		};
		travelCard.onEncounterComplete = () => {
			// Finishing The Dragon encounter shows the win screen instead of granting loot.
			GameManager.instance.WinScreen();
		};
		deck.AddEncounterToDatabase(travelCard);

		// Called last so every title named by the encounter sets is already registered.
		CreateAdventureDeck();
	}

	/// <summary>
	/// Adds encounter sets by title in the order below: ten fixed sets, five copies of a
	/// three-title set, and The Dragon as the final call, sixteen calls in all.
	/// </summary>
	private void CreateAdventureDeck()	{
		TravelDeck adventureDeck = GameObject.Find("Travel Card Container").GetComponent<TravelDeck>();

		adventureDeck.AddEncounterSet(new string[] { "Orc Party" });
		adventureDeck.AddEncounterSet(new string[] { "Orc Patrol" });
		adventureDeck.AddEncounterSet(new string[] { "Orc Party", "Orc Patrol" });
		adventureDeck.AddEncounterSet(new string[] { "Necro-Orkancy" });
		adventureDeck.AddEncounterSet(new string[] { "Necro-Orkancy", "Orc Patrol" });
		adventureDeck.AddEncounterSet(new string[] { "Orc Party" });
		adventureDeck.AddEncounterSet(new string[] { "Orc Boss Fight" });
		adventureDeck.AddEncounterSet(new string[] { "ORC SMASH" });
		adventureDeck.AddEncounterSet(new string[] { "Necromancy x3" });
		adventureDeck.AddEncounterSet(new string[] { "Orc Boss Fight", "ORC SMASH" });
		for(int i = 0; i < 5; i++) {
			adventureDeck.AddEncounterSet(new string[] { "ORC SMASH", "Necromancy x3", "Orc Boss Fight" });
		}
		adventureDeck.AddEncounterSet(new string[] { "The Dragon" });
	}
}
