/*
 * On enable, sets the render queue of every child renderer's material to queue.
 */
using UnityEngine;

public class GUISetRenderQueue : MonoBehaviour
{
	public int queue = 2002;
	
	void OnEnable()
	{
		Renderer[] children = GetComponentsInChildren<Renderer>();
		foreach (Renderer child in children)
		{
			child.material.renderQueue = queue;
		}
	}
}
