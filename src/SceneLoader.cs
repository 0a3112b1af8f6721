/*
 * Loads a list of scenes behind a loading screen that survives scene changes: the first scene
 * replaces the current ones and the rest are added. Each load waits at the activation hold until
 * the screen is up, then it is activated and awaited in turn. After the last load the VHS gamma
 * fades, holds for minLoadTime and fades back. Then the callback runs, the screen hides, and sound
 * is unmuted and ramped up. _loadRoutine permits one load at a time, and _isLoading stays true
 * until the volume ramp ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public GameObject graphicsHolder;
    public postVHSPro vhs;
    public SuperTextMesh loadingText;

    bool _isLoading;
    Coroutine _loadRoutine;
    float vhsFadeTime = 0.5f;
    float minLoadTime = 2.0f;

    void Start()
    {
        // The loader persists across loads, so the Single load it starts doesn't destroy it or
        // stop its coroutine.
        DontDestroyOnLoad(gameObject);
        graphicsHolder.SetActive(false);
        RM.loader = this;
        GameConsole.AddCallback("scene", LoadScene, "Load a scene by name");
    }

    public void LoadScene(List<string> scenes)
    {
        LoadScene(scenes, null);
    }

    public void LoadScene(List<string> scenes, Action onComplete)
    {
        // A request made while a load runs is refused with an error, not queued.
        if(_loadRoutine == null)
        {
            _loadRoutine = StartCoroutine(LoadRoutine(scenes, onComplete));
            // A load refused before its first yield (an unknown scene) has already ended.
            if (!_isLoading)
                _loadRoutine = null;
        }
        else
        {
            Debug.LogError("Already loading a scene");
        }
    }

    IEnumerator LoadRoutine(List<string> scenes, Action onComplete)
    {
        _isLoading = true;

        if(SingletonMonoBehaviour<AudioController>.DoesInstanceExist())
        {
            AudioController.MuteSound(true);
        }
        for(int i = 0; i < scenes.Count; i++)
        {
            AsyncOperation operation = new AsyncOperation();
            if(i == 0)
            {
                operation = SceneManager.LoadSceneAsync(scenes[i], LoadSceneMode.Single);
            }
            else
            {
                operation = SceneManager.LoadSceneAsync(scenes[i], LoadSceneMode.Additive);
            }

            if (operation == null)
            {
                // The refused load ends here: the loading screen hides and sound comes back.
                graphicsHolder.SetActive(false);
                AudioController.MuteSound(false);
                _isLoading = false;
                StopCoroutine(_loadRoutine);
                _loadRoutine = null;
                yield break;
            }

            // Holding activation lets the loading screen come up before the scene switches; while
            // held, Unity reports progress stopping at 0.9.
            operation.allowSceneActivation = false;

            if(i == 0)
            {
                GameConsole.CloseConsole();
                if(RM.fpsController != null)
                {
                    RM.fpsController.SetPlayerActive(false);
                }
                graphicsHolder.SetActive(true);
                loadingText.Rebuild();
            }

            while (operation.progress < 0.9f)
            {
                yield return 0;
            }


            operation.allowSceneActivation = true;

            while (!operation.isDone)
            {
                yield return 0;
            }
        }
        float timer = vhsFadeTime;
        while(timer > 0.0f)
        {
            // t runs from 0 to 1 over vhsFadeTime; for example, timer 0.25 of 0.5 gives t = 0.5.
            float t = 1.0f - (timer/vhsFadeTime);
            vhs.gammaCorection = TorvaBexEasing.EaseOutExpo(3.0f, 1.25f, t);
            timer -= 1.0f * Time.deltaTime;
            yield return 0;
        }
        // An extra hold keeps the screen up for minLoadTime even when the scenes load quickly.
        timer = minLoadTime;
        while(timer > 0.0f)
        {
            timer -= 1.0f * Time.deltaTime;
            yield return 0;
        }
        timer = vhsFadeTime;
        while(timer > 0.0f)
        {
            float t = 1.0f - (timer/vhsFadeTime);
            // Reversing t runs the same curve backwards, taking gamma back toward its starting
            // value.
            t = 1.0f - t;
            vhs.gammaCorection = TorvaBexEasing.EaseOutExpo(3.0f, 1.25f, t);
            timer -= 1.0f * Time.deltaTime;
            yield return 0;
        }

        Action complete = onComplete;
        onComplete = null;
        if (complete != null) complete();
        graphicsHolder.SetActive(false);
        // Clearing this before the volume ramp lets a new load start while the sound is still
        // fading in.
        _loadRoutine = null;

        AudioController.MuteSound(false);
        AudioController.SetGlobalVolume(0.0f);
        // Volume rises by 0.02 per frame, so going from 0 to 1 takes about 50 frames.
        float inc = 0.02f;
        while(AudioController.GetGlobalVolume() < 1.0f)
        {
            AudioController.SetGlobalVolume(AudioController.GetGlobalVolume() + inc);
            yield return 0;
        }
        AudioController.SetGlobalVolume(1.0f);

        _isLoading = false;
    }

    public bool GetIsLoading()
    {
        return _isLoading;
    }

    private void OnDestroy() {
        GameConsole.RemoveCallback("scene");
    }
}
