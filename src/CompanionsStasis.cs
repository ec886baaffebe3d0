using UnityEngine;
using System.Collections.Generic;

// Holds the companions released at a transmutation portal, side by side, out of every level.
public class CompanionsStasis : MonoBehaviour {

	public List<Unit> unitsInStasis = new List<Unit> ();
	[SerializeField] private float slotSpacing = 1.5f;

	public void AddUnit (Unit unit) {
		unit.transform.SetParent (transform);
		unit.transform.localPosition = new Vector3 (unitsInStasis.Count * slotSpacing, 0f, 0f);
		unitsInStasis.Add (unit);
	}
}
