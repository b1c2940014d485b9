/*
 * Per-unit record of the last indicator's time and amount, used for rate limiting.
 */
using UnityEngine;

namespace DamageIndicator
{
    public sealed class DITracker : MonoBehaviour
    {
        public float lastTime;
        public float lastAmount;
    }
}
