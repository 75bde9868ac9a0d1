/*
 * Builds the settings pop-up, which wires two volume sliders to the audio manager and three
 * account buttons to the cloud-save manager. Init subscribes every handler once, and
 * PrepareBeforeShowPopUp refreshes button states, the version label and the user ID each time the
 * pop-up is shown. Each account button either logs in, links the service to the logged-in account,
 * or, when that service is already tied to another account, offers to switch accounts. Switching
 * logs out, logs in again with the chosen service, clears the local save and restarts the game.
 * Results come back through callbacks that hide the processing overlay and either refresh the UI
 * or show an error pop-up.
 */
using UnityEngine;

public class SettingsPopUp : PopUp
{
    public tk2dUIScrollbar bgmVolumeSlider;
    public tk2dUIScrollbar sfxVolumeSlider;

    public LoginButton gameCenterLoginButton;
    public LoginButton googlePlayLoginButton;
    public LoginButton facebookLoginButton;

    public tk2dTextMesh versionLabel;
    public tk2dTextMesh userIdText;

    /// <summary>
    /// Runs UpdateSlider before any handler is attached, so whatever the slider raises while its
    /// Value is set from stored volumes never reaches this class and is not written back to the
    /// audio manager.
    /// </summary>
    public override void Init ()
    {
        base.Init ();

        UpdateSlider ();

        // Volume changes apply live on every scroll event, while persisting them waits for
        // SliderReleased.
        bgmVolumeSlider.OnScroll += BgmVolumeSliderChanged;
        sfxVolumeSlider.OnScroll += SfxVolumeSliderChanged;

        // Both the thumb and the bar raise the release event, so a save happens after a drag as
        // well as after a tap on the bar.
        bgmVolumeSlider.thumbBtn.OnRelease += SliderReleased;
        bgmVolumeSlider.barUIItem.OnRelease += SliderReleased;

        sfxVolumeSlider.thumbBtn.OnRelease += SliderReleased;
        sfxVolumeSlider.barUIItem.OnRelease += SliderReleased;

        gameCenterLoginButton.OnClick += GameCenterLoginButtonClickHandler;
        googlePlayLoginButton.OnClick += GooglePlayLoginButtonClickHandler;
        facebookLoginButton.OnClick += FacebookLoginButtonClickHandler;
    }

