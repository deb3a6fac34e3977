using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TravelDeck : MonoBehaviour
{
	public GameObject travelCardPicker;

	public GameObject travelCardPickerContainer;

	//Encounter cards for game setup
	public Dictionary<string, TravelCard> encounterDatabase;

	//List of sets of encounter cards to pick from, stored in order of game stage
	Queue<List<TravelCard>> encounterSets;

	void OnEnable()
	{
		encounterDatabase = new Dictionary<string, TravelCard>();
		encounterSets = new Queue<List<TravelCard>>();
	}

	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void AddEncounterSet(string[] tc_names)
	{
		List<TravelCard> encounterSet = new List<TravelCard>();
		foreach(string tc_name in tc_names)
		{
			// An unknown name is logged and left out of the set.
			TravelCard tc = AddEncounterToDeck(tc_name);
			if (tc != null) {
				encounterSet.Add(tc);
			}
		}
		encounterSets.Enqueue(encounterSet);
	}

	public void AddEncounterToDatabase(TravelCard tc)
	{
		//Encounter cards are stored as prefabs
		encounterDatabase.Add(tc.title, tc);
	}

	TravelCard AddEncounterToDeck(string name)
	{
		if(!encounterDatabase.ContainsKey(name))
		{
			Debug.LogError("No encounter card for: " + name);
			return null;
		}

		// Delegates are not carried over by Instantiate, so they are copied from the database
		// entry by hand.
		TravelCard tc = Instantiate(encounterDatabase[name].gameObject).GetComponent<TravelCard>();
		tc.onCardDrawn = encounterDatabase[name].onCardDrawn;
		tc.onEncounterComplete = encounterDatabase[name].onEncounterComplete;
		tc.transform.SetParent(transform);
		// Copies wait inactive as children of the deck until their set is drawn.
		tc.gameObject.SetActive(false);

		return tc;
	}

	public void DrawTravelCard()
	{
		// Checks deck children, not the queue; Dequeue throws when no sets remain even if children
		// do.
		if(transform.childCount == 0)
		{
			Debug.LogError("Travel deck is empty.");
			return;
		}
		//Grab a set from the queue
		List<TravelCard> cardSet = encounterSets.Dequeue();

		//Pull card out of deck
		foreach(TravelCard cardPrefab in cardSet)
		{
			// Looks the card up by its current sibling index, which gives the same card it was
			// queued as.
			TravelCard card = transform.GetChild(cardPrefab.transform.GetSiblingIndex()).GetComponent<TravelCard>();

			card.transform.SetParent(travelCardPickerContainer.transform);
			card.transform.localPosition = Vector3.zero;
			card.transform.localScale = Vector3.one;
			card.gameObject.SetActive(true);
		}

		//Enable Travel Card picker
		travelCardPicker.SetActive(true);
	}
}
