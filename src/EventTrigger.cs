using UnityEngine;

// Story trigger on a tile: the first player unit that stops there plays its message.
public class EventTrigger : MonoBehaviour {

	public string itemId;
	public Tile tile;
	public string label;
	// Triggers are not saved: a revisited level arms them again, and unique messages still show once.
	[SerializeField] private bool isPlayed;

	public void PlayTrigger (Unit unit) {
		if (!isPlayed && unit.unitDatas.unitFaction == Unit.UnitFaction.player) {
			isPlayed = true;
			DialogboxManager.Dm.ExecuteTriggerMessage (label);
		}
	}
}
