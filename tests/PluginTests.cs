/*
 * xUnit tests drive the DamageIndicator plug-in through Host and check the indicators a hit
 * produces. The static constructor sends the console to a shared log and starts the host once, so
 * the start-up tests read what loading printed. Each test's constructor runs frames until every
 * indicator is gone, then puts both units back at 1000 health and alive, so nothing carries over
 * between tests. Tests that change a setting set it back before they end.
 */
using System;
using System.IO;
using System.Linq;
using DamageIndicator;
using TMPro;
using UnityEngine;
using Xunit;

// The engine stand-in is static, and a second Awake would patch TakeDamage twice.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    /// <summary>
    /// Holds every line written since Start, so the assertions on start-up messages pass in any
    /// test order.
    /// </summary>
    private static readonly StringWriter log = new StringWriter();

    static PluginTests()
    {
        Console.SetOut(log);
        Host.Start();
    }

    public PluginTests()
    {
        Host.Settle();
        // TakeDamage subtracts from health and sets Dead at 0 or below, and one test sets Dead by
        // hand, so both are reset here.
        foreach (DataHandler data in Host.Units.Values.Select(u => u.GetComponent<DataHandler>()))
        {
            data.health = 1000f;
            data.Dead = false;
        }
    }

    /// <summary>
    /// Assert.Single fails unless the action's frame produced exactly one new indicator.
    /// </summary>
    private static TextMeshPro Hit(string action) => Assert.Single(Host.Act(action)).GetComponent<TextMeshPro>();

    private static int FramesToLive(Component indicator)
    {
        int frames = 0;
        // The implicit bool turns false once the indicator is destroyed, so this counts the 0.02 s
        // frames it lived.
        for (; indicator; frames++)
            Host.Frame();
        return frames;
    }

    [Fact]
    public void Start_LoadsThePrefabFromTheBundle()
    {
        Assert.Contains("Started!", log.ToString());
        Assert.Contains("Successfully fetched prefab from AssetBundle!", log.ToString());
        Assert.True(Main.damageIndicator);
    }

    [Fact]
    public void Settings_AreAppended()
    {
        Assert.Contains("Successfully injected custom settings!", log.ToString());
        Assert.Equal(new[] { "Use Damage Indicators", "Limit Indicator Rate", "Linger Time", "Indicator Size" },
            Host.Settings.GameplaySettings.Select(s => s.m_settingsKey));
    }

    [Fact]
    public void SettingsChanges_ChangeTheNextHit()
    {
        Host.Act("Indicator Size=20");
        Assert.Equal(4f * 1.05f * 2f, Hit("Red:50").fontSize, 3);
        Host.Act("Indicator Size=10");
        Host.Act("Linger Time=30");
        // 3 curve units at (1 - 0.06 / 3) / 3 a second: about 459 frames.
        Assert.InRange(FramesToLive(Hit("Red:60")), 452, 464);
        Host.Act("Linger Time=10");
        Host.Act("Use Damage Indicators=1");
        Assert.Empty(Host.Act("Red:50"));
        Host.Act("Use Damage Indicators=0");
    }

    [Fact]
    public void Hit_ShowsTheAmountAtTheHead()
    {
        TextMeshPro text = Hit("Red:120");
        Assert.Equal("120", text.text);
        Assert.Equal("RGBA(1.000, 0.922, 0.880, 1.000)", text.color.ToString());
        Assert.Equal(Color.red, text.outlineColor);
        Assert.Equal(4f * 1.12f, text.fontSize, 3);
        // Red's head is at x = -2, so the indicator lands within 0.35 of it.
        Assert.InRange(text.transform.position.x, -2.35f, -1.65f);
    }

    [Fact]
    public void TextAndColour_RoundUpMarkHealingAndCapAt1000()
    {
        Assert.Equal("1", Hit("Red:0.2").text);
        Assert.Equal("1,500", Hit("Red:1499.2").text);
        TextMeshPro heal = Hit("Blue:-35");
        Assert.Equal("+35", heal.text);
        Assert.Equal(new Color(0f, 0.75f, 0f), heal.color);
        Assert.Equal(Color.blue, heal.outlineColor);
        TextMeshPro atCap = Hit("Blue:1000");
        TextMeshPro past = Hit("Blue:5000");
        Assert.Equal(atCap.color, past.color);
        Assert.Equal(8f, past.fontSize);
    }

    [Fact]
    public void Skips_ZeroAndTheDead()
    {
        Assert.Empty(Host.Act("Red:0"));
        Host.Units["Red"].GetComponent<DataHandler>().Dead = true;
        Assert.Empty(Host.Act("Red:50"));
    }

    [Fact]
    public void RateLimit_WindowBothWays()
    {
        Hit("Red:100");
        Assert.Empty(Host.Act("Red:100"));
        Hit("Red:150");
        // Five frames, which is 0.1 s at Host's step.
        for (int i = 0; i < 5; i++)
            Host.Frame();
        Hit("Red:10");
        Host.Act("Limit Indicator Rate=1");
        Hit("Red:5");
        // Calling TakeDamage directly runs no frame, so both hits land before the one Frame that
        // reports them.
        Host.Units["Red"].TakeDamage(10f);
        Host.Units["Red"].TakeDamage(10f);
        Assert.Single(Host.Frame());
        Host.Act("Limit Indicator Rate=0");
    }

    [Fact]
    public void Indicator_FacesAwayRisesShrinksAndGoes()
    {
        Transform indicator = Hit("Red:120").transform;
        // The stub keeps the look direction at its given length, so each component equals the
        // offset from the camera.
        Assert.Equal((indicator.position - Host.Camera.position).x, indicator.rotation.forward.x);
        Assert.Equal((indicator.position - Host.Camera.position).z, indicator.rotation.forward.z);
        Assert.Equal(0.6 + 0.6 * 0.0192 / 0.3, indicator.localScale.x, 0.001);
        float y = indicator.position.y;
        // 3 curve units at 1 - 0.12 / 3 a second: about 156 frames.
        Assert.InRange(FramesToLive(indicator), 152, 160);
        Assert.InRange(indicator.position.y - y, 2.9f, 3.1f);
    }
}
