/*
 * Keeps a demo-mode flag in PlayerPrefs under "DEMO_MODE_ON" (1 on, 0 off). Eight trigger clicks
 * in quick succession, or the inspector force option, set the flag, and TurnOffDemoMode clears it
 * and loads the "Blank" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DemoModeController : MonoBehaviour
{
    private const int TRIGGER_ON_COUNT = 8;
    public tk2dUIItem trigger;
    public ShopMenuList shopMenuList;

    public bool forceTurnOnDemoMode;

    private float lastTriggerClickTime;
    private int triggerClickCount;

    public static bool IsDemoMode
    {
        get
        {
            return PlayerPrefs.GetInt("DEMO_MODE_ON", 0) == 1;
        }
    }

    private void Awake()
    {
        Destroy(gameObject);

        if (forceTurnOnDemoMode)
        {
            TurnOnDemoMode();
        }

        if (trigger != null)
        {
            trigger.OnClick += TriggerClickHandler;
        }
    }

    private void OnDestroy()
    {
        if (trigger != null)
        {
            trigger.OnClick -= TriggerClickHandler;
        }
    }

    private void Update()
    {
        // Resets the click streak once more than one second passes after the last click. Clicks at
        // 0.0, 0.9 and 1.8 s keep counting, but a pause of 1.2 s starts the count again from zero.
        if (lastTriggerClickTime + 1f < Time.time)
        {
            triggerClickCount = 0;
        }
    }

    private void TriggerClickHandler()
    {
        triggerClickCount++;
        lastTriggerClickTime = Time.time;

        if (triggerClickCount >= TRIGGER_ON_COUNT)
        {
            TurnOnDemoMode();
        }
    }

    private void TurnOnDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 1);
    }

    public void TurnOffDemoMode()
    {
        PlayerPrefs.SetInt("DEMO_MODE_ON", 0);
        SceneManager.LoadScene("Blank", LoadSceneMode.Single);
    }
}
