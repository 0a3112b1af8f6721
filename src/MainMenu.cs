/*
 * Drives the main menu. Three holder objects are swapped to show the main, options or wipe-data
 * panel. Each settings button flips or steps a GD value, rewrites its label and saves that value
 * at once. Texts in txts start hidden and are shown and rebuilt after every panel change, either
 * normally or with their read delay zeroed. Initialize either hides the continue button when there
 * is no progress, or labels it with the saved level's name and fades in an egg count.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

public class MainMenu : MonoBehaviour
{
    public Button buttonContinue;
    public SuperTextMesh continueText;

    public SuperTextMesh[] txts;

    [Header("Holders")]
    public GameObject mainMenuHolder;
    public GameObject optionsMenuHolder;
    public GameObject wipeDataMenuHolder;

    [Header("Sensitivity")]
    public SuperTextMesh sensitivityText;

    [Header("Motion Blur")]
    public SuperTextMesh motionBlurText;

    [Header("Anti-Aliasing")]
    public SuperTextMesh AAText;

    [Header("AO")]
    public SuperTextMesh AOText;

    [Header("Volumetric")]
    public SuperTextMesh volumetricText;

    [Header("Eggs")]
    public CanvasGroup eggGroup;
    public Text eggText;

    private void Start()
    {
        SetMainMenuActive();

        // Hidden here so that texts only appear through RebuildText or RebuildInstant, which show
        // just those whose parent is active.
        for (int i = 0; i < txts.Length; i++)
        {
            txts[i].gameObject.SetActive(false);
        }

        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    private void OnApplicationQuit()
    {
        if (!Application.isEditor)
        {
            Process.GetCurrentProcess().Kill();
        }
    }

    public void Initialize()
    {
        eggGroup.alpha = 0;

        if(GD.currentLevel == LevelEnum.None)
        {// no progress
            buttonContinue.gameObject.SetActive(false);
        }
        else
        {// progress
            continueText.text = "Continue: " + Utils.GetLevelFlow().GetLevelByEnum(GD.currentLevel).levelName;

            StartCoroutine(FadeInEggs());
        }
        // Invoke calls RebuildText by name after 0.5 seconds, so the method must keep that name.
        Invoke("RebuildText", 0.5f);
    }

    IEnumerator FadeInEggs()
    {
        eggText.text = string.Empty;

        yield return new WaitForSeconds(1f);
        // The total shown is GD.eggs.Length - 1; with 11 entries the text reads [ n / 10 ].
        eggText.text = "EGGS COLLECTED\n[ " + GD.currentEggsCollected + " / " + (GD.eggs.Length - 1).ToString() + " ]";
        while(eggGroup.alpha < 1f)
        {
            eggGroup.alpha += 1f * Time.deltaTime;
            yield return 0;
        }
    }

    private void RebuildText()
    {
        for (int i = 0; i < txts.Length; i++)
        {
            // Only texts on the currently shown panel are touched; the rest keep their current
            // active state.
            if (!txts[i].transform.parent.gameObject.activeInHierarchy)
                continue;

            txts[i].gameObject.SetActive(true);
            txts[i].text = txts[i].text;
            txts[i].Rebuild();
        }
    }

    public void RebuildInstant()
    {
        for (int i = 0; i < txts.Length; i++)
        {
            if (!txts[i].transform.parent.gameObject.activeInHierarchy)
                continue;

            txts[i].gameObject.SetActive(true);
            txts[i].text = txts[i].text;
            // readDelay is zeroed only for this Rebuild and then restored, so later rebuilds keep
            // the configured delay.
            float readDelay = txts[i].readDelay;
            txts[i].readDelay = 0;
            txts[i].Rebuild();
            txts[i].readDelay = readDelay;
        }
    }

    public void OnPressButtonContinue()
    {
        GameManager.PlayLevel(GD.currentLevel);
    }

    public void OnPressButtonNewGame()
    {
        // The first level's name is the name of its LevelEnum member.
        GameManager.PlayLevel((LevelEnum)System.Enum.Parse(typeof(LevelEnum), Utils.GetLevelFlow().levels[0].name));
    }

    public void OnPressButtonOptions()
    {
        AudioController.Play("vhs_cam_change", Camera.main.transform);
        SetOptionsActive();
    }

    public void OnPressButtonBack()
    {
        AudioController.Play("vhs_cam_change", Camera.main.transform);
        SetMainMenuActive();
    }

    public void OnMouseSensitivityPressed()
    {
        // Sensitivity steps up by one and wraps to GD.minSensitivity once it passes
        // GD.maxSensitivity; with a range of 1 to 10, pressing at 10 gives 1.
        GD.mouseSensitivity++;

        if(GD.mouseSensitivity > GD.maxSensitivity)
        {
            GD.mouseSensitivity = GD.minSensitivity;
        }

        RefreshSensitivityText();

        GD.SaveSensitivity();
    }

    public void OnMotionBlurTogglePressed()
    {
        AudioController.Play("vhs_glitch", Camera.main.transform);
        GD.motionBlur = !GD.motionBlur;
        RefreshMotionBlurText();

        GD.SaveMotionBlur();
    }

    public void OnAATogglePressed()
    {
        AudioController.Play("vhs_glitch", Camera.main.transform);
        GD.AA = !GD.AA;
        RefreshAAText();

        GD.SaveAA();
    }

    public void OnAOTogglePressed()
    {
        AudioController.Play("vhs_glitch", Camera.main.transform);
        GD.AO = !GD.AO;
        RefreshAOText();

        GD.SaveAO();
    }

    public void OnVolumetricTogglePressed()
    {
        AudioController.Play("vhs_glitch", Camera.main.transform);
        GD.volumetric = !GD.volumetric;
        RefreshVolumetricText();

        GD.SaveVolumetric();
    }

    public void OnPressButtonQuit()
    {
        GS.Quit();
    }

    public void OnPressButtonWipeData()
    {
        AudioController.Play("vhs_glitch", Camera.main.transform);
        SetWipeDataActive();
    }

    public void OnConfirmDataWipe()
    {
        AudioController.Play("flashlight_die", Camera.main.transform);
        // After the save is deleted, the options panel is reopened and the egg counter is redrawn
        // from GD's values as DeleteSave left them. OnPressButtonOptions also plays its own switch
        // sound.
        GD.DeleteSave();
        OnPressButtonOptions();

        StartCoroutine(FadeInEggs());
    }

    public void OnAdjustBrightnessPressed()
    {
        // Brightness is unset first because the brightness scene goes straight back to the menu
        // when GD.CheckHasAdjustedBrightness reports it as set.
        GD.UnsetBrightness();

        List<string> levelToLoad = new List<string>();
        levelToLoad.Add("brightnessAdjust");

        RM.loader.LoadScene(levelToLoad);
    }

    private void RefreshSensitivityText()
    {
        sensitivityText.text = "Mouse Sensitivity: " + GD.mouseSensitivity;
        RebuildInstant();
    }

    private void RefreshMotionBlurText()
    {
        motionBlurText.text = "Motion Blur: " + (GD.motionBlur ? "On" : "Off");
        RebuildInstant();
    }

    private void RefreshAAText()
    {
        AAText.text = "Anti-Aliasing: " + (GD.AA ? "On" : "Off");
        RebuildInstant();
    }

    private void RefreshAOText()
    {
        AOText.text = "Ambient Occlusion: " + (GD.AO ? "On" : "Off");
        RebuildInstant();
    }

    private void RefreshVolumetricText()
    {
        volumetricText.text = "Volumetric Lighting: " + (GD.volumetric ? "On" : "Off");
        RebuildInstant();
    }

    private void SetMainMenuActive()
    {
        wipeDataMenuHolder.SetActive(false);
        optionsMenuHolder.SetActive(false);
        mainMenuHolder.SetActive(true);

        // Both this and Initialize only ever hide the continue button; nothing here shows it
        // again.
        if(GD.currentLevel == LevelEnum.None)
            buttonContinue.gameObject.SetActive(false);

        RebuildText();
    }

    private void SetOptionsActive()
    {
        wipeDataMenuHolder.SetActive(false);
        mainMenuHolder.SetActive(false);
        optionsMenuHolder.SetActive(true);
        // Each refresh calls RebuildInstant, and the final RebuildText runs after all five labels
        // are written.
        RefreshSensitivityText();
        RefreshMotionBlurText();
        RefreshAAText();
        RefreshAOText();
        RefreshVolumetricText();
        RebuildText();
    }

    private void SetWipeDataActive()
    {
        wipeDataMenuHolder.SetActive(true);
        optionsMenuHolder.SetActive(false);
        mainMenuHolder.SetActive(false);
        RebuildText();
    }
}
