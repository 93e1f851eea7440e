/*
 * Measures the frame rate once after StartLog is called. A slow result turns off shadows on every
 * light in the scene, and otherwise quality level 2 is set. The outcome is saved in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class QualitySettingsController : MainComponent
{
 	static DateTime m_TimeLogStarted;
	public float m_DeltaTime;
	float m_MiliSec;
	float m_FPS;

	/// <summary>
	/// This flag is static, so one StartLog call turns measuring on for every instance. It is
	/// cleared after the first full measurement.
	/// </summary>
	static bool m_LogFps = false;
	public static void StartLog()
	{
		m_LogFps = true;
		m_TimeLogStarted = DateTime.Now;
	}
	public void Update() 
	{
		if(m_LogFps)
		{
			CalcAverageFPS();
		}
	}

	int m_Tick = 0;
	List<float> m_FrameTimes = new List<float>();
	void CalcAverageFPS()
	{
		m_Tick++;
		const int checkTick = 15;
		// Only every 16th frame is sampled, because the tick must pass 15 and then resets to 0. A
		// result needs 21 samples, about 336 frames; 21 samples summing to 0.7 s give 30 fps,
		// which keeps shadows.
		if(m_Tick > checkTick) 
		{
			m_FrameTimes.Add(Time.deltaTime);
			const int limit = 20;
			if(m_FrameTimes.Count > limit)
			{
				float totalDT = 0;
				for(int i = 0; i < m_FrameTimes.Count; i++)
				{
					totalDT += (m_FrameTimes[i]);
				}
				float averageFrameRate = m_FrameTimes.Count / totalDT;
				
				// True when the average is below 28 fps, so shadows get switched off and
				// "ShadowsDisabled" is stored as 1.
				bool shadowsDisabled = averageFrameRate < 28;
				Debug.Log("avarage fps: "+averageFrameRate);
				PlayerPrefs.SetInt("ShadowsDisabled",shadowsDisabled?1:0);
				m_LogFps = false;
				if(shadowsDisabled)
				{
					var lights = FindObjectsOfType(typeof(Light)) as Light[];
					Debug.Log("disable shadows in quality settings: "+lights.Length);
					foreach(var light in lights)
					{
						light.shadows = LightShadows.None;
					}
				}
				else
				{
					QualitySettings.SetQualityLevel(2);
				}
				m_FrameTimes.Clear();
			}
			m_Tick = 0;
		}
	}
}
