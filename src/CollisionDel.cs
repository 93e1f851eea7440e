using UnityEngine;

/// <summary>
/// Handler for a collision relayed by CollisionDelegate; gets the other object.
/// </summary>
public delegate void CollisionDel(GameObject other);
