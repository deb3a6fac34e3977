/*
 * Rebuilds a row of status icons, one per active effect, each labelled with its remaining count in
 * a child named Duration. On Start it finds the nearest Monster among its ancestors;
 * UpdateConditions then clears the existing icons and draws either that monster's conditions and
 * poison stacks or, when no Monster ancestor exists, the player's effects read from GameManager.
 * Icons are drawn only for entries whose count is above zero. UpdateConditions relies on Start
 * having run, since before that monster is unset and the player branch is taken.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConditionBox : MonoBehaviour {
	/// <summary>
	/// Icon prefabs; each needs a child named Duration with a Text component.
	/// </summary>
	public GameObject prefabStunned;
	public GameObject prefabPoisoned;
	public GameObject prefabStoned;
	public GameObject prefabDamageReduction;
	public GameObject prefabThorns;
	public GameObject prefabFreeCasts;
	public GameObject prefabQuickCasts;
	public GameObject prefabBlocking;
	public GameObject prefabFlying;
	private Monster monster;

	// Use this for initialization
	void Start () {
		// Starts at the parent, so a Monster on this object itself is not found.
		for(Transform p = transform.parent; p != null; p = p.parent) {
			monster = p.GetComponent<Monster>();
			if(monster != null)
				break;
		}
	}
	
	public void UpdateConditions () 	{
		// Clear out the existing ones
		while(transform.childCount > 0) {
			// Destroy only takes effect at the end of the frame, so the child is also detached at
			// once; without that childCount would never drop and the loop would not end.
			Destroy(transform.GetChild(0).gameObject);
			transform.GetChild(0).SetParent(null);
		}

		if(monster != null) {
			DoMonsterIcons();
		} else {
			DoPlayerIcons();
		}

	}

	private void DoPlayerIcons()	{
		// Damage Reduction
		foreach(DamageReduction dr in GameManager.instance.damageReductions) {
			// Each damage reduction entry gets its own icon, so two active entries show two icons.
			if(dr.duration > 0) {
				GameObject icon = GameObject.Instantiate(prefabDamageReduction);
				icon.transform.SetParent(this.transform);
				icon.transform.localScale = Vector3.one;
				icon.transform.Find("Duration").GetComponent<Text>().text = dr.duration.ToString();
			}
		}

		// Thorns
		foreach(Thorns th in GameManager.instance.thorns) {
			if(th.duration > 0) {
				GameObject icon = GameObject.Instantiate(prefabThorns);
				icon.transform.SetParent(this.transform);
				icon.transform.localScale = Vector3.one;
				icon.transform.Find("Duration").GetComponent<Text>().text = th.duration.ToString();
			}
		}

		// Free Card Casts
		if(GameManager.instance.freeCasts > 0) {
			// Counters like free casts show a single icon labelled with the counter itself, e.g. 3
			// free casts gives one icon reading 3.
			GameObject icon = GameObject.Instantiate(prefabFreeCasts);
			icon.transform.SetParent(this.transform);
			icon.transform.localScale = Vector3.one;
			icon.transform.Find("Duration").GetComponent<Text>().text = GameManager.instance.freeCasts.ToString();
		}

		// Quick Card Casts
		if(GameManager.instance.quickCasts > 0) {
			GameObject icon = GameObject.Instantiate(prefabQuickCasts);
			icon.transform.SetParent(this.transform);
			icon.transform.localScale = Vector3.one;
			icon.transform.Find("Duration").GetComponent<Text>().text = GameManager.instance.quickCasts.ToString();
		}

		// Blocking
		if(GameManager.instance.blockHits > 0) {
			GameObject icon = GameObject.Instantiate(prefabBlocking);
			icon.transform.SetParent(this.transform);
			icon.transform.localScale = Vector3.one;
			icon.transform.Find("Duration").GetComponent<Text>().text = GameManager.instance.blockHits.ToString();
		}

		// Flying
		if(GameManager.instance.flying > 0) {
			GameObject icon = GameObject.Instantiate(prefabFlying);
			icon.transform.SetParent(this.transform);
			icon.transform.localScale = Vector3.one;
			icon.transform.Find("Duration").GetComponent<Text>().text = GameManager.instance.flying.ToString();

		}

	}

	private void DoMonsterIcons()	{
		// Conditions
		foreach(Condition c in monster.conditionTimers.Keys) {
			// Only Stunned and Stoned map to an icon here; poison is drawn by the separate loop
			// below.
			if(monster.conditionTimers[c] > 0) {
				GameObject icon = null;
				if(c == Condition.Stunned)
				{
					icon = GameObject.Instantiate(prefabStunned);
				// Don't need poison here b/c they have their own icon
				} else if(c == Condition.Stoned)
				{
					icon = GameObject.Instantiate(prefabStoned);
				} else
				{
					Debug.LogError("Tobin forgot a condition! " + c);
				}

				icon.transform.SetParent(this.transform);
				icon.transform.localScale = Vector3.one;
				icon.transform.Find("Duration").GetComponent<Text>().text = monster.conditionTimers[c].ToString();
			}
		}

		// Poison
		foreach(PoisonStack ps in monster.poisonStacks) {
			// One icon per poison stack that still has duration left.
			if(ps.duration > 0) {
				GameObject icon = GameObject.Instantiate(prefabPoisoned);
				icon.transform.SetParent(this.transform);
				icon.transform.localScale = Vector3.one;
				icon.transform.Find("Duration").GetComponent<Text>().text = ps.duration.ToString();
			}
		}
	}
}
