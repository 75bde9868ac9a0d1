/*
 * Shows the state of a gold boost power-up. While the boost is active, the active group shows, the
 * button is disabled and the remaining time is redrawn every frame. Otherwise the inactive group
 * shows and the button is enabled. The power-up's activation and deactivation events call
 * UpdateButton again.
 */
using UnityEngine;

public class MonsterGoldBoostButton : SpriteButton
{
    public MonsterGoldBoostSpecialPowerUp powerUp;

    public GameObject activeGroup;
    public GameObject inactiveGroup;

    public tk2dTextMesh timeText;

    public GameObject specialGroup;

    protected override void Awake()
    {
        base.Awake();

        // Both groups are hidden first, and UpdateButton then turns on the one that matches the
        // power-up's state.
        activeGroup.SetActive(false);
        inactiveGroup.SetActive(false);

        UpdateButton();

        powerUp.OnActivated += PowerUpActivatedHandler;
        powerUp.OnDeactivated += PowerUpDeactivatedHandler;
    }

    void Update()
    {
        if (powerUp.IsActive)
        {
            // A DurationRemaining of 3600 or less uses the minutes formatter, and anything above
            // it, such as 5400, uses the hours-and-minutes formatter.
            if (powerUp.DurationRemaining <= 3600)
            {
                timeText.SetText(powerUp.DurationRemaining.SecondsToMinutesString(), false);
            }
            else
            {
                timeText.SetText(powerUp.DurationRemaining.SecondsToHourMinutesString(), false);
            }
        }
    }

    void PowerUpActivatedHandler()
    {
        UpdateButton();
    }

    void PowerUpDeactivatedHandler()
    {
        UpdateButton();
    }

    void UpdateButton()
    {
        if (powerUp.IsActive)
        {
            activeGroup.SetActive(true);
            inactiveGroup.SetActive(false);

            IsEnabled = false;

            // The special group is visible only while the boost is active and at level 2.
            if (powerUp.level == 2)
            {
                specialGroup.SetActive(true);
            }
            else
            {
                specialGroup.SetActive(false);
            }
        }
        else
        {
            activeGroup.SetActive(false);
            inactiveGroup.SetActive(true);

            IsEnabled = true;

            specialGroup.SetActive(false);
        }
    }
}
