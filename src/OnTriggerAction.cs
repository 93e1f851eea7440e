using UnityEngine;

/// <summary>
/// Handler for a pickup's trigger enter, stay or exit; gets the object that entered.
/// </summary>
public delegate void OnTriggerAction(GameObject other);
