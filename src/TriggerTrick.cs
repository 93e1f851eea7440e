/*
 * On entry, plays a narration for the entering player's motor when the app instance exists, then
 * makes that motor perform a trick.
 */
using UnityEngine;

public class TriggerTrick : CollectableBase {
	protected override void ActionEnter (GameObject player) {
		if(App.m_Instance != null)
			App.m_Instance.Get<Sounds>().PlayNarrationFor(Narrations.SpecialAnimation, player.GetComponent<CustomCharacterMotor>(), 0.7f);

		player.GetComponent<CustomCharacterMotor>().DoTrick();
	}
}
