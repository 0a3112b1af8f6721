/*
 * Runs a playable commercial in which the player switches cameras using buttons cloned from a
 * template, one per shot. Setup records each light's intensity, turns the lights off, rebuilds the
 * Animation component and registers each shot's clip under its name. The first button press starts
 * CommercialRoutine, which plays music, fades the lights in and swaps shot objects on time. Near
 * the end of the music it cuts the lights, and afterwards it loads the next level. Each shot
 * change plays a VHS gamma fade.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[System.Serializable]
public class CommercialShot{
	public AnimationClip clip;
	public enum State{
		Active,
		Inactive
	}
	public State currentState;
	public string shotName;
	public TattletailAnimator[] tattletails;
	public TattletailAnimator.Macro macro;
	/// <summary>
	/// Seconds after the commercial starts at which activeBefore is hidden and activeAfter is
	/// shown; a value of zero or less never swaps.
	/// </summary>
	public float changeObjectsAfterTime;
	public GameObject activeBefore;
	public GameObject activeAfter;
	[HideInInspector]
	public Button camButton;
	/// <summary>
	/// Cleared once the swap happens, so CommercialRoutine performs the swap and glitch only once
	/// per shot.
	/// </summary>
	[HideInInspector]
	public bool wasBefore = true;
	public void SetState(State newState){
		currentState = newState;
		camButton.interactable = currentState == State.Active;
	}

	public void Do(){
		if(tattletails.Length > 0){
			for(int i = 0; i < tattletails.Length; i++){
				tattletails[i].PlayMacro(macro, null);
			}
		}
	}

	public void OnGlitch(){
		// Fades the button label to red over 0.1 seconds, marking the shot that glitched.
		camButton.GetComponentInChildren<Text>().CrossFadeColor(Color.red, 0.1f, false, false);
	}
}

public class CommercialDirectorPlayable : MonoBehaviour {

	public Animation anim;
	public CommercialShot[] shots;
	private Button[] shotButtons;
	public enum ComAction{
		Next,
		Previous,
		Restart,
		ToggleMode
	}

	public GameObject handheldCamera;

	private postVHSPro vhsEffect;
	public Button shotButtonTemplate;
	private float vhsStartGamma;

	private int _animIndex;

	public Light[] lights;
	/// <summary>
	/// Filled in Setup so that LightsOn can fade each light back up to its scene value.
	/// </summary>
	private float[] lightsStartIntensity;
	public float ambientLight = 2.5f;

	private bool startedCommercial;

	public ParticleSystem bubbleParticles;

	private AudioObject musicObj;

	private bool handheldMode = true;

	public bool editorDontChangeSceneAtEnd = false;

	void Start () {
		Cursor.visible = true;
		Cursor.lockState = CursorLockMode.None;
		vhsEffect = handheldCamera.GetComponent<postVHSPro>();
		vhsStartGamma = vhsEffect.gammaCorection;
		bubbleParticles.Stop();
		StartCoroutine(Setup());
	}

	void OnEnable(){
		GameConsole.AddCallback("skipcommercial", OnCommercialComplete, "Skip the commercial scene");
	}

	void OnDisable(){
		GameConsole.RemoveCallback("skipcommercial");
	}

	IEnumerator Setup(){
		lightsStartIntensity = new float[lights.Length];
		for(int i = 0; i < lights.Length; i++){
			lightsStartIntensity[i] = lights[i].intensity;
		}
		SetLights(false);

		anim.enabled = false;
		Destroy(anim);
		yield return null;
		anim = gameObject.AddComponent<Animation>();
		yield return null;
		anim.playAutomatically = false;
		anim.animatePhysics = false;
		shotButtons = new Button[shots.Length];
		for(int i = 0; i < shots.Length; i++){
			anim.AddClip(shots[i].clip, shots[i].shotName);
			GameObject shotButton = Utils.InstantiateUI(shotButtonTemplate.gameObject, "Button " + shots[i].shotName, shotButtonTemplate.transform.parent);
			shotButtons[i] = shotButton.GetComponent<Button>();
			shotButtons[i].GetComponentInChildren<Text>().text = "CAM" + i + ": " + shots[i].shotName;
			// Copied into a per-iteration local because a lambda reading shots[i] would see the
			// final value of i when clicked.
			string shotName = shots[i].shotName;
			shotButtons[i].onClick.AddListener(()=>{TryPlayShot(shotName);});

			shots[i].camButton = shotButtons[i];
		}

		shotButtonTemplate.gameObject.SetActive(false);

		UpdateMode();

		AudioController.Play("vhs_noise_loop", handheldCamera.transform);
		AudioController.MuteSound(false);
	}

	public void SetLights(bool on){
		if(on){
			for(int i = 0; i < lights.Length; i++){
				lights[i].enabled = true;
				lights[i].intensity = 0f;
			}
			StartCoroutine(LightsOn());
		}else{
			RenderSettings.ambientIntensity = 0f; 
			for(int i = 0; i < lights.Length; i++){
				lights[i].enabled = false;
			}
		}
	}
	IEnumerator LightsOn(){
		// Ambient light and each light's intensity rise linearly over 0.44 seconds; for example,
		// at 0.22 seconds each light is at half its start value.
		float time = 0.44f;
		float timer = 0f;
		while(timer <= time){
			RenderSettings.ambientIntensity = Mathf.Lerp(0f, ambientLight, timer / time);
			for(int i = 0; i < lights.Length; i++){
				lights[i].intensity = Mathf.Lerp(0f, lightsStartIntensity[i], timer / time);
			}
			timer += 1f * Time.deltaTime;
			yield return null;
		}
	}

	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape)){
			SceneManager.LoadScene("menu");
			return;
		}

	}

	/// <summary>
	/// The first click on any button also starts the commercial; each shot with a matching name
	/// plays its clip and macro and triggers the change effect.
	/// </summary>
	public void TryPlayShot(string shotName){
		if(!startedCommercial){
			StartCoroutine(CommercialRoutine());
		}
		for(int i = 0; i < shots.Length; i++){
			if(shots[i].shotName == shotName){
				AudioController.Play("vhs_cam_change", handheldCamera.transform);
				anim.Play(shotName);
				shots[i].Do();
				StartCoroutine(CamChangeEffect());
			}
		}
		
	}

	IEnumerator CamChangeEffect(){
		// Gamma drops to 0 and climbs back to its start value over 0.35 seconds while the
		// horizontal twitch is on.
		vhsEffect.gammaCorection = 0f;
		float time = 0.35f;
		float timer = 0f;
		vhsEffect.twitchHOn = true;
		while(timer <= time){
			vhsEffect.gammaCorection = Mathf.Lerp(0f, vhsStartGamma, timer / time);
			timer += 1f * Time.deltaTime;
			yield return null;
		}
		vhsEffect.twitchHOn = false;
	}

	IEnumerator CommercialRoutine(){

		bubbleParticles.Play();
		musicObj = AudioController.PlayMusic("music_commercial", 1f, 0f, 0f);
		SetLights(true);
		// Set during the routine's first synchronous step, so later TryPlayShot calls do not start
		// a second routine.
		startedCommercial = true;

		bool lightsOut = false;

		float timer = 0f;
		while(AudioController.IsPlaying("music_commercial")){
			for(int i = 0; i < shots.Length; i ++){
				if(shots[i].wasBefore){
					bool active = true;
					// For example, with changeObjectsAfterTime at 12 the objects swap on the first
					// frame the timer reaches 12; each glitch also lowers the music pitch by
					// 0.005.
					if(shots[i].changeObjectsAfterTime > 0f && shots[i].changeObjectsAfterTime <= timer){
						active = false;
						StartCoroutine(CamChangeEffect());
						shots[i].OnGlitch();
						AudioController.Play("vhs_glitch");
						musicObj.pitch -= 0.005f;
						shots[i].wasBefore = false;
					}
					if(shots[i].activeBefore != null)shots[i].activeBefore.SetActive (active);
					if(shots[i].activeAfter != null)shots[i].activeAfter.SetActive(!active);
				}
			}
			//Detect ending
			if(lightsOut == false && musicObj.timeUntilEnd < 5f){
				// Runs once, when less than five seconds of music remain, switching the lights off
				// before the track ends.
				lightsOut = true;
				SetLights(false);
				AudioController.Play("vhs_glitch");
				StartCoroutine(CamChangeEffect());
			}
			yield return null;
			timer += 1f * Time.deltaTime;
		}
		// Waits two seconds after the music stops before changing level.
		yield return new WaitForSeconds(2f);

		

		// In the editor this flag only logs a message, leaving the current scene loaded.
		if(Application.isEditor && editorDontChangeSceneAtEnd){
			Debug.Log("editorDontChangeSceneAtEnd was checked");
		}else{
			OnCommercialComplete();
		}
	}

	private void UpdateMode(){
		handheldCamera.SetActive(handheldMode);
	}

	private void OnCameraComAction(ComAction camComAction){
		if(camComAction == ComAction.ToggleMode){
			handheldMode = !handheldMode;
			UpdateMode();
		}
		if(handheldMode){
			anim.Rewind(_animIndex + "");
			anim.Stop();

			if(camComAction == ComAction.Next){
				_animIndex++;
				if(_animIndex > anim.GetClipCount() - 1){
					_animIndex = 0;
				}
			}else if(camComAction == ComAction.Previous){
				_animIndex--;
				if(_animIndex < 0){
					_animIndex = anim.GetClipCount() - 1;
				}
			}

			anim.Play(_animIndex + "");
		}
	}

	/// <summary>
	/// Unlocks this level's achievement and starts the party level; it is reached from the end of
	/// the routine or from the skipcommercial console command.
	/// </summary>
	public void OnCommercialComplete () {
		Achievements.UnlockAchievementForLevel(LevelEnum._5_VideoHorrorSystem);
		GameManager.PlayLevel(LevelEnum._6_TheParty);
	}
}
