// Stand-in for the editor gizmo-icon helper IconManager: icons only exist in the editor, so these
// calls do nothing here.
using UnityEngine;

public static class IconManager
{
	public enum LabelIcon { Blue }

	public static void SetIcon(GameObject go, LabelIcon icon) { }
	public static void RemoveIcon(GameObject go) { }
}
