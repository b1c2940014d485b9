// Stand-in for the game's classes that DamageIndicator uses: units, services, settings and the camera.
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class HealthHandler : MonoBehaviour
{
    private DataHandler data;

    private void Awake()
    {
        data = GetComponent<DataHandler>();
    }

    // Never inlined, so every call goes through Harmony's patch.
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void TakeDamage(float damage)
    {
        data.health -= damage;
        if (data.health <= 0f)
            data.Dead = true;
    }
}

public class DataHandler : MonoBehaviour
{
    public bool Dead;
    public float health;
    public Transform head;
    public Landfall.TABS.Unit unit;
    public Landfall.TABS.Team team;
}

public static class GameObjectExtensions
{
    public static T FetchComponent<T>(this GameObject gameObject) where T : Component => gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
}

public static class ServiceLocator
{
    public static T GetService<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}

public class GlobalSettingsHandler : MonoBehaviour
{
    private SettingsInstance[] m_gameplaySettings = new SettingsInstance[0];

    public SettingsInstance[] GameplaySettings => m_gameplaySettings;
}

public class SettingsInstance
{
    public enum SettingsType
    {
        Option,
        Slider,
    }

    public SettingsType settingsType;
    public string[] options;
    public string m_settingsKey;
    public string toolTip;
    public float currentSliderValue;
    public float defaultSliderValue;
    public float min;
    public float max;

    public event Action<int> OnValueChanged;
    public event Action<float> OnSliderValueChanged;

    // The settings menu's calls when a player picks an option or moves a slider.
    public void ValueChanged(int value) => OnValueChanged?.Invoke(value);

    public void SliderValueChanged(float value)
    {
        currentSliderValue = value;
        OnSliderValueChanged?.Invoke(value);
    }
}

public class MainCam : MonoBehaviour
{
}

namespace Landfall.TABS
{
    public class Unit : MonoBehaviour
    {
    }

    public enum Team
    {
        Red,
        Blue,
    }
}

namespace TFBGames
{
    public enum Player
    {
        PLAYER1,
    }

    public class PlayerCamerasManager : MonoBehaviour
    {
        public MainCam GetMainCam(Player player) => FindObjectOfType<MainCam>();
    }
}
