/*
 * Loads the indicator prefab from an AssetBundle embedded in the assembly, applies the Harmony
 * patches, and adds four entries to the game's gameplay settings whose callbacks update static
 * fields read by the patch and by each indicator. Slider values are stored raw and exposed divided
 * by 10, so the default of 10 means a factor of 1. If loading the prefab fails, the error is
 * logged and damageIndicator stays null, which makes the damage patch skip spawning.
 */
using BepInEx;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace DamageIndicator
{
    [BepInPlugin(modGUID, modName, modVersion)]
    public sealed class Main : BaseUnityPlugin
    {
        public readonly Harmony harmony = new Harmony(modGUID);

        public const string modGUID = "me.example.damageIndicator";
        public const string modName = "DamageIndicator";
        public const string modVersion = "0.0.4";

        public static string modPrefix => "[" + modName + "]";

        public static GameObject damageIndicator { get; private set; }

        public static bool Enabled { get; private set; } = true;

        public static bool LimitRate { get; private set; } = true;

        private static float m_lingerTime = 10f;

        /// <summary>
        /// The slider range 5..30 gives 0.5..3; DIBehaviour divides its speed by this, so larger
        /// values make indicators rise and shrink more slowly.
        /// </summary>
        public static float LingerTime => m_lingerTime / 10f;

        private static float m_indicatorSize = 10f;

        /// <summary>
        /// The slider range 5..20 gives a font multiplier of 0.5..2.
        /// </summary>
        public static float IndicatorSize => m_indicatorSize / 10f;

        private void Awake()
        {
            harmony.PatchAll();
            Logger.LogInfo("Started!");
            try
            {
                using (Stream asset = Assembly.GetExecutingAssembly().GetManifestResourceStream("DamageIndicator.damageindicator"))
                {
                    AssetBundle assetBundle = AssetBundle.LoadFromStream(asset);
                    damageIndicator = assetBundle.LoadAsset<GameObject>(modName);
                    // Passing false frees the bundle but keeps the already loaded prefab usable.
                    assetBundle.Unload(false);
                    Logger.LogInfo("Successfully fetched prefab from AssetBundle!");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Failed to fetch prefab from AssetBundle!");
                Logger.LogError(ex);
            }

            StartCoroutine(GenerateSettings());
        }

        private IEnumerator GenerateSettings()
        {
            GlobalSettingsHandler service = null;
            Logger.LogInfo("Waiting for settings service...");
            // The lambda assigns as it tests, so the wait ends once the locator returns a live
            // handler, which is then kept in service.
            yield return new WaitUntil(() => service = ServiceLocator.GetService<GlobalSettingsHandler>());
            List<SettingsInstance> instances = service.GameplaySettings.ToList();

            SettingsInstance enabledSetting = new SettingsInstance
            {
                settingsType = SettingsInstance.SettingsType.Option,
                options = new string[] { "On", "Off" },
                m_settingsKey = "Use Damage Indicators",
                toolTip = "Enables indicators.",
            };
            // Option index 0 is "On", so any other index disables indicators.
            enabledSetting.OnValueChanged += (val) => Enabled = val == 0;
            instances.Add(enabledSetting);

            SettingsInstance limitRateSetting = new SettingsInstance
            {
                settingsType = SettingsInstance.SettingsType.Option,
                options = new string[] { "On", "Off" },
                m_settingsKey = "Limit Indicator Rate",
                toolTip = "Limits the number of indicators to 10 per second per unit." + Environment.NewLine + "Disable for better accuracy. Enable for better performance.",
            };
            // Turning this off shrinks the cooldown window in TakeDamagePatch to zero.
            limitRateSetting.OnValueChanged += (val) => LimitRate = val == 0;
            instances.Add(limitRateSetting);

            SettingsInstance lingerTimeSetting = new SettingsInstance
            {
                currentSliderValue = 10f,
                defaultSliderValue = 10f,
                max = 30f,
                min = 5f,
                m_settingsKey = "Linger Time",
                settingsType = SettingsInstance.SettingsType.Slider,
                toolTip = "Determines how long indicators linger for. (default: 10)",
            };
            // Stores the raw slider value; LingerTime divides it by 10 when read.
            lingerTimeSetting.OnSliderValueChanged += (val) => m_lingerTime = val;
            instances.Add(lingerTimeSetting);

            SettingsInstance indicatorSizeSetting = new SettingsInstance
            {
                currentSliderValue = 10f,
                defaultSliderValue = 10f,
                max = 20f,
                min = 5f,
                m_settingsKey = "Indicator Size",
                settingsType = SettingsInstance.SettingsType.Slider,
                toolTip = "Determines the size of indicators. (default: 10)",
            };
            indicatorSizeSetting.OnSliderValueChanged += (val) => m_indicatorSize = val;
            instances.Add(indicatorSizeSetting);

            // Writes the extended copy back into the handler's private array by reflection; until
            // this line the new entries exist only in the local list.
            service.GetType().GetField("m_gameplaySettings", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(service, instances.ToArray());
            Logger.LogInfo("Successfully injected custom settings!");
        }
    }
}
