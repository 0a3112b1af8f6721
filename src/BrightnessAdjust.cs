/*
 * Runs the brightness calibration screen. A coroutine waits two frames and then for RM.loader to
 * finish loading. If GD reports brightness as already adjusted, it goes straight to the menu
 * scene. Otherwise it fades the UI in, binds the profile to the camera's post-processing and seeds
 * the slider. After setup, Update maps the slider onto color-grading post exposure every frame.
 * Confirming saves that exposure through GD and loads the menu.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using UnityEngine.PostProcessing;

public class BrightnessAdjust : MonoBehaviour
{
    public Slider brightnessSlider;
    public Vector2 brightnessRange = new Vector2(2.5f, 5.5f);
    public PostProcessingProfile profile;
    private PostProcessingProfile _profile;

    public CanvasGroup canvasGroup;
    public Camera mainCam;

    private bool _wasSetup;

    private void Start()
    {
        StartCoroutine(Setup());
    }

    IEnumerator Setup()
    {
        canvasGroup.alpha = 0;

        yield return 0;
        yield return 0; // wait two frames

        while (RM.loader.GetIsLoading())
        {
            Debug.Log("loading");
            yield return 0;
        }

        if (GD.CheckHasAdjustedBrightness())
        {
            SkipScene();
        }
        else
        {
            // Alpha rises by 5 per second, so the fade takes about 0.2 seconds.
            while (canvasGroup.alpha < 1f)
            {
                Debug.Log("alpha");
                canvasGroup.alpha = canvasGroup.alpha + 5f * Time.deltaTime;
                yield return 0;
            }

            _profile = profile;
            mainCam.GetComponent<PostProcessingBehaviour>().profile = _profile;

            // A stored brightness is mapped back to a slider position: with the default range 2.5
            // to 5.5, a saved exposure of 4 gives 0.5. Without a stored key the slider starts at
            // the midpoint.
            if(GD.HasAdjustedBrightnessKey())
                brightnessSlider.value = Mathf.InverseLerp(brightnessRange.x, brightnessRange.y, GD.brightness);
            else
                brightnessSlider.value = 0.5f;

            Invoke("PlayMusic", 0.1f);

            _wasSetup = true;
        }
    }

    public void PlayMusic()
    {
        AudioController.PlayMusic("vhs_noise_loop", 1f, 0, 0f);
    }

    private void Update()
    {
        // _profile is only assigned at the end of Setup, so this guard keeps Update from touching
        // it earlier or on the skip path.
        if (!_wasSetup)
            return;

        // The settings are copied out, changed and assigned back as a whole; the value is not
        // edited in place.
        ColorGradingModel.Settings settings = _profile.colorGrading.settings;
        settings.basic.postExposure = Mathf.Lerp(brightnessRange.x, brightnessRange.y, brightnessSlider.value);

        _profile.colorGrading.settings = settings;
    }

    public void OnPressConfirm()
    {
        AudioController.MuteSound(false);
        AudioController.Play("vhs_cam_change", mainCam.transform);

        ColorGradingModel.Settings settings = _profile.colorGrading.settings;
        GD.brightness = settings.basic.postExposure;
        GD.SaveBrightness();

        List<string> levelToLoad = new List<string>();
        levelToLoad.Add("menu");

        RM.loader.LoadScene(levelToLoad);
    }

    public void SkipScene()
    {
        List<string> levelToLoad = new List<string>();
        levelToLoad.Add("menu");

        RM.loader.LoadScene(levelToLoad);
    }
}
