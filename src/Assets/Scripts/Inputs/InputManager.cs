/*
 * Turns screen touches into world-space tap events delivered through OnTap, and each tap it raises
 * adds one to the AccumulatedClicks statistic. Update chooses between two modes using
 * IsAutoTapEnabled. In manual mode, each touch that has just begun goes through CheckTap, where UI
 * hits block it and only hits on tapCollider count. In auto-tap mode, holding any finger raises a
 * tap at the first touch's position at most once per autoTapCooldown, with no raycast, and a
 * tapper crab effect follows that finger.
 */
using System;
using UnityEngine;

public class InputManager : MonoSingleton<InputManager>
{
    public Camera mainCamera;
    public Camera uiCamera;

    public LayerMask uiLayer;

    /// <summary>
    /// Minimum seconds between auto taps; with frames about 0.0167 s apart at 60 fps, 0.02 lets a
    /// tap fire roughly every second frame.
    /// </summary>
    public float autoTapCooldown = 0.02f;
    /// <summary>
    /// Manual taps must hit this collider, and its z is the depth given to auto-tap positions.
    /// </summary>
    public Collider tapCollider;

    public event Action<Vector3> OnTap;

    public bool IsAutoTapEnabled { get; set; }

    /// <summary>
    /// Time.time of the last auto tap; it starts at zero, so the first held touch fires at once.
    /// </summary>
    private float previousAutoTapTime;

    protected override void init()
    {
        base.init();
        // Manual mode is the default until something sets the property.
        IsAutoTapEnabled = false;
    }

    void Update()
    {
        if (IsAutoTapEnabled == false)
        {
            if (Input.touchCount > 0)
            {
                // Every touch that began this frame is checked on its own, so two fingers landing
                // together produce two taps.
                foreach (Touch touch in Input.touches)
                {
                    if (touch.phase == TouchPhase.Began)
                    {
                        CheckTap(new Vector3(touch.position.x, touch.position.y));
                    }
                }
            }
        }
        else
        {
            // Throttle: when the cooldown has not yet passed, this frame raises no tap, but the
            // crab effect below still updates.
            if (previousAutoTapTime + autoTapCooldown <= Time.time)
            {
                if (Input.touchCount > 0)
                {
                    Vector2 inputPosition = Input.touches[0].position;

                    // Ray from camera
                    var origin = mainCamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, 0));
                    // With z 0 the point lies on the camera's plane, so the depth is replaced with
                    // the collider's.
                    origin.z = tapCollider.transform.position.z;

                    // A z of 50 places the effect 50 units in front of the UI camera.
                    var originUI = uiCamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, 50));

                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SpecialPowerUp_AutoTap, originUI);

                    MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);

                    if (OnTap != null)
                    {
                        OnTap(origin);
                    }

                    previousAutoTapTime = Time.time;
                }
            }

            //For control the tapper crab effect on the firsttouch only
            if (Input.touchCount == 1)
            {
                // This only runs when exactly one finger is down, so a second finger neither
                // starts nor stops the effect.
                if (Input.touches[0].phase == TouchPhase.Began)
                {
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.TapperCrab);
                }
                else if (Input.touches[0].phase == TouchPhase.Ended)
                {
                    MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.TapperCrab);
                }
            }

            if (Input.touchCount > 0)
            {
                Vector2 inputPosition = Input.touches[0].position;

                // Ray from camera
                var origin = mainCamera.ScreenToWorldPoint(new Vector3(inputPosition.x, inputPosition.y, 0));
                origin.z = tapCollider.transform.position.z;

                // Moves the crab effect to the first touch every frame, whatever the cooldown.
                MonoSingleton<EffectsManager>.Instance.tapperCrabEffect.transform.position = origin;
            }
        }
    }

    /// <summary>
    /// tapPosition is in screen pixels; its z of 0 is ignored by ScreenPointToRay.
    /// </summary>
    private void CheckTap(Vector3 tapPosition)
    {
        //Raycast for UI
        Ray rayUI = uiCamera.ScreenPointToRay(tapPosition);
        // Any collider on uiLayer within 1000 units takes the tap, so nothing behind UI is tapped.
        if (Physics.Raycast(rayUI, 1000f, uiLayer))
        {
            return;
        }

        // Ray from camera
        Ray ray = mainCamera.ScreenPointToRay(tapPosition);
        RaycastHit hit;

        if (tapCollider.Raycast(ray, out hit, 1000f) && hit.collider == tapCollider)
        {
            // hit.point is where the ray meets the collider surface, so listeners get a world
            // position rather than screen coordinates.
            Vector3 tapWorldPosition = hit.point;

            MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);

            if (OnTap != null)
            {
                OnTap(tapWorldPosition);
            }
        }
    }
}
