using UnityEngine;
using UnityEngine.UI;

public class TravelCard : MonoBehaviour
{
	public string title;
	public string description;

	//Run as long as the encounter is in play - usually used to grab a card or summon a monster
	public System.Action onCardDrawn;

	//Run after the encounter is complete, then discarded - usually used to grab gear, experience, or heal
	public System.Action onEncounterComplete;

	// Start is called before the first frame update
	void Start()
	{
		transform.Find("Title").GetComponent<Text>().text = title;
		transform.Find("Description").GetComponent<Text>().text = description;
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void Clicked()
	{
		// Removing the button first stops the picked card from being clicked a second time.
		Destroy(GetComponent<Button>());
		var parentDeck = GameObject.Find("Encounter Picker");
		var encounterDiscard = GameObject.Find("Travel Card Discard");

		//Set TCP off, this enables clicking
		parentDeck.SetActive(false);

		//Using a delegate because the functions exist on specific cards
		onCardDrawn();

		//Stash for later - run after the adventure completes + move to discard
		GameManager.instance.pendingEncounterReward = onEncounterComplete;

		//Discard un-picked cards
		for(int i = transform.parent.childCount - 1; i >= 0; i--)
		{
			Transform child = transform.parent.GetChild(i);
			if(child != transform)
			{
				// Discarded cards keep their components but lose their buttons, so they can't be
				// picked afterwards.
				child.SetParent(encounterDiscard.transform);
				Destroy(child.GetComponent<Button>());
				child.transform.localPosition = Vector3.zero;
				child.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			}
		}

		//Move picked card to play zone
		var current_encounter = GameObject.Find("In-Play Encounter");
		// The picked card is moved last, so the loop above only sees the cards that were not
		// picked.
		transform.SetParent(current_encounter.transform);
		transform.localPosition = Vector3.zero;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
	}
}
