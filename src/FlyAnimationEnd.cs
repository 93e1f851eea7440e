/*
 * Ends the fly animation for a player. It returns the motor to its restart position, unlocks and
 * recentres the camera if this was the main player, then plays the idle clip and deactivates this
 * object.
 */
using UnityEngine;

public class FlyAnimationEnd : MonoBehaviour 
{
    public void EndAnimation(GameObject player)
    {
		Debug.Log("FLYING ANIMATION END");
        player.GetComponent<CustomCharacterMotor>().BackToRestartPosition(false);
        if (App.m_Instance.Get<Prefabs>().GetMainPlayer() == player)
        {
            App.m_Instance.Get<CameraFollow>().LockCameraPosition(false);
            App.m_Instance.Get<CameraFollow>().PositionToPlayer();
        }

        GetComponent<Animation>().Play("Animation_PowerUp_FlyIdle");
		gameObject.SetActive(false);
    }
}
