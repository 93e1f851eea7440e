/// <summary>
/// Called once when a GUI rotation has settled.
/// </summary>
public delegate void RotationEnd();
