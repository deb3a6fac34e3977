/*
 * A modal picker that moves cards out of the player's hand, deck and/or discard pile into its own
 * layout grid, waits for a click on one, then returns every card and hands the chosen one to a
 * callback. AddCards must run first: it resets the origin lists, stores the callback and moves the
 * cards in. Update detects the click by raycasting the UI, and SelectedCard closes the window
 * before invoking the callback. The three origin lists are the shared state that lets CloseWindow
 * send each card back where it came from.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CardSelectionDialog : MonoBehaviour {
	/// <summary>
	/// Every card taken from a source is recorded in its list whether or not it passed the filter,
	/// so CloseWindow can return all of them.
	/// </summary>
	private List<Card> cardsFromDeck;
	private List<Card> cardsFromDiscard;
	private List<Card> cardsFromHand;
	private GameObject grid;
	private Action<Card> cardSelectionCallback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// On mouse release, raycast all UI under the pointer and select the first hit that has a
		// Card and sits somewhere below this dialog.
		if (Input.GetMouseButtonUp(0))	{
			Debug.Log("GetMouseButtonUp");

			PointerEventData pointerData = new PointerEventData(EventSystem.current);

			pointerData.position = Input.mousePosition;

			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(pointerData, results);

			Debug.Log("Results: " + results.Count);

			foreach(RaycastResult result in results) {
				Debug.Log(result.gameObject.name);
				if(result.gameObject.GetComponent<Card>() != null) {
					// Walks up from the card itself; a match means the card is this dialog's child
					// or a deeper descendant, so cards elsewhere on screen are ignored.
					for(Transform p = result.gameObject.transform; p.parent != null; p = p.parent) {
						if(p.parent == this.transform) {
							Debug.Log("Got it!");

							SelectedCard(result.gameObject.GetComponent<Card>());
							// Returning here means one click selects at most one card.
							return;
						}
					}
				}
			}
		}
	}

	private void Init() {
		cardsFromDeck = new List<Card>();
		cardsFromDiscard = new List<Card>();
		cardsFromHand = new List<Card>();

		// GetComponentInChildren also searches this object itself; the first layout group found
		// becomes the grid that receives cards.
		grid = transform.GetComponentInChildren<HorizontalLayoutGroup>().gameObject;
	}

	public void AddCards(Action<Card> cardSelectionCallback, bool fromHand, bool fromDeck, bool fromDiscard, Func<Card, bool> filter) {
		Init();

		if(cardSelectionCallback == null) {
			Debug.LogError("cardSelectionCallback is null?!?");
			CloseWindow();
			return;
		}

		this.cardSelectionCallback = cardSelectionCallback;

		if(fromHand) {
			GameObject hand = Utilities.PlayerHand();

			// Always takes child 0 because reparenting removes it from the hand, so the loop ends
			// once the hand is empty.
			while(hand.transform.childCount > 0) {
				Card card = hand.transform.GetChild(0).GetComponent<Card>();

				cardsFromHand.Add(card);

				if(filter == null || filter(card))
					card.transform.SetParent(grid.transform);
				else  {
					// Cards rejected by the filter are detached and hidden but still listed, so
					// CloseWindow brings them back.
					card.transform.SetParent(null);
					card.gameObject.SetActive(false);
				}

			}
		}

		if(fromDeck) {
			GameObject deck = Utilities.PlayerDeck();

			while(deck.transform.childCount > 0) {
				Card card = deck.transform.GetChild(0).GetComponent<Card>();
				// Deck cards are activated and rescaled to 1 before display; hand cards skip this
				// step.
				card.gameObject.SetActive(true);
				card.transform.localScale = Vector3.one;

				cardsFromDeck.Add(card);

				if(filter == null || filter(card))
					card.transform.SetParent(grid.transform);
				else  {
					card.transform.SetParent(null);
					card.gameObject.SetActive(false);
				}
			}
		}

		if(fromDiscard) {
			GameObject discard = Utilities.PlayerDiscard();

			while(discard.transform.childCount > 0) {
				Card card = discard.transform.GetChild(0).GetComponent<Card>();
				card.gameObject.SetActive(true);
				card.transform.localScale = Vector3.one;
				cardsFromDiscard.Add(card);

				if(filter == null || filter(card))
					card.transform.SetParent(grid.transform);
				else  {
					card.transform.SetParent(null);
					card.gameObject.SetActive(false);
				}
			}
		}

		// Forces the layout to rebuild now so the grid reflects the newly added children.
		Canvas.ForceUpdateCanvases();
	}

	public void SelectedCard(Card c) {
		Debug.Log("SelectedCard");

		// CloseWindow runs first, so the callback sees every card already back in its origin, and
		// the parent check below works because hand cards have just been reparented to the hand.
		CloseWindow();
		cardSelectionCallback(c);

		// Was the card from the player's hand
		if(c.transform.parent == Utilities.PlayerHand().transform) {
			c.StopMoveAnimation();
			c.gameObject.SetActive(true);
		}
	}

	public void CloseWindow() {
		// Move the cards back to the lists they've came from
		foreach(Card c in cardsFromHand) {
			c.transform.SetParent(Utilities.PlayerHand().transform);
			c.gameObject.SetActive(true);
		}

		foreach(Card c in cardsFromDeck) {
			Utilities.PlayerDeck().GetComponent<Deck>().AddCard(c);
		}

		foreach(Card c in cardsFromDiscard) {
			Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(c);
		}

		// Fresh lists mean a repeated call does not move the same cards again.
		cardsFromDeck = new List<Card>();
		cardsFromDiscard = new List<Card>();
		cardsFromHand = new List<Card>();

		// The deck is shuffled on every close, even when no cards came from it.
		Utilities.PlayerDeck().GetComponent<Deck>().Shuffle();
		GameManager.instance.CloseWindow(gameObject);
	}

	/// <summary>
	/// Static predicates meant for the filter argument of AddCards.
	/// </summary>
	public static bool Filter_IsWound(Card c)	{
		return c.rarity == Rarity.Wound;
	}

	public static bool Filter_NotWound(Card c) {
		return c.rarity != Rarity.Wound;
	}

	public static bool Filter_IsAttack(Card c) {
		return c.playability == Playability.Attack;
	}
}
