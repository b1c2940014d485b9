// Stand-in for the game and BepInEx: the plug-in's host, driven by a player's actions, one a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using DamageIndicator;
using Landfall.TABS;
using TMPro;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Keyed by team name, Red or Blue, which is the part before the colon in an action such as
    /// "Red:120".
    /// </summary>
    public static readonly Dictionary<string, HealthHandler> Units = new Dictionary<string, HealthHandler>();
    public static GlobalSettingsHandler Settings;
    public static Transform Camera;

    /// <summary>
    /// Indicators already printed and not yet seen destroyed; Frame checks against it to report
    /// disappearances and to pick out new ones.
    /// </summary>
    private static readonly List<DIBehaviour> shown = new List<DIBehaviour>();

    public static void Main(string[] args)
    {
        Start();
        foreach (string action in args)
            Act(action);
        Settle();
    }

    public static void Start()
    {
        Settings = new GameObject().AddComponent<GlobalSettingsHandler>();
        new GameObject().AddComponent<TFBGames.PlayerCamerasManager>();
        Camera = new GameObject().AddComponent<MainCam>().transform;
        Camera.position = new Vector3(0f, 2f, -10f);
        foreach (Team team in new[] { Team.Red, Team.Blue })
        {
            GameObject unit = new GameObject();
            DataHandler data = unit.AddComponent<DataHandler>();
            data.health = 1000f;
            data.team = team;
            data.unit = unit.AddComponent<Unit>();
            data.head = new GameObject().transform;
            // Red's head sits at (-2, 1.8, 0) and Blue's at (2, 1.8, 0), 10 units in front of the
            // camera.
            data.head.position = new Vector3(team == Team.Red ? -2f : 2f, 1.8f, 0f);
            Units[team.ToString()] = unit.AddComponent<HealthHandler>();
        }
        new GameObject().AddComponent<Main>();
        Frame();
        // GlobalSettingsHandler starts with an empty array, so whatever is listed here was added
        // while Main woke up or during that first frame.
        foreach (SettingsInstance s in Settings.GameplaySettings)
            Console.WriteLine($"setting {s.m_settingsKey} ({s.settingsType}): {s.toolTip}");
    }

    // "Red:120" hits a unit, "Linger Time=20" changes a setting; returns what it showed.
    public static List<DIBehaviour> Act(string action)
    {
        // Splitting on either sign gives "Red" and "120", or "Linger Time" and "20"; the value is
        // parsed in the current culture.
        string[] parts = action.Split(':', '=');
        float value = float.Parse(parts[1]);
        SettingsInstance setting = Settings.GameplaySettings.FirstOrDefault(s => s.m_settingsKey == parts[0]);
        // A name that is no setting key is looked up as a unit, so an unknown name throws
        // KeyNotFoundException.
        if (setting == null)
            Units[parts[0]].TakeDamage(value);
        else if (setting.settingsType == SettingsInstance.SettingsType.Slider)
            setting.SliderValueChanged(value);
        else
            setting.ValueChanged((int)value);
        return Frame();
    }

    public static List<DIBehaviour> Frame()
    {
        // Each frame advances time by 0.02 s, so 50 frames make one second.
        Time.RunFrame(0.02f);
        // Copied with ToList because shown is changed inside the loop; !d is true once the
        // indicator is destroyed.
        foreach (DIBehaviour gone in shown.Where(d => !d).ToList())
        {
            Console.WriteLine($"{Time.time:F2}s gone at {gone.transform.position}");
            shown.Remove(gone);
        }
        List<DIBehaviour> made = UnityEngine.Object.FindObjectsOfType<DIBehaviour>().Except(shown).ToList();
        foreach (DIBehaviour d in made)
        {
            TextMeshPro text = d.GetComponent<TextMeshPro>();
            Console.WriteLine($"{Time.time:F2}s \"{text.text}\" {text.color} outline {text.outlineColor} size {text.fontSize:F2} at {d.transform.position} facing {d.transform.rotation.forward}");
        }
        shown.AddRange(made);
        return made;
    }

    public static void Settle()
    {
        // Returns only after every shown indicator has been destroyed, stepping 0.02 s a frame.
        while (shown.Count > 0)
            Frame();
    }
}