    /// <summary>
    /// Chooses one of three cases: not logged in starts a Game Center login, logged in but not
    /// linked starts a link, and already linked does nothing (UpdateButtons also disables the
    /// button in that case).
    /// </summary>
    private void GameCenterLoginButtonClickHandler()
    {
        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            // The overlay shown here is hidden in LoginCompleteCallback, whatever the result.
            UIManager.Instance.ShowProcessingOverlay();

            CloudSaveManager.Instance.LoginWithGameCenter(LoginCompleteCallback);
        }
        else if (!CloudSaveManager.Instance.IsUserGameCenterLinked)
        {
            UIManager.Instance.ShowProcessingOverlay();

            // The link callback hides the overlay first because every result ends this step; the
            // change-account branch shows it again only if the player confirms.
            CloudSaveManager.Instance.LinkWithGameCenter((CloudSaveManager.CloudResult linkResult) =>
            {
                UIManager.Instance.HideProcessingOverlay();

                if (linkResult == CloudSaveManager.CloudResult.SUCCESS)
                {
                    UpdateButtons();

                    UpdateUserID();
                }
                else if (linkResult == CloudSaveManager.CloudResult.ACCOUNT_ALREADY_LINKED)
                {
                    // already linked, ask player if they want to change
                    // in the popup, if they say OK, then logout and link again...
                    // show loading popup again...
                    UIManager.Instance.ShowChangeAccountPopUp(() =>
                    {
                        // Confirmed switch: the overlay stays up through logout, login and
                        // restart, and it is hidden only when one of those steps fails.
                        UIManager.Instance.ShowProcessingOverlay();

                        // bypass asking cloudsave to cancel if it is running
                        bool isCloudSaveEnabled = CloudSaveManager.Instance.IsCloudSaveEnabled;
                        // The flag is turned off for the whole switch, and the value read just
                        // before is put back when logout fails with no internet or another error.
                        CloudSaveManager.Instance.IsCloudSaveEnabled = false;

                        // Logout must succeed before the Game Center login starts; otherwise the
                        // player stays on the current account and sees the matching pop-up.
                        CloudSaveManager.Instance.Logout((CloudSaveManager.CloudResult logoutResult) =>
                       {
                           if (logoutResult == CloudSaveManager.CloudResult.SUCCESS)
                           {
                               CloudSaveManager.Instance.LoginWithGameCenter((CloudSaveManager.CloudResult loginResult) =>
                               {
                                   // REQUIRE_RESTART counts as success here because the game is
                                   // restarted anyway; the local save is cleared first so the new
                                   // account's data is not mixed with the old one.
                                   if (loginResult == CloudSaveManager.CloudResult.SUCCESS || loginResult == CloudSaveManager.CloudResult.REQUIRE_RESTART)
                                   {
                                       // clear current save
                                       SaveGameSystem.Instance.ClearSaveData();

                                       // The overlay is not hidden on this path because the
                                       // restart replaces the current scene state.
                                       GameManager.Instance.RestartGame();
                                   }
                                   else if (loginResult == CloudSaveManager.CloudResult.NO_INTERNET)
                                   {
                                       UIManager.Instance.HideProcessingOverlay();
                                       PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                                   }
                                   else // login error
                                   {
                                       UIManager.Instance.HideProcessingOverlay();
                                       PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                                   }
                               });
                           }
                           else if (logoutResult == CloudSaveManager.CloudResult.NO_INTERNET)
                           {
                               CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                               UIManager.Instance.HideProcessingOverlay();
                               PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                           }
                           else
                           {
                               CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                               UIManager.Instance.HideProcessingOverlay();
                               PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                           }
                       });
                    });
                }
                else if (linkResult == CloudSaveManager.CloudResult.NO_INTERNET)
                {
                    // The overlay was already hidden at the top of the callback, so only the
                    // pop-up is needed.
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                }
                else
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                }
            });
        }
    }

    /// <summary>
    /// Same three-way flow as the Game Center handler (login, link, or switch accounts on
    /// ACCOUNT_ALREADY_LINKED), using the Google Play calls and the Google Play link flag.
    /// </summary>
    private void GooglePlayLoginButtonClickHandler()
    {
        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            UIManager.Instance.ShowProcessingOverlay();

            CloudSaveManager.Instance.LoginWithGooglePlayGames(LoginCompleteCallback);
        }
        else if (!CloudSaveManager.Instance.IsUserGooglePlayLinked)
        {
            UIManager.Instance.ShowProcessingOverlay();

            CloudSaveManager.Instance.LinkWithGooglePlayGames((CloudSaveManager.CloudResult linkResult) =>
            {
                UIManager.Instance.HideProcessingOverlay();

                if (linkResult == CloudSaveManager.CloudResult.SUCCESS)
                {
                    UpdateButtons();

                    UpdateUserID();
                }
                else if (linkResult == CloudSaveManager.CloudResult.ACCOUNT_ALREADY_LINKED)
                {
                    // already linked, ask player if they want to change
                    // in the popup, if they say OK, then logout and link again...
                    // show loading popup again...
                    UIManager.Instance.ShowChangeAccountPopUp(() =>
                    {
                        // The overlay stays up from here until the restart or until a logout or
                        // login failure hides it.
                        UIManager.Instance.ShowProcessingOverlay();

                        // bypass asking cloudsave to cancel if it is running
                        bool isCloudSaveEnabled = CloudSaveManager.Instance.IsCloudSaveEnabled;
                        // Stored so it can be restored if logout fails; a successful switch
                        // restarts the game instead.
                        CloudSaveManager.Instance.IsCloudSaveEnabled = false;

                        CloudSaveManager.Instance.Logout((CloudSaveManager.CloudResult logoutResult) =>
                        {
                            if (logoutResult == CloudSaveManager.CloudResult.SUCCESS)
                            {
                                CloudSaveManager.Instance.LoginWithGooglePlayGames((CloudSaveManager.CloudResult loginResult) =>
                                {
                                    // SUCCESS and REQUIRE_RESTART both wipe the local save and
                                    // restart with the newly logged-in account.
                                    if (loginResult == CloudSaveManager.CloudResult.SUCCESS || loginResult == CloudSaveManager.CloudResult.REQUIRE_RESTART)
                                    {
                                        // clear current save
                                        SaveGameSystem.Instance.ClearSaveData();

                                        GameManager.Instance.RestartGame();
                                    }
                                    else if (loginResult == CloudSaveManager.CloudResult.NO_INTERNET)
                                    {
                                        UIManager.Instance.HideProcessingOverlay();
                                        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                                    }
                                    else // login error
                                    {
                                        UIManager.Instance.HideProcessingOverlay();
                                        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                                    }
                                });
                            }
                            else if (logoutResult == CloudSaveManager.CloudResult.NO_INTERNET)
                            {
                                CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                                UIManager.Instance.HideProcessingOverlay();
                                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                            }
                            else
                            {
                                CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                                UIManager.Instance.HideProcessingOverlay();
                                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                            }

                        });
                    });
                }
                else if (linkResult == CloudSaveManager.CloudResult.NO_INTERNET)
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                }
                else
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                }
            });
        }
    }

    /// <summary>
    /// Same three-way flow again, driven by the Facebook login, link and link-flag members of the
    /// cloud-save manager.
    /// </summary>
    private void FacebookLoginButtonClickHandler()
    {
        if (!CloudSaveManager.Instance.IsUserLoggedIn)
        {
            UIManager.Instance.ShowProcessingOverlay();
            CloudSaveManager.Instance.LoginWithFacebook(LoginCompleteCallback);
        }
        else if (!CloudSaveManager.Instance.IsUserFacebookLinked)
        {
            UIManager.Instance.ShowProcessingOverlay();
            // The result is handled as in the other two link flows: refresh on success, an offer
            // to switch on ACCOUNT_ALREADY_LINKED, and an error pop-up otherwise.
            CloudSaveManager.Instance.LinkWithFacebook((CloudSaveManager.CloudResult linkResult) =>
            {
                UIManager.Instance.HideProcessingOverlay();

                if (linkResult == CloudSaveManager.CloudResult.SUCCESS)
                {
                    UpdateButtons();

                    UpdateUserID();
                }
                else if (linkResult == CloudSaveManager.CloudResult.ACCOUNT_ALREADY_LINKED)
                {
                    // already linked, ask player if they want to change
                    // in the popup, if they say OK, then logout and link again...
                    // show loading popup again...
                    UIManager.Instance.ShowChangeAccountPopUp(() =>
                    {
                        UIManager.Instance.ShowProcessingOverlay();

                        // bypass asking cloudsave to cancel if it is running
                        bool isCloudSaveEnabled = CloudSaveManager.Instance.IsCloudSaveEnabled;
                        // Restored on logout failure only, as in the other two flows.
                        CloudSaveManager.Instance.IsCloudSaveEnabled = false;

                        CloudSaveManager.Instance.Logout((CloudSaveManager.CloudResult logoutResult) =>
                        {
                            if (logoutResult == CloudSaveManager.CloudResult.SUCCESS)
                            {
                                CloudSaveManager.Instance.LoginWithFacebook((CloudSaveManager.CloudResult loginResult) =>
                                {
                                    // The local save is cleared before the restart so the game
                                    // reloads from the Facebook-linked account's state.
                                    if (loginResult == CloudSaveManager.CloudResult.SUCCESS || loginResult == CloudSaveManager.CloudResult.REQUIRE_RESTART)
                                    {
                                        // clear current save
                                        SaveGameSystem.Instance.ClearSaveData();
                                        
                                        GameManager.Instance.RestartGame();
                                    }
                                    else if (loginResult == CloudSaveManager.CloudResult.NO_INTERNET)
                                    {
                                        UIManager.Instance.HideProcessingOverlay();
                                        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                                    }
                                    else // login error
                                    {
                                        UIManager.Instance.HideProcessingOverlay();
                                        PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                                    }
                                });
                            }
                            else if (logoutResult == CloudSaveManager.CloudResult.NO_INTERNET)
                            {
                                CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                                UIManager.Instance.HideProcessingOverlay();
                                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                            }
                            else
                            {
                                CloudSaveManager.Instance.IsCloudSaveEnabled = isCloudSaveEnabled;
                                UIManager.Instance.HideProcessingOverlay();
                                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                            }
                        });
                    });
                }
                else if (linkResult == CloudSaveManager.CloudResult.NO_INTERNET)
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
                }
                else
                {
                    PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
                }
            });
        }
    }

    /// <summary>
    /// The slider's current Value goes to the audio manager unchanged, with no scaling.
    /// </summary>
    void BgmVolumeSliderChanged(tk2dUIScrollbar slider)
    {
        AudioManager.Instance.SetBGMVolume(slider.Value);
    }

    void SfxVolumeSliderChanged(tk2dUIScrollbar slider)
    {
        AudioManager.Instance.SetSFXVolume(slider.Value);
    }

    /// <summary>
    /// Volumes are persisted once per release rather than on every scroll event during a drag.
    /// </summary>
    void SliderReleased()
    {
        AudioManager.Instance.SaveSetting();
    }

    /// <summary>
    /// Copies the audio manager's stored volumes into the sliders so they start at the saved
    /// positions.
    /// </summary>
    void UpdateSlider()
    {
        bgmVolumeSlider.Value = AudioManager.Instance.m_bgmVolume;
        sfxVolumeSlider.Value = AudioManager.Instance.m_sfxVolume;
    }

    public override void HidePopUp ()
    {
        base.HidePopUp ();
    }

    /// <summary>
    /// Refreshes on every show, so login or link changes made since the last show appear without
    /// calling Init again.
    /// </summary>
    protected override void PrepareBeforeShowPopUp ()
    {
        base.PrepareBeforeShowPopUp ();

        UpdateButtons();

        // The version string is fetched on each show rather than cached.
        versionLabel.SetText(GameVersion.Instance.GetVersionString(), true);

        UpdateUserID();
    }

    /// <summary>
    /// When logged in, the user ID is put into the localized format string; when logged out, the
    /// label is emptied so a previous ID does not stay on screen.
    /// </summary>
    public void UpdateUserID()
    {
        if (CloudSaveManager.Instance.IsUserLoggedIn)
        {
            userIdText.SetText(string.Format(Language.Get("ui_textformat_userid") , CloudSaveManager.Instance.UserId), true);
        }
        else
        {
            userIdText.SetText(string.Empty, true);
        }
    }

    /// <summary>
    /// Game Center is hidden and Google Play shown before any login checks, so the state checks
    /// below change only the text and enabled flag of each button.
    /// </summary>
    public void UpdateButtons()
    {
        gameCenterLoginButton.gameObject.SetActive(false);
        googlePlayLoginButton.gameObject.SetActive(true);

        // Logged in: a linked service gets a disabled "logged in" button, and an unlinked one gets
        // an enabled "link" button. Logged out: all three get enabled "login" buttons.
        if (CloudSaveManager.Instance.IsUserLoggedIn)
        {
            if (CloudSaveManager.Instance.IsUserFacebookLinked)
            {
                facebookLoginButton.IsEnabled = false;
                facebookLoginButton.UpdateText(Language.Get("ui_text_loggedin"));
            }
            else
            {
                facebookLoginButton.IsEnabled = true;
                facebookLoginButton.UpdateText(Language.Get("ui_text_link"));
            }
        
            if (CloudSaveManager.Instance.IsUserGooglePlayLinked)
            {
                googlePlayLoginButton.IsEnabled = false;
                googlePlayLoginButton.UpdateText(Language.Get("ui_text_loggedin"));
            }
            else
            {
                googlePlayLoginButton.IsEnabled = true;
                googlePlayLoginButton.UpdateText(Language.Get("ui_text_link"));
            }
        
            if (CloudSaveManager.Instance.IsUserGameCenterLinked)
            {
                gameCenterLoginButton.IsEnabled = false;
                gameCenterLoginButton.UpdateText(Language.Get("ui_text_loggedin"));
            }
            else
            {
                gameCenterLoginButton.IsEnabled = true;
                gameCenterLoginButton.UpdateText(Language.Get("ui_text_link"));
            }
        }
        else
        {
            facebookLoginButton.IsEnabled = true;
            facebookLoginButton.UpdateText(Language.Get("ui_text_login"));
        
            googlePlayLoginButton.IsEnabled = true;
            googlePlayLoginButton.UpdateText(Language.Get("ui_text_login"));
        
            gameCenterLoginButton.IsEnabled = true;
            gameCenterLoginButton.UpdateText(Language.Get("ui_text_login"));
        }
    }

    /// <summary>
    /// Shared completion for the first-time logins from all three buttons; it is also the place
    /// that hides the overlay shown by those buttons.
    /// </summary>
    void LoginCompleteCallback(CloudSaveManager.CloudResult result)
    {
        UIManager.Instance.HideProcessingOverlay();

        if (result == CloudSaveManager.CloudResult.SUCCESS || result == CloudSaveManager.CloudResult.REQUIRE_RESTART)
        {
            UpdateButtons();

            UpdateUserID();

            // Cloud save is switched on only after a login that succeeds or needs a restart.
            CloudSaveManager.Instance.IsCloudSaveEnabled = true;

            // With REQUIRE_RESTART the UI is refreshed as well, and the restart pop-up is shown on
            // top of it.
            if (result == CloudSaveManager.CloudResult.REQUIRE_RESTART)
            {
                // show restart popup
                PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.RESTART);
            }
        }
        else if (result == CloudSaveManager.CloudResult.NO_INTERNET)
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.INTERNET_REQUIRED);
        }
        else
        {
            PopUpManager.Instance.ShowPopUp(PopUpManager.PopUpType.ERROR);
        }
    }
}
