/*
 * Steps through a commercial either as camera animation clips or as delayed text lines, driven by
 * the A, D, W and S keys. Setup replaces the Animation component over two frames, registers each
 * clip under its index as a name and starts the first clip. Key input is ignored until Setup
 * finishes. In text mode the index runs one past the last line, and that slot shows the
 * console-settable custom text.
 */
using UnityEngine;
using System.Collections;

public class CommercialDirector : MonoBehaviour {
	
	public Animation anim;
	public AnimationClip[] clips;
	/// <summary>
	/// Index of the current handheld clip; each clip is registered under this number as a string,
	/// so the index doubles as the clip name.
	/// </summary>
	private int _animIndex;
	public enum ComAction{
		Next,
		Previous,
		Restart,
		ToggleMode
	}

	public GameObject handheldCamera;
	public GameObject textCamera;

	public SuperTextMesh textMesh;


	/// <summary>
	/// Ranges from 0 to textLines.Length inclusive; the extra last slot shows customCommercialText.
	/// </summary>
	private int _textIndex;
	[TextArea(1, 4)]
	public string[] textLines;


	private bool _isSetup;
	void Start () {
		StartCoroutine(Setup());
	}

	bool handheldMode = true;

	Coroutine textCoroutine;

	public float _textDelay = 1f;

	public string customCommercialText = "Custom Text. Edit using Console";

	public void SetCustomText(string newText){
		customCommercialText = newText;
	}


	IEnumerator Setup(){
		anim.enabled = false;
		Destroy(anim);
		yield return null;
		anim = gameObject.AddComponent<Animation>();
		yield return null;
		anim.playAutomatically = false;
		anim.animatePhysics = false;
		for(int i = 0; i < clips.Length; i++){
			anim.AddClip(clips[i], i + "");
		}

		UpdateMode();

		textMesh.text = string.Empty;
		textMesh.Rebuild();

		// Moves _animIndex from 0 to 1, so the first clip played is "1", or "0" when there is only
		// one clip.
		OnCameraComAction(ComAction.Next);

		_isSetup = true;

		GameConsole.AddCallback("comm_text", SetCustomText, "Set the custom text for the commercial. Put text in quotes.");
	}

	// Update is called once per frame
	void Update () {
		if(!_isSetup || Time.timeScale == 0f)return;
		if(Input.GetKeyDown(KeyCode.A)){
			OnCameraComAction(ComAction.Previous);
		}else if(Input.GetKeyDown(KeyCode.D)){
			OnCameraComAction(ComAction.Next);	
		}else if(Input.GetKeyDown(KeyCode.W)){
			OnCameraComAction(ComAction.Restart);	
		}else if(Input.GetKeyDown(KeyCode.S)){
			OnCameraComAction(ComAction.ToggleMode);	
		}

	}

	private void UpdateMode(){
		handheldCamera.SetActive(handheldMode);
		textCamera.SetActive(!handheldMode);
	}

	private void OnCameraComAction(ComAction camComAction){
		if(camComAction == ComAction.ToggleMode){
			handheldMode = !handheldMode;
			UpdateMode();
		}
		if(handheldMode){
			// The current clip is reset and stopped before the index changes; Restart leaves the
			// index alone, so the same clip replays from its start.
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
		}else{
			

			if(camComAction == ComAction.Next){
				_textIndex++;
				// With 3 lines the index goes 0, 1, 2, 3 and then back to 0, where index 3 is the
				// custom text slot.
				if(_textIndex > textLines.Length){
					_textIndex = 0;
				}
			}else if(camComAction == ComAction.Previous){
				_textIndex--;
				if(_textIndex < 0){
					_textIndex = textLines.Length;
				}
			}
			// Cancels a pending delayed reveal so that a quick key press cannot show an older
			// line.
			if(textCoroutine != null)StopCoroutine(textCoroutine);
			string lineText = "??";
			if(_textIndex >= textLines.Length){
				lineText = customCommercialText;
			}else{
				lineText = textLines[_textIndex];
			}
			textCoroutine = StartCoroutine(TextRoutine(lineText));
		}
	}

	IEnumerator TextRoutine(string newText){
		textMesh.text = string.Empty;
		textMesh.Rebuild();
		yield return new WaitForSeconds(_textDelay);
		textMesh.text = newText;
		textMesh.Rebuild();
	}

	void OnDestroy(){
		GameConsole.RemoveCallback("comm_text");
	}
}
