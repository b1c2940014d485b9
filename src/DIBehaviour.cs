/*
 * Animates a floating damage number: Init sets its text, colour, size and speed from the damage
 * amount, Update turns it relative to the main camera and drifts it upward each frame, and the
 * ScaleDown coroutine shrinks it along the serialized curve and then destroys it. Awake must run
 * before Init so that the base scale and font size are captured first.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;

namespace DamageIndicator
{
    public sealed class DIBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AnimationCurve curve;

        private Transform camTransform;
        private Vector3 awakeScale;
        private float startFontSize;
        private TMPro.TextMeshPro textMesh;

        /// <summary>
        /// Lower bound applied per axis so curve values at or below zero never shrink the object to
        /// nothing or mirror it.
        /// </summary>
        private static readonly Vector3 minScale = Vector3.one * 0.0001f;

        /// <summary>
        /// Shared by Update and ScaleDown; stays 1 until Init overwrites it.
        /// </summary>
        private float timeMultiplier = 1f;

        private void Awake()
        {
            awakeScale = transform.localScale;
            textMesh = GetComponent<TMPro.TextMeshPro>();
            startFontSize = textMesh.fontSize;
        }

        private void GetCamera()
        {
            MainCam cam = ServiceLocator.GetService<TFBGames.PlayerCamerasManager>()?.GetMainCam(TFBGames.Player.PLAYER1);
            camTransform = cam != null ? cam.transform : null;
        }

        public void Init(float dmgToShow, float damage, Landfall.TABS.Team team)
        {
            // Maps the damage to 0..1, capped at 1000; e.g. 250 gives 0.25, so the font grows by
            // 25% and the colour moves a quarter of the way toward orange.
            float scale = Mathf.Min(dmgToShow, 1000f) / 1000f;

            // Damage text
            textMesh.text = (damage >= 0f ? "" : "+") + string.Format(CultureInfo.InvariantCulture, "{0:n0}", dmgToShow);

            // Color
            textMesh.outlineColor = team == Landfall.TABS.Team.Red ? Color.red : Color.blue;
            textMesh.outlineWidth = 0.2f;
            textMesh.color = damage >= 0f ? Color.Lerp(Color.white, new Color(1f, 0.35f, 0f), scale) : new Color(0f, 0.75f, 0f);

            // Randomized position
            transform.position += Random.insideUnitSphere * 0.35f;

            // Scale the font size
            textMesh.fontSize = startFontSize * (1f + scale) * Main.IndicatorSize;

            // Time multiplier (more dmg == longer lifetime)
            timeMultiplier = (1f - scale / 3f) / Main.LingerTime;

            // Scale down
            StartCoroutine(ScaleDown());
        }

        private void Update()
        {
            // Retried every frame until the camera service yields a main camera.
            if (!camTransform)
                GetCamera();

            if (camTransform)
                transform.rotation = Quaternion.LookRotation(transform.position - camTransform.position);

            transform.localPosition += Vector3.up * Time.deltaTime * timeMultiplier;
        }

        private IEnumerator ScaleDown()
        {
            if (curve == null)
                yield break;

            for (float t = 0f; t < curve.length; t += Time.deltaTime * timeMultiplier)
            {
                transform.localScale = Vector3.Max(minScale, awakeScale * curve.Evaluate(t));
                yield return null;
            }

            Destroy(gameObject);
        }
    }
}
