/*
 * Defines shared game enums and a Utilities component whose static helpers map a card rarity to a
 * color set in the editor and find the player's hand, deck and discard by scene name.
 */
using UnityEngine;

public enum Condition
{
	Stunned,
	Stoned
}

public enum MonsterType
{
	Melee,
	Ranged
}

public enum Playability
{
	None,
	Attack,
	Buff,
	Utility
}

public enum Rarity
{
	Wound,
	Starter,
	Common,
	Rare,
	Epic,
	Legendary,
	Spawned
}

// Storing game utilities and colors here for easier access
public class Utilities : MonoBehaviour
{
	public Color colorCommon;
	public Color colorRare;
	public Color colorEpic;
	public Color colorLegendary;
	public Color colorWound;

	static Utilities instance = null;
	public static Color ColorForRarity(Rarity r)
	{
		// The first call finds the scene's Utilities component and caches it for later calls.
		if(instance == null) { instance = GameObject.FindObjectOfType<Utilities>(); }

		switch(r)
		{
			case Rarity.Rare:
				return instance.colorRare;
			case Rarity.Epic:
				return instance.colorEpic;
			case Rarity.Legendary:
				return instance.colorLegendary;
			case Rarity.Wound:
				return instance.colorWound;
			// Starter, Spawned and any unlisted value fall through to the common color.
			case Rarity.Common:
			case Rarity.Starter:
			case Rarity.Spawned:
			default:
				return instance.colorCommon;
		}
	}

	/// <summary>
	/// GameObject.Find searches active objects only, so an inactive hand yields null.
	/// </summary>
	public static GameObject PlayerHand()
	{
		return GameObject.Find("Player Hand");
	}

	public static GameObject PlayerDeck()
	{
		return GameObject.Find("Player Deck");
	}

	public static GameObject PlayerDiscard()
	{
		return GameObject.Find("Player Discard");
	}
}
