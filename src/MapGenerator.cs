/*
 * Builds a level run by appending platform templates, LineHolder objects from a kingdom asset,
 * onto one shared main path and onto shared point-drawing elements. Initialize must run first: it
 * creates one element per distinct part name across all platforms and backgrounds, links the mesh
 * generators to the main path and applies any override sequence. AddPlatform then picks a
 * platform, records in m_ActivePoints how many points each element receives, extends the path from
 * its end, and places objects relative to the joint. DeletePlatforms later removes points platform
 * by platform in the order they were added, using those counts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
public class MapGenerator : MonoBehaviour
{
    #region FIELDS
    #region PUBLIC
    public List<MeshDrawing> m_Meshes = new List<MeshDrawing>();
    public string m_LevelName = "Level1";
    public string m_LevelType = "Forest";

    public int m_DifficultyLevel;

    public int[] m_Sequence;

    public GenerationItemsAnalogSO m_Analogs;
    public GenerationItemsSO m_Kingdom;

    public PathDrawing m_MainPath;
    #endregion
    #region PRIVATE
    /// <summary>
    /// While a side's ignore flag is set in endless mode, further platforms with that side in their
    /// name are rejected for 20 seconds after the start time below.
    /// </summary>
    private bool m_IgnorePlatformRight;
    private bool m_IgnorePlatformLeft;
    private float m_TimeIgnoreStartedRight;
    private float m_TimeIgnoreStartedLeft;
    /// <summary>
    /// Set when a flying platform was requested but not yet placed, so that the next AddPlatform
    /// swaps it in.
    /// </summary>
    private bool m_TryGenerateFlyPlatform;
    /// <summary>
    /// Starts at 20, and Reset restores it. AddGenerationMeshes passes m_PathCount - 20 to each
    /// mesh, and DeletePlatforms increases it.
    /// </summary>
    int m_PathCount = 20;
    /// <summary>
    /// The main path index where the current platform's objects are anchored: the last path point
    /// before this platform's path is appended.
    /// </summary>
    private int m_StartingIndex;
    private int m_PlatformIndex;
    private int m_DeleteIndex;
    /// <summary>
    /// Point count of the last path template added. AddObjects and AddOffsetObjects use it to find
    /// where that segment starts on the main path.
    /// </summary>
    private int m_LastPathCountAdd;
    /// <summary>
    /// For each element name there is one entry per added platform, holding how many points that
    /// platform contributed. m_DeleteIndex walks these entries oldest first.
    /// </summary>
    private Dictionary<string, List<int>> m_ActivePoints = new Dictionary<string, List<int>>();
    /// <summary>
    /// Keys are "PATH", "Line_" plus the analog name, or "Offset_" plus the analog name.
    /// </summary>
    private Dictionary<string, BaseDrawing> m_AvailableElements = new Dictionary<string, BaseDrawing>();
    /// <summary>
    /// Background holders grouped by level type, read using m_LevelType.
    /// </summary>
    private Dictionary<string, List<LineHolder>> m_Backgrounds = new Dictionary<string, List<LineHolder>>();
    #endregion
    #endregion
    #region METHODS
    public void Initialize()
    {
        InitPartsFromKingdom();
        InitMeshGenerations();
        ApplySequence();
    }

    public void Reset()
    {
        // Points and elements are destroyed before the dictionaries are cleared, because the
        // elements are reachable only through m_AvailableElements.
        foreach (var e in m_AvailableElements.Values)
        {
            e.DeleteAllPoints();
            Destroy(e.gameObject);
        }
        m_ActivePoints.Clear();
        m_AvailableElements.Clear();
        m_Backgrounds.Clear();
        m_StartingIndex = 0;
        m_PlatformIndex = 0;
        m_DeleteIndex = 0;
        m_LastPathCountAdd = 0;
        m_PathCount = 20;
    }

    #region SETTERS AND GETTERS
    public void SetLevelName(string levelName)
    {
        m_LevelName = levelName;
    }
    public void SetSequence(string seq)
    {
        // Expects integers separated by single spaces, so "3 0 2" gives [3, 0, 2]. int.Parse
        // throws on anything else, including an empty piece from a doubled space.
        string[] nums = seq.Split(' ');

        int[] newSequence = new int[nums.Length];

        for (int i = 0; i < newSequence.Length; i++)
        {
            newSequence[i] = int.Parse(nums[i]);
        }
        m_Sequence = newSequence;
    }
    public void SetSequence(int[] seq)
    {
        m_Sequence = seq;
    }
    public void SetLevelType(string type)
    {
        m_LevelType = type;
    }

    public GenerationItemsSO GetKingdom()
    {
        return m_Kingdom;
    }
    public void SetKingdom(GenerationItemsSO kingdom)
    {
        m_Kingdom = kingdom;
    }
    public float GetPathDistance()
    {
        float length = 0;
        if (m_MainPath == null)
            return 0;
        // Sums the straight segment lengths between consecutive main path points. The result is 0
        // without a path or with fewer than two points.
        for (int i = 1; i < m_MainPath.m_Points.Count; ++i)
            length += Vector3.Distance(m_MainPath.m_Points[i].position, m_MainPath.m_Points[i - 1].position);
        return length;
    }
    public void AddBackground(string type, List<LineHolder> backgrounds)
    {
        // Dictionary.Add throws if the type already has a list. Backgrounds must be added before
        // Initialize for their elements to be created.
        m_Backgrounds.Add(type, backgrounds);
    }

    #endregion
    #region PLATFORM GENERATION
    public void AddRandomPart()
    {
        AddPlatform(-1, m_DifficultyLevel);
    }
    public void AddRandomPlatformAtLevel(int level)
    {
        AddPlatform(-1, level);
    }
    public void AddSequencePlatform(int index)
    {
        // The predefined sequence entry at index is the platform index within the current
        // difficulty level.
        AddPlatform(m_Kingdom.m_Levels[m_DifficultyLevel].m_PredefinedLevelSequence[index], m_DifficultyLevel);
    }
    public void AddSequencePlatformAtLevel(int index, int level)
    {
        AddPlatform(m_Kingdom.m_Levels[level].m_PredefinedLevelSequence[index], level);
    }

    public void AddGenerationMeshes()
    {
        for (int i = 0; i < m_Meshes.Count; ++i)
        {
            // The offset is 0 until DeletePlatforms raises m_PathCount above 20.
            m_Meshes[i].CreateMeshFromPath(m_PathCount - 20);
        }
    }
    public void DeletePlatforms()
    {
        // Removes the oldest platform's points from the front of every element except the path,
        // whose points stay. The path count instead grows by that platform's path points minus the
        // shared joint: a 6-point path entry adds 5 to m_PathCount.
        foreach (string key in m_ActivePoints.Keys)
        {
            for (int i = 0; i < m_ActivePoints[key][m_DeleteIndex]; ++i)
            {
                if (key != "PATH")
                {
                    m_AvailableElements[key].DeletePoint(0);
                }
            }
        }
        m_PathCount += m_ActivePoints["PATH"][m_DeleteIndex] - 1;
        m_DeleteIndex++;
    }
    #endregion
    #region PRIVATE
    private void ApplySequence()
    {
        Debug.Log(m_Sequence != null);
        // A null or empty sequence leaves the kingdom's predefined sequence unchanged. Otherwise
        // it replaces the entry of the current difficulty level.
        if (m_Sequence != null && m_Sequence.Length > 0)
        {
            Debug.Log("ApplySequence OK." + m_Sequence.Length);
            m_Kingdom.m_Levels[m_DifficultyLevel].m_PredefinedLevelSequence = m_Sequence;
        }
    }

    private void InitMeshGenerations()
    {
        for (int i = 0; i < m_Meshes.Count; ++i)
        {
            m_Meshes[i].SetPath(m_MainPath);
        }
    }

    private void InitPartsFromKingdom()
    {
        List<LineHolder> holders = new List<LineHolder>();

        for (int i = 0; i < m_Kingdom.m_Levels.Length; ++i)
        {
            for (int j = 0; j < m_Kingdom.m_Levels[i].m_LevelPlatforms.Length; ++j)
            {
                holders.Add(m_Kingdom.m_Levels[i].m_LevelPlatforms[j]);
            }
        }
        // Backgrounds join the holders only if any were added, and m_Backgrounds must then contain
        // m_LevelType.
        if (m_Backgrounds.Keys.Count > 0)
        {
            for (int i = 0; i < m_Backgrounds[m_LevelType].Count; i++)
            {
                holders.Add(m_Backgrounds[m_LevelType][i]);
            }
        }

        for (int i = 0; i < holders.Count; ++i)
        {
            for (int j = 0; j < holders[i].m_PartObjects.Count; ++j)
            {
                // Names merge duplicates. Every PathDrawing maps to the single "PATH" element, and
                // object parts share one element per drawing kind and analog name.
                var name = string.Empty;
                if (holders[i].m_PartObjects[j] is PathDrawing)
                {
                    name = "PATH";
                    if (!m_AvailableElements.ContainsKey(name))
                    {
                        var pathDrawing = AddGenerationPart(holders[i].m_PartTypes[j], name);
                        m_AvailableElements.Add(name, pathDrawing);
                        // Object elements read m_MainPath in AddGenerationPart when they are
                        // created, so they receive this path only if created after it.
                        m_MainPath = (PathDrawing)pathDrawing; //make the main path ref
                    }
                }
                else if (holders[i].m_PartObjects[j] is ObjectDrawingOffset)
                {
                    GameObject analog = m_Analogs.GetAnalog(((ObjectDrawing)holders[i].m_PartObjects[j]).m_SourceObject, m_LevelType);
                    name = "Offset_" + analog.name;
                    if (!m_AvailableElements.ContainsKey(name))
                    {
                        var objDrawing = AddGenerationPart(holders[i].m_PartTypes[j], name, analog);
                        m_AvailableElements.Add(name, objDrawing);
                    }
                }
                else
                {
                    GameObject analog = m_Analogs.GetAnalog(((ObjectDrawing)holders[i].m_PartObjects[j]).m_SourceObject, m_LevelType);
                    name = "Line_" + analog.name;
                    if (!m_AvailableElements.ContainsKey(name))
                    {
                        var objDrawing = AddGenerationPart(holders[i].m_PartTypes[j], name, analog);
                        m_AvailableElements.Add(name, objDrawing);
                    }
                }
            }
        }
        // Gives every element a history list for AddPlatform to append to.
        foreach (var name in m_AvailableElements.Keys)
        {
            if (!m_ActivePoints.ContainsKey(name))
                m_ActivePoints.Add(name, new List<int>());
        }
    }

    private BaseDrawing AddGenerationPart(LineTypes type, string partName, GameObject source = null)
    {
        GameObject go = new GameObject();
        go.name = partName;
        go.transform.parent = gameObject.transform;
        // The enum value selects the component type from LineSysTypes.m_Types.
        var part = go.AddComponent(LineSysTypes.m_Types[(int)type]) as BaseDrawing;

        // Uses exact type comparison. Object elements are bound to the main path with snapping on,
        // take the analog as their source, and call CreatePool on its transform.
        if (typeof(ObjectDrawing) == part.GetType() || typeof(ObjectDrawingOffset) == part.GetType())
        {
            ((ObjectDrawing)part).m_Path = m_MainPath;
            ((ObjectDrawing)part).m_Snap = true;
            ((ObjectDrawing)part).m_SourceObject = source;
            ((ObjectDrawing)part).m_SourceObject.transform.CreatePool();
        }
        return part;
    }
    /// <summary>
    /// index -1 picks a random platform of the level. A rejected pick is retried by calling again
    /// with index -1, a random platform of the same level.
    /// </summary>
    private void AddPlatform(int index = -1, int level = 0)
    {
        // m_PlatformIndex keeps the chosen index, and a re-roll overwrites it.
        m_PlatformIndex = index == -1 ? Random.Range(0, m_Kingdom.m_Levels[level].m_LevelPlatforms.Length) : index;
        LineHolder platform = m_Kingdom.m_Levels[level].m_LevelPlatforms[m_PlatformIndex];
        // Fly handling takes two calls. The first only sets m_TryGenerateFlyPlatform and keeps the
        // pick. The next swaps in the platform named Path240Platform01 and clears the flag. If the
        // level has no such platform, the flag stays set and the pick is kept.
        if (m_TryGenerateFlyPlatform || App.m_Instance.Get<LetterCollecting>().ForceFlying())
        {
            LineHolder flyPlatform = null;
            foreach (LineHolder p in m_Kingdom.m_Levels[level].m_LevelPlatforms)
            {
                //hledá se lítací platforma
                if (p.name == "Path240Platform01")
                {
                    Debug.Log("FOUND FLY PLATFORM");
                    flyPlatform = p;
                    break;
                }
            }

            if (m_TryGenerateFlyPlatform && flyPlatform != null)
            {
                Debug.Log("FORCE LOAD FLY PLATFORM: " + System.DateTime.Now.TimeOfDay);
                platform = flyPlatform;
                m_TryGenerateFlyPlatform = false;
            }
            else
            {
                if (m_TryGenerateFlyPlatform && !flyPlatform)
                {
                    Debug.Log("I WANTED TO LOAD PLATFORM, BUT THERE WAS NO SUCH IN LIST = BAD DIFFICULTY: " + System.DateTime.Now.TimeOfDay);
                }
                else
                {
                    Debug.Log("LOAD FLY PLATFORM NEXT TIME: " + System.DateTime.Now.TimeOfDay);
                }
                m_TryGenerateFlyPlatform = true;
            }
        }
        else if (App.m_Instance.Get<Levels>().IsPlayingEndless() && platform.name == "Path240Platform01")
        {
            AddPlatform(-1, level);
            return;
        }

        //only a check no matter where the platform is created from
        if (App.m_Instance.Get<Levels>().IsPlayingEndless())
        {
            // A side's first platform opens a 20-second window. Another platform with that side
            // within the window is re-rolled, and one after the window closes it and is accepted.
            // Example: Left at t=0 is accepted, t=5 is re-rolled, t=25 is accepted, and the next
            // Left opens a new window.
            if (platform.name.Contains("Left"))
            {
                if (!m_IgnorePlatformLeft)
                {
                    Debug.Log("IGNORE PL 368");
                    m_IgnorePlatformLeft = true;
                    m_TimeIgnoreStartedLeft = Time.time;
                }
                else
                {
                    if (Time.time - m_TimeIgnoreStartedLeft > 20f)
                    {
                        Debug.Log("IGNORE PL 376");
                        m_IgnorePlatformLeft = false;
                    }
                    else
                    {
                        Debug.Log("IGNORE PL 380");
                        AddPlatform(-1, level);
                        return;
                    }

                }
            }
            else if (platform.name.Contains("Right"))
            {
                if (!m_IgnorePlatformRight)
                {
                    Debug.Log("IGNORE PL 389");
                    m_IgnorePlatformRight = true;
                    m_TimeIgnoreStartedRight = Time.time;
                }
                else
                {
                    if (Time.time - m_TimeIgnoreStartedRight > 20f)
                    {
                        Debug.Log("IGNORE PL 397");
                        m_IgnorePlatformRight = false;
                    }
                    else
                    {
                        Debug.Log("IGNORE PL 401");
                        AddPlatform(-1, level);
                        return;
                    }

                }
            }
        }

        // This platform's objects are anchored at the current last path point, which is also the
        // joint AddPath extends from.
        m_StartingIndex = m_MainPath.m_Points.Count > 0 ? m_MainPath.m_Points.Count - 1 : 0;

        // Opens a new entry of 0 for every element, so each entry index matches one platform even
        // for elements it leaves unused.
        foreach (string key in m_AvailableElements.Keys)
        {
            if (!m_ActivePoints.ContainsKey(key))
                m_ActivePoints.Add(key, new List<int>());
            m_ActivePoints[key].Add(0);
        }

        for (int i = 0; i < platform.m_PartObjects.Count; ++i)
        {
            string name = string.Empty;
            if (platform.m_PartObjects[i] is PathDrawing)
            {
                name = "PATH";
            }
            else if (platform.m_PartObjects[i] is ObjectDrawingOffset)
            {
                name = "Offset_" + m_Analogs.GetAnalog(((ObjectDrawingOffset)platform.m_PartObjects[i]).m_SourceObject, m_LevelType).name;
            }
            else
            {
                name = "Line_" + m_Analogs.GetAnalog(((ObjectDrawing)platform.m_PartObjects[i]).m_SourceObject, m_LevelType).name;
            }
            System.Type partType = LineSysTypes.m_Types[(int)platform.m_PartTypes[i]];

            // The entry is overwritten, not added to, so it holds the count of the last part with
            // this name. Object placement reads m_LastPathCountAdd from AddPath, so it refers to
            // this platform's path only when the path part comes first.
            m_ActivePoints[name][m_ActivePoints[name].Count - 1] = platform.m_PartObjects[i].m_Points.Count;
            if (partType == typeof(PathDrawing))
            {
                AddPath((PathDrawing)platform.m_PartObjects[i]);
            }
            else if (partType == typeof(ObjectDrawing))
            {
                AddObjects((ObjectDrawing)platform.m_PartObjects[i]);
            }
            else if (partType == typeof(ObjectDrawingOffset))
            {
                AddOffsetObjects((ObjectDrawingOffset)platform.m_PartObjects[i]);
            }
        }

        //add background to match platform
        LineHolder bg = FindBackgroundForPlatform(platform);
        if (bg == null)
            return;
        // Part 0 of a background is used only for matching in FindBackgroundForPlatform and is not
        // placed.
        for (int i = 1; i < bg.m_PartObjects.Count; ++i)
        {
            string name = "Offset_" + m_Analogs.GetAnalog(((ObjectDrawingOffset)bg.m_PartObjects[i]).m_SourceObject, m_LevelType).name;
            System.Type partType = LineSysTypes.m_Types[(int)bg.m_PartTypes[i]];

            m_ActivePoints[name][m_ActivePoints[name].Count - 1] = bg.m_PartObjects[i].m_Points.Count;
            if (partType == typeof(ObjectDrawing))
            {
                AddObjects((ObjectDrawing)bg.m_PartObjects[i]);
            }
            else if (partType == typeof(ObjectDrawingOffset))
            {
                AddOffsetObjects((ObjectDrawingOffset)bg.m_PartObjects[i]);
            }

        }

        if (App.m_Instance.Get<Levels>().IsPlayingEndless())
        {
            Debug.Log("ADD PLATFORM: " + platform.name + " " + System.DateTime.Now.TimeOfDay);
            DebugCurrentPlatform.m_Instance.AddEndlessSegmentToHistory(platform);
        }

    }



    #region add objects and path
    private LineHolder FindBackgroundForPlatform(LineHolder platform)
    {
        List<LineHolder> mapBackgrounds = new List<LineHolder>();
        // A background matches when its first part's point positions equal the platform's, element
        // by element with Vector3.Equals in the same order. One match is then picked at random.
        List<Vector3> pFirstPoints = platform.m_PartObjects[0].m_Points.TransformListToVectorList();
        if (m_Backgrounds.Keys.Count == 0)
            return null;
        if (m_Backgrounds[m_LevelType].Count == 0)
            return null;

        for (int i = 0; i < m_Backgrounds[m_LevelType].Count; i++)
        {
            List<Vector3> bFirstPoints = m_Backgrounds[m_LevelType][i].m_PartObjects[0].m_Points.TransformListToVectorList();
            if (pFirstPoints.SequenceEqual(bFirstPoints))
            {
                mapBackgrounds.Add(m_Backgrounds[m_LevelType][i]);
            }
        }

        if (mapBackgrounds.Count == 0)
            return null;
        return mapBackgrounds[Random.Range(0, mapBackgrounds.Count)];
    }
    private void AddPath(PathDrawing platformPath)
    {
        int jointIndex = 0;
        Quaternion jointRotation = Quaternion.identity;
        // The joint is the current last path point. Its rotation comes from the point before it,
        // which LookForward gave the same rotation, reduced to yaw only.
        if (m_MainPath.m_Points.Count > 0)
        {
            jointIndex = m_MainPath.m_Points.Count - 1;
            jointRotation = m_MainPath.m_Points[jointIndex - 1].rotation;
            jointRotation.eulerAngles = new Vector3(0, jointRotation.eulerAngles.y, 0);
        }
        m_LastPathCountAdd = platformPath.m_Points.Count;
        // When joining, the template's first point is skipped and the existing joint point takes
        // its place, so a 6-point template adds 5 points.
        for (int i = (jointIndex == 0 ? 0 : 1); i < platformPath.m_Points.Count; ++i)
        {
            var point = m_MainPath.AddPoint(null);
            // Positions are flattened to y = 0 and offset by the generator's position.
            point.transform.position = new Vector3(platformPath.m_Points[i].position.x, 0, platformPath.m_Points[i].position.z) + gameObject.transform.position;
        }

        // New points are shifted by the joint's x and z and rotated about the joint by its yaw, so
        // the template continues from the path end in the path's heading.
        if (m_MainPath.m_Points.Count > 0 && jointIndex > 0)
        {
            for (int i = jointIndex + 1; i < m_MainPath.m_Points.Count; i++)
            {
                Transform trans = m_MainPath.m_Points[i];
                trans.position += new Vector3(m_MainPath.m_Points[jointIndex].position.x, 0, m_MainPath.m_Points[jointIndex].position.z);
                m_MainPath.m_Points[i].RotateAroundPoint(m_MainPath.m_Points[jointIndex], jointRotation);
            }
        }
        // Reorients every path point, including the new ones, toward its successor.
        m_MainPath.LookForward();
    }

    private void AddObjects(ObjectDrawing template)
    {
        string name = "Line_" + m_Analogs.GetAnalog(template.m_SourceObject, m_LevelType).name;
        ObjectDrawing element = (ObjectDrawing)m_AvailableElements[name];

        Quaternion rotationTarget = Quaternion.identity;
        // Template positions are offset by the joint and rotated about it by the joint's yaw,
        // matching how the path itself was extended.
        Transform joint = m_MainPath.m_Points[m_StartingIndex];
        rotationTarget.eulerAngles = new Vector3(0, joint.eulerAngles.y, 0);

        for (int i = 0; i < template.m_Points.Count; ++i)
        {
            var point = element.AddPoint(null);
            point.transform.position = template.m_Points[i].position + joint.position;
            point.transform.position = point.transform.position.RotateAroundPoint(joint.position, rotationTarget);

            if (Application.isPlaying)
                ResendComponentValues(template, i, point);
        }
        // The first argument is where this platform's path segment starts: a path of 10 points
        // joined by a 6-point template has 15 points, and 15 - 6 = 9, the joint. The second
        // argument is the element index of the first point just added.
        element.Snap(m_MainPath.m_Points.Count - m_LastPathCountAdd, element.m_Points.Count - template.m_Points.Count);
    }
    private void ResendComponentValues(ObjectDrawing template, int i, GameObject point)
    {
        // For each GenerationObject on the template point, every public field is read with
        // GetField and written with SetField onto the same component type on the new point's first
        // child, then Init is called. Points without children are skipped.
        Component[] components = template.m_Points[i].GetComponents<GenerationObject>();
        for (int j = 0; j < components.Length; j++)
        {
            System.Type type = components[j].GetType();
            System.Reflection.FieldInfo[] fields = type.GetFields();
            foreach (var field in fields)
            {
                object value = components[j].GetField(field.Name);
                if (point.transform.childCount != 0)
                    point.transform.GetChild(0).GetComponent(type).SetField(field.Name, value);
            }

            if (point.transform.childCount != 0)
                if (point.transform.GetChild(0).GetComponent(type) as GenerationObject)
                    (point.transform.GetChild(0).GetComponent(type) as GenerationObject).Init();
        }
    }
    private void AddOffsetObjects(ObjectDrawingOffset template)
    {
        string name = "Offset_" + m_Analogs.GetAnalog(template.m_SourceObject, m_LevelType).name;
        ObjectDrawingOffset element = (ObjectDrawingOffset)m_AvailableElements[name];
        Quaternion rotationTarget = Quaternion.identity;
        Transform joint = m_MainPath.m_Points[m_StartingIndex];
        rotationTarget.eulerAngles = new Vector3(0, joint.eulerAngles.y, 0);
        for (int i = 0; i < template.m_Points.Count; ++i)
        {
            var point = element.AddPoint(null);
            if (template.m_Points[i] == null)
                Debug.Log(template.gameObject.name);
            point.transform.position = template.m_Points[i].position + joint.position;
            point.transform.position = point.transform.position.RotateAroundPoint(joint.position, rotationTarget);
            // Offset objects also take the joint's yaw added to the template point's Euler angles,
            // and the template point's local scale.
            point.transform.eulerAngles = rotationTarget.eulerAngles + template.m_Points[i].eulerAngles;
            point.transform.localScale = template.m_Points[i].localScale;

            if (Application.isPlaying)
                ResendComponentValues(template, i, point);
        }
        element.Snap(m_MainPath.m_Points.Count - m_LastPathCountAdd, element.m_Points.Count - template.m_Points.Count);
    }
    #endregion
    #endregion
    #endregion
}
