using UnityEngine;

public class Deck : MonoBehaviour {

	public void AddCard(Card c) {
		// The card joins the pile at once; a shown card stays shown until it has flown there.
		c.transform.SetParent(transform);
		if (!c.gameObject.activeSelf) {
			return;
		}
		c.StartMoveAnimation(transform.position, (card) => {
			card.gameObject.SetActive(false);
		});
	}

	public void Shuffle() {
		for (int i = transform.childCount - 1; i > 0; i--) {
			transform.GetChild(Random.Range(0, i + 1)).SetSiblingIndex(i);
		}
	}

	public Card DrawCard() {
		// An empty deck takes back the discard pile first.
		if (transform.childCount == 0) {
			Transform discard = Utilities.PlayerDiscard().transform;
			while (discard.childCount > 0) {
				Card d = discard.GetChild(0).GetComponent<Card>();
				d.StopMoveAnimation();
				d.transform.SetParent(transform);
				d.gameObject.SetActive(false);
			}
			Shuffle();
		}
		if (transform.childCount == 0) {
			return null;
		}

		Card c = transform.GetChild(transform.childCount - 1).GetComponent<Card>();
		c.StopMoveAnimation();
		c.transform.SetParent(Utilities.PlayerHand().transform);
		c.transform.localScale = Vector3.one;
		c.gameObject.SetActive(true);
		if (c.onDrawn != null) {
			c.onDrawn(c);
		}
		return c;
	}
}
