/// <summary>
/// A callback with no arguments, run when a fade, dialog, timer or mover finishes.
/// </summary>
public delegate void VoidDelegate();
