/*
 * Harmony prefix on HealthHandler.TakeDamage that spawns a damage indicator at the hit unit's
 * head, skipping dead units, zero amounts and hits inside the per-unit cooldown.
 */
using HarmonyLib;
using System.Reflection;
using UnityEngine;

namespace DamageIndicator
{
    [HarmonyPatch(typeof(HealthHandler), "TakeDamage")]
    internal class TakeDamagePatch
    {
        static void Prefix(HealthHandler __instance, float damage)
        {
            if (!Main.Enabled)
                return;

            DataHandler data = typeof(HealthHandler).GetField("data", BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?.GetValue(__instance) as DataHandler;
            if (!data || data.Dead)
                return;

            Transform head = data.head;
            if (!Main.damageIndicator || !head)
                return;

            float dmg = 0f;
            try
            {
                // Uses the magnitude rounded up, so 0.2 shows as 1 and heals show as positive
                // numbers.
                dmg = (float)System.Math.Ceiling(System.Convert.ToDouble(Mathf.Abs(damage)));
            }
            catch { }

            if (dmg == 0f || dmg == float.PositiveInfinity)
                return;

            // Cooldown for reducing indicator count
            DITracker tracker = data.unit.gameObject.FetchComponent<DITracker>();
            // Skips the hit if the last indicator was within 0.1 s (or at the same Time.time when
            // unlimited) and this hit is not larger; e.g. 30 arriving 0.05 s after 40 is dropped,
            // while 50 is shown.
            if (tracker.lastTime + (Main.LimitRate ? 0.1f : 0f) >= Time.time && dmg <= tracker.lastAmount)
                return;
            tracker.lastTime = Time.time;
            tracker.lastAmount = dmg;

            // Wake up da indicator
            DIBehaviour di = UnityEngine.Object.Instantiate(Main.damageIndicator, head.position, Quaternion.identity).GetComponent<DIBehaviour>();
            di.Init(dmg, damage, data.team);
        }
    }
}
