/*
 * Each frame, rotates the object to match the main camera's orientation.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour 
{
	public void Update()
	{
		transform.rotation = Quaternion.LookRotation(Camera.main.transform.forward, Camera.main.transform.up);
	}
}
