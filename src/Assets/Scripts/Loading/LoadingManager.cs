using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using DG.Tweening;
using System;

public class LoadingManager : MonoSingleton<LoadingManager>
{
    public float minimumLoadingTime = 5f;
    public Camera loadingCamera;
    public Tongue tongue;
    public tk2dTextMesh loadingText;

    bool isDoneLoading = true;
    bool canStartGame = false;

    override protected void init()
    {
        base.init();

        //Targetted frame rate is used to change the cooldown between frame update which is not equals to redraw the screen.
        // Therefor it will also change the time that fixedupdate() is called.

        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        DOTweenUtils.DOToAlpha(loadingText, .5f, 1f).SetLoops(-1, LoopType.Yoyo);

        StartCoroutine(StartLoading());
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && canStartGame)
        {
            MonoSingleton<GameManager>.Instance.StartGame();

            Destroy(loadingCamera.gameObject);
            Destroy(this.gameObject);
        }
    }

    void ShowTongue()
    {
        tongue.StartTongueAttack();
        MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.MONSTER_ATTACK, false, 1f);

        Invoke("ShowTongue", UnityEngine.Random.Range(5f, 10f));
    }

    IEnumerator StartLoading()
    {
        var startLoadTime = Time.time;

        loadingText.SetText("Loading", true);

        yield return new WaitForSeconds(1f);


        if (MonoSingleton<AudioManager>.Instance.IsAudioManagerReady == false)
        {
            isDoneLoading = false;

            MonoSingleton<AudioManager>.Instance.startLoadData(() => {
                isDoneLoading = true;
                MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_INTRO, 0.6f, 0.6f, true);
                DOTween.Sequence().AppendCallback(() => {
                    MonoSingleton<AudioManager>.Instance.ChangeBGM(Music.BGM_LOOP, 0f, 0f, false);
                }).SetDelay(15.07f);
            });
        }

        while (isDoneLoading == false) yield return null;

        GameAgent.createInstanceIfNeed();
        GameAgent.Instance.setupClient(isResetLocalData: false,
                                       registerByUsernameAndPassword: false,
                                       isSmartphone: false,
                                       languageId: 1,
                                       testFastLogin: false);

        yield return new WaitForSeconds(.5f);
        GameAgent.Instance.connect(reset: false);

        yield return new WaitForSeconds(.5f);

        isDoneLoading = false;
        MonoSingleton<CloudSaveManager>.Instance.CheckCloudData(SaveGameSystem.Instance.GetSaveData(), (result) => {
            isDoneLoading = true;
            switch (result)
            {
                case CloudSaveManager.CloudResult.SUCCESS:
                case CloudSaveManager.CloudResult.REQUIRE_RESTART:
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = true;
                    break;
                case CloudSaveManager.CloudResult.FAILED:
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                    break;
                default:
                    MonoSingleton<CloudSaveManager>.Instance.IsCloudSaveEnabled = false;
                    break;
            }
        });

        while (isDoneLoading == false) yield return null;

        //Load game before loading main so there will have 1 frame to swich the scene.
        SaveGameSystem.Instance.LoadGame();

        //Load the main scene async, so we setup the loading screen for player to wait while ready to play!
        AsyncOperation op = SceneManager.LoadSceneAsync("Main", LoadSceneMode.Additive);

        while (op.isDone == false)
        {
            yield return null;
        }

        //Call the StartLoad function in gamemanager and wait for it to finish
        yield return StartCoroutine(MonoSingleton<GameManager>.Instance.StartLoad());

        //To provide interation for player.
        while (startLoadTime + minimumLoadingTime > Time.time)
        {
            yield return null;
        }

        ShowTongue();

        yield return new WaitForSeconds(.1f);

        canStartGame = true;
        loadingText.SetText("Touch Screen to Start", true);
    }

}
