/*
 * Serializable container for a list of LineHolder background entries.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BackgroundData
{
	public List<LineHolder> m_Backgrounds;

}
