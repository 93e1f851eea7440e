/*
 * Draws a ribbon behind the object from a list of recent positions, each with its up direction and
 * height. It drops points older than MaxTime and rebuilds the mesh every frame. Enable fades the
 * trail in or out, and SetFlightHeight picks the height for new points.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeedTrail : MonoBehaviour
{
	public float DefaultHeight = 2.0f;
	public float FlightHeight = 0.5f;
	public float MaxTime = 0.6f;
	public float HighlightTime = 0.15f;

	private float height = 2.0f;
	
	private Mesh mesh;
	private float fade, fadeTarget;

	private bool isFlightHeight;
	
	private List<TrailSection> sections = new List<TrailSection>();
	
	public void Enable(bool value)
	{
		fadeTarget = value ? 1.0f : 0.0f;
		
		SetFlightHeight(isFlightHeight);
	}

	public void SetFlightHeight(bool value)
	{
		isFlightHeight = value;
		
		height = value ? FlightHeight : DefaultHeight;
	}
	
	private void Update()
	{
		Vector3 pos = transform.position;
		float time = Time.time;
		
		// Fades in at 5 per second and out at 2 per second, clamped so it never passes the target.
		if (fadeTarget > fade)
		{
			fade = Mathf.Clamp(fade + Time.deltaTime * 5.0f, fade, fadeTarget);
		}
		else
		{
			fade = Mathf.Clamp(fade - Time.deltaTime * 2.0f, fadeTarget, fade);
		}
		
		if (fade > float.Epsilon)
		{
			// The newest section sits at index 0. A new one is added only after moving more than
			// 0.01 from it, and none at all while fully faded.
			if (sections.Count == 0 || Vector3.Distance(sections[0].Position, pos) > 0.01f)
			{
				sections.Insert(0, new TrailSection(pos, transform.up, height, time));
			}
		}
		
		for (int i = sections.Count - 1; i >= 0; i--)
		{
			if (time - sections[i].Time > MaxTime)
			{
				sections.RemoveAt(i);
			}
		}
		
		if (mesh == null)
		{
			mesh = GetComponent<MeshFilter>().mesh;
		}
		
		if (mesh != null)
		{
			mesh.Clear();
			
			// With fewer than two sections, the cleared mesh stays empty.
			if (sections.Count > 1)
			{
				Vector3[] vertices = new Vector3[sections.Count * 2];
				Color[] colors = new Color[sections.Count * 2];
				Vector2[] uv = new Vector2[sections.Count * 2];
				int[] triangles = new int[(sections.Count - 1) * 2 * 3];
				
				Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
				
				float duration = time - sections[sections.Count - 1].Time;
				
				for (int i = 0; i < sections.Count; i++)
				{
					TrailSection s = sections[i];
					
					// U runs from 0 at the newest section to 0.5 at the oldest, because the age is
					// divided by twice the trail's duration.
					float itime = i == 0 ? 0.0f : Mathf.Clamp((time - s.Time) / (duration * 2.0f), 0.0f, 1.0f);
					// Alpha peaks at age HighlightTime. With fade 1, it is 0 at the newest
					// section, 1 at HighlightTime, and falls to 0 at the oldest, so an age halfway
					// through the rest gives 0.5.
					float ihighlight = time - s.Time > HighlightTime 
						? (time - s.Time - HighlightTime) / (duration - HighlightTime) 
						: 1.0f - (time - s.Time) / HighlightTime;

					Color color = Color.Lerp(new Color(1.0f, 1.0f, 1.0f, fade), new Color(1.0f, 1.0f, 1.0f, 0.0f), ihighlight * fade);
					
					vertices[i * 2] = worldToLocal.MultiplyPoint(s.Position);
					vertices[i * 2 + 1] = worldToLocal.MultiplyPoint(s.Position + s.Up * s.Height);
					uv[i * 2] = new Vector2(itime, 0.0f);
					uv[i * 2 + 1] = new Vector2(itime, 1.0f);
					colors[i * 2] = color;
					colors[i * 2 + 1] = color;
				}
							
				// Each pair of neighbouring sections becomes two triangles sharing an edge, for
				// example 0,1,2 and 2,1,3.
				for (int i = 0; i < triangles.Length / 6; i++)
				{
					triangles[i * 6] = i * 2;
					triangles[i * 6 + 1] = i * 2 + 1;
					triangles[i * 6 + 2] = i * 2 + 2;
					triangles[i * 6 + 3] = i * 2 + 2;
					triangles[i * 6 + 4] = i * 2 + 1;
					triangles[i * 6 + 5] = i * 2 + 3;
				}
				
				mesh.vertices = vertices;
				mesh.colors = colors;
				mesh.uv = uv;
				mesh.triangles = triangles;
			}
		}
	}
}

/// <summary>
/// Height is stored per section, so changing it only affects sections added afterwards.
/// </summary>
public class TrailSection
{
	public Vector3 Position;
	public Vector3 Up;
	public float Height;
	public float Time;

	public TrailSection(Vector3 position, Vector3 up, float height, float time)
	{
		Position = position;
		Up = up;
		Height = height;
		Time = time;
	}
}
