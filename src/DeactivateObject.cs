using UnityEngine;

/// <summary>
/// Lets callers switch its own GameObject off through a public method.
/// </summary>
public class DeactivateObject : MonoBehaviour {

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
