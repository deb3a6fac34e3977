/*
 * A UI card whose play effects come from assignable delegates rather than its own code. Start
 * fills in the labels and hides stat icons once, and Update refreshes the attack and cost text
 * each frame while stepping any move animation. A drag begins only when the card is playable. On
 * release, a raycast under the pointer looks for a target. If one is found, the card spends
 * endurance, runs its delegates, goes to the discard pile, refreshes all condition boxes and may
 * end the turn. Otherwise it returns to the hand.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class Card : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public Rarity rarity;
	public string title = "Hand";
	public string description = "Punch your enemy for 1 damage";
	public string typeDescription = "Body Part";
	public int endCost = 2;
	public bool endsTurn = true;
	public System.Action<Card, Monster> onPlayedMonster;
	public System.Action<Card> onPlayed;
	public System.Action<Card> onDrawn;
	public System.Action<Card> onTurnStart;
	public System.Func<Card, Monster, int, int> onPlayerDamaged;
	public Playability playability;
	public int attack;
	private bool isDragging = false;

	public bool isAnimating = false;
	public Vector3 moveTarget;
	public System.Action<Card> onArrive;

	/// <summary>
	/// Raycasts and interaction are switched off so the card can't be grabbed mid-flight; Update
	/// then drives DoMoveTo until the target is reached.
	/// </summary>
	public void StartMoveAnimation(Vector3 target, System.Action<Card> onArrive) {
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		GetComponent<CanvasGroup>().interactable = false;
		this.moveTarget = target;
		this.onArrive = onArrive;
		this.isAnimating = true;
	}

	public void StopMoveAnimation() {
		isAnimating = false;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		GetComponent<CanvasGroup>().interactable = true;
	}

	private void DoMoveTo() {
		var c = transform.position;
		// Lerp by deltaTime*4 only covers a fraction of the gap each frame (about 6.7% at 60 fps),
		// so it never lands exactly and needs this 10-unit snap.
		if (Vector3.Distance(c, moveTarget) < 10) {
			// The animation stops before onArrive runs, so the callback can start a new move
			// without it being cancelled straight away.
			StopMoveAnimation();
			transform.position = moveTarget;
			if (onArrive != null) {
				onArrive(this);
			}
		} else {
			c = Vector3.Lerp(c, moveTarget, Time.deltaTime * 4);
			transform.position = c;
		}
	}

	public void Start() {
		transform.Find("Title").GetComponent<Text>().text = title;
		transform.Find("Description").GetComponent<Text>().text = description;
		Text type = transform.Find("Type").GetComponent<Text>();

		if (endsTurn) {
			transform.Find("Quick Action").gameObject.SetActive(false);
		}

		// Wound cards show just "Wound"; the others show the rarity followed by typeDescription,
		// e.g. "Common Body Part".
		if (rarity == Rarity.Wound) {
			type.text = "Wound";
		} else {
			type.text = rarity.ToString() + " " + typeDescription;
		}
		type.color = Utilities.ColorForRarity(rarity);

		transform.Find("Card Glow").GetComponent<Image>().color = type.color;

		// Buff cards keep the buff icon, attack cards keep the attack icon, and any
		// other value hides all stat displays.
		if (playability == Playability.Attack) {
			transform.Find("Stat-Buff").gameObject.SetActive(false);
		} else if (playability == Playability.Buff) {
			transform.Find("Stat-Attack").gameObject.SetActive(false);
		} else {
			transform.Find("Stat Text").gameObject.SetActive(false);
			transform.Find("Stat-Buff").gameObject.SetActive(false);
			transform.Find("Stat-Attack").gameObject.SetActive(false);
		}
	}

	void Update() {
		// This is rewritten every frame, so changes to attack or endCost appear without any extra
		// call.
		transform.Find("Stat Text").GetComponent<Text>().text = CalculatedAttack().ToString();
		transform.Find("Stat-Energy/Energy Text").GetComponent<Text>().text = endCost.ToString();

		if (isAnimating) {
			DoMoveTo();
		}
	}

	public int CalculatedAttack() {
		return attack;
	}

	public void DealDamage(Monster monster, int dmg, bool melee = true) {
		Debug.Log("DealDamage to: " + monster.gameObject.name);
		monster.DamageMonster(dmg, melee);
	}

	public bool IsPlayable() {
		// A card with neither play delegate can never be dragged, even while the game runs.
		return (!GameManager.instance.IsPaused()) && (onPlayed != null || onPlayedMonster != null);
	}

	/// <summary>
	/// Only the behaviour delegates are copied; text, cost, attack and onArrive stay as they are.
	/// </summary>
	public void CopyActionsFrom(Card c) {
		onPlayed = c.onPlayed;
		onPlayedMonster = c.onPlayedMonster;
		onDrawn = c.onDrawn;
		onPlayerDamaged = c.onPlayerDamaged;
	 	onTurnStart = c.onTurnStart;
	}

	public void OnEndDrag(PointerEventData eventData) {
		// This guard is needed because OnBeginDrag may have refused the drag while end-drag events
		// still arrive.
		if (!isDragging) return;
		isDragging = false;

		var results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(eventData, results);

		foreach (var r in results) {
			Monster monster = r.gameObject.GetComponent<Monster>();
			// Dropping on the container passes a null monster, which is allowed only when there is
			// no onPlayedMonster to receive it.
			if (monster != null || (onPlayedMonster == null && r.gameObject.name == "Monster Container")) {
				transform.SetParent(null);
				GameManager.instance.LoseEndurance(endCost, true);
				// This is decided before the decrement, so with quickCasts at 1 a turn-ending card
				// uses the quick cast and the turn continues.
				bool endTurn = endsTurn && GameManager.instance.quickCasts <= 0;
				if (GameManager.instance.quickCasts > 0) {
					GameManager.instance.quickCasts--;
				}
				if (onPlayedMonster != null) onPlayedMonster(this, monster);
				if (onPlayed != null) onPlayed(this);
				Utilities.PlayerDiscard().GetComponent<Deck>().AddCard(this);

				foreach (var m in GameManager.instance.AllMonsters()) {
					m.transform.GetComponentInChildren<ConditionBox>().UpdateConditions();
				}

				GameManager.instance.playerConditionBox.UpdateConditions();

				if (endTurn) {
					GameManager.instance.EndPlayerTurn();
				}

				return;
			}
		}

		// If nothing under the pointer accepted the card, it goes back to the hand.
		transform.SetParent(Utilities.PlayerHand().transform);
	}

	public void OnDrag(PointerEventData eventData) {
		if (!isDragging) return;
		transform.position = Input.mousePosition;
	}

	public void OnBeginDrag(PointerEventData eventData) {
		if (!IsPlayable()) return;
		isDragging = true;
		// While dragged, the card is moved out of the hand onto the Bounds object, then follows
		// the mouse in OnDrag.
		transform.SetParent(GameObject.Find("Bounds").transform);
	}

	public void DestroyCard() {
		transform.SetParent(null);
		Destroy(gameObject);
	}
}
