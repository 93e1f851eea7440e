using UnityEngine;

/// <summary>
/// Handler for a mouse event on a collider button; gets the mouse position.
/// </summary>
public delegate void OnMouseAction(Vector3 mousePosition);
