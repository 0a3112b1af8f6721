/*
 * Bootstraps a scene. Start runs SetupRoutine, which creates the console and audio controller when
 * absent, loads the jumpscare and scene-loader scenes additively when absent, creates a mama
 * manager, and after a frame unmutes audio and reports the scene as loaded. Start also loads the
 * player scene when no FirstPersonController exists, and sets developer mode from whether it runs
 * in the editor. Update lets a build enter developer mode by holding backquote and equals; it then
 * opens the console on Tab and takes screenshots on F5.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Setup : MonoBehaviour
{
  private GameConsole gameConsole;

  public bool mainMenu;
  public bool commercial;
  public bool loadPlayer = true;
  public bool loadJumpscare = true;
  public bool loadMama = true;

  void Start()
  {
    // The coroutine runs up to its first yield before the player check below, so when the console
    // already exists, the audio, jumpscare, mama and scene-loader steps come first.
    StartCoroutine(SetupRoutine());

    if (loadPlayer)
    {
      if (!FindObjectOfType<FirstPersonController>())
      {
        Debug.Log("Loading Character Controller");
        SceneManager.LoadScene("Player", LoadSceneMode.Additive);
      }
      else
      {
        Debug.LogWarning("Found Character in the scene already.");
      }
    }

    // Prevent the user from having to press ~ first.
    if (Application.isEditor)
      GS.developerMode = true;
    else
      GS.developerMode = false;
  }

  void Update()
  {
    if (!GS.developerMode)
    {
      // Both keys must be held in the same frame.
      if (Input.GetKey(KeyCode.BackQuote))
      {
        if (Input.GetKey(KeyCode.Equals))
        {
          Debug.Log("Developer mode active");
          GS.developerMode = true;
        }
      }
    }

    if (GS.developerMode)
    {
      if (Input.GetKeyDown(KeyCode.Tab) && !GameConsole.GetIsConsoleOpen())
      {
        GameConsole.OpenConsole();
      }

      if (GS.screenshotMode)
      {
        if (Input.GetKeyDown(KeyCode.F5) && !GameConsole.GetIsConsoleOpen())
        {
          // File name combines the current UTC time (without colons, which file names may not
          // hold), level and a running count, so names differ within one run.
          string screenshotFileName = System.DateTime.UtcNow.ToString("HH-mm-ss") + GD.currentLevel.ToString() + "_" + GS.screenshotCount + ".png";
          GS.screenshotCount++;
          Debug.Log("Saved screenshot: " + screenshotFileName);
          // Unity takes the capture at the end of the frame, with GS.screenshotUpscale as the size
          // multiplier.
          Application.CaptureScreenshot(screenshotFileName, GS.screenshotUpscale);
        }
      }
    }
  }

  IEnumerator SetupRoutine()
  {
    // Initialize console first
    if (!GameConsole.IsInitialized())
    {
      // Load and initialize
      GameObject consoleObject = (GameObject)Resources.Load("AliceConsole");
      consoleObject = Instantiate(consoleObject);
      // Kept across scene loads.
      DontDestroyOnLoad(consoleObject);
      gameConsole = consoleObject.GetComponent<GameConsole>();
      // Inactive for one frame, then active again; Initialize, the console commands and
      // GD.Initialize all wait on that frame.
      gameConsole.gameObject.SetActive(false);
      yield return 0;
      gameConsole.gameObject.SetActive(true);
      gameConsole.Initialize();

      GS.SetupConsoleCommands();
      GD.Initialize();

      GameConsole.CloseConsole();
    }

    if (!FindObjectOfType<AudioController>())
    {
      // A new audio controller starts muted; below it is unmuted only for gameplay on
      // GS.initialLevelLoad, or for the main menu.
      Instantiate((GameObject)Resources.Load("Managers/AudioController"));
      AudioController.MuteSound(true);
    }

    if (mainMenu)
      FindObjectOfType<MainMenu>().Initialize();

    if (loadJumpscare)
    {
      if (!FindObjectOfType<JumpscareManager>())
      {
        Debug.Log("Loading Jumpscare");
        SceneManager.LoadScene("jumpscare", LoadSceneMode.Additive);
      }
      else
      {
        Debug.LogWarning("Found Jumpscare in the scene already.");
      }
    }

    // LoadMama runs on every Setup with loadMama set, with no check for an existing manager.
    if (loadMama)
      LoadMama();

    if (!FindObjectOfType<SceneLoader>())
    {
      Debug.Log("Loading Scene Loader");
      SceneManager.LoadScene("sceneloader", LoadSceneMode.Additive);
    }

    // Additive scene loads finish on the next frame, so this wait lets the loaded scenes exist
    // before OnSceneLoadComplete.
    yield return 0;

    if (!mainMenu && !commercial)
    {
      if (GS.initialLevelLoad)
      {
        AudioController.MuteSound(false);
        GameManager.OnSceneLoadComplete();
      }
    }

    if (mainMenu)
    {
      AudioController.MuteSound(false);
    }
  }

  void LoadMama()
  {
    // The manager lives on a new unnamed object in the current scene and is reached through
    // RM.mamaManager.
    GameObject spawner = new GameObject();
    RM.mamaManager = spawner.AddComponent<MamaManager>();
  }
}
