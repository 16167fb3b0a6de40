/*
 * Drives a tutorial dialogue box on the right or left side of the screen, plus a separate pop-up
 * hint and a pointing hand. ShowMessage stores a list of pages and plays the show animation. After
 * that, Confirm presses in Update, or outside calls to RequestMessage, step through the pages.
 * Each step plays a change animation, and ChangeTextCoroutine swaps the text a few frames later.
 * After the last page the box hides, ScriptManager.EndOfTutorial is called and the camera's
 * dialogue offset is cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialNew : MonoBehaviour {

	public string show = "tutorial_show", change = "tutorial_change", hide = "tutorial_hide";
	public string showLeft = "tutorial_showLeft", changeLeft = "tutorial_changeLeft", hideLeft = "tutorial_hideLeft";
	public Text tutorialText;
	public Text tutorialTextLeft;
	public Transform Hand;
	private ScriptManager Manager;
	private string[] strs;
	private Animation animator;
	private int index;
	private CameraController _cc;
	/// <summary>
	/// Finds the camera controller again if the cached reference is missing or destroyed.
	/// </summary>
	CameraController CC {
		get {
			if (!_cc) {
				_cc = FindObjectOfType<CameraController> ();
			}
			return _cc;
		}
		set {
			_cc = value;
		}
	}

	private bool right;
	private bool showed;

	void Awake () {
		animator = GetComponent<Animation> ();
		CC = FindObjectOfType<CameraController> ();
		Manager = FindObjectOfType<ScriptManager> ();
		// tutMessageText must be assigned in the inspector, because its Animator is fetched here.
		tutMessageAnim = tutMessageText.GetComponent<Animator> ();
	}

	bool canClose = true;

	/// <summary>
	/// An empty strs array shows nothing, but canClose is still stored at the end. When canClose is
	/// false, Confirm no longer advances the pages; only RequestMessage(true) can.
	/// </summary>
	public void ShowMessage (string[] strs, bool canClose = true, bool right = true) {
		if (strs.Length > 0) {
			showed = true;
			this.right = right;
			index = 0;
            // The hint appended below the text picks its key name from the input type, and "lang"
            // pref 0 selects the English text. A non-closable message shows a TAB or BACK hint
            // only on the right side, and only for PC or gamepad input.
            string a = "";

			if (canClose) {
				if (GameManager.Instance.inputType == GameManager.InputTypes.PC) {
					a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press E to continue- </color>" : "\n\n<color=white> -нажмите E чтобы продолжить- </color>";
				} else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
					a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press A to continue- </color>" : "\n\n<color=white> -нажмите A чтобы продолжить- </color>";
				} else {
					a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press to continue- </color>" : "\n\n<color=white> -нажмите чтобы продолжить- </color>";
				}
			} else {
				if (right) {
					if (GameManager.Instance.inputType == GameManager.InputTypes.PC) {
						a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press TAB to continue- </color>" : "\n\n<color=white> -нажмите TAB чтобы продолжить- </color>";
					} else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
						a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press BACK to continue- </color>" : "\n\n<color=white> -нажмите BACK чтобы продолжить- </color>";
					}
				}
			}
			if (right) {
				animator.Play (show);
				tutorialText.text = strs [index] + a;
			} else {
				print (showLeft);
                animator.Play(showLeft);
				tutorialTextLeft.text = strs [index] + a;
			}
			CC.dialogueOffset = true;
			this.strs = strs;
		}
		this.canClose = canClose;
	}

	public void ShowTutorialMessage (string s, float delay = 1.8f) {
		tutMessageText.text = s;
		// The text is set at once, but the ping-pong animation starts only after the delay, which
		// is 1.8 seconds by default.
		Invoke ("ShowTutorialMessageInvoke", delay);
	}

	void ShowTutorialMessageInvoke () {
		tutMessageAnim.SetBool ("pingPong", true);
	}

	public void HideTutorialMessage () {
		tutMessageAnim.SetBool ("pingPong", false);
	}

	public Text tutMessageText;
	private Animator tutMessageAnim;

	public void Update () {
		if (showed && KeyBinding.Instance.playerActions.Confirm.WasPressed) {
			RequestMessage ();
		}
	}

	/// <summary>
	/// showed goes false after each step, so further Confirm presses are ignored until
	/// ChangeTextCoroutine sets it back. For example, with three pages, the first two presses
	/// change the text and the third hides the box.
	/// </summary>
	public void RequestMessage (bool closeAnyway = false) {
		if (showed && (canClose || closeAnyway)) {
            
            index++;
			if (strs.Length > index) {
				animator.Play (right ? change : changeLeft);
				StartCoroutine (ChangeTextCoroutine ());
			} else {
					animator.Play (right ? hide : hideLeft);
				Manager.EndOfTutorial ();
				CC.dialogueOffset = false;
				}
			showed = false;
		}
	}

	/// <summary>
	/// Converts a position given on a 1280x800 reference layout to the current screen resolution.
	/// For example, x = 640 on a 1920-wide screen becomes 640 / 1280 * 1920 = 960.
	/// </summary>
	public void SetHandPosition (Vector2 position, Vector3 angle) {
		position.x /= 1280f;
		position.y /= 800f;
		position.x *= Screen.currentResolution.width;
		position.y *= Screen.currentResolution.height;
		Hand.GetComponent<RectTransform> ().localPosition = position;
		Hand.GetComponent<RectTransform> ().localEulerAngles = angle;
	}

	System.Collections.IEnumerator ChangeTextCoroutine () {
		
        // Waits ten frames so the change animation can play before the text is replaced.
        for (int i = 0; i < 10; i++) {
			yield return null;
		}

        showed = true;

        string a = "";
        
        if (canClose)
            {
                if (GameManager.Instance.inputType == GameManager.InputTypes.PC) {
                     a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press E to continue- </color>" : "\n\n<color=white> -нажмите E чтобы продолжить- </color>";
                } else if (GameManager.Instance.inputType == GameManager.InputTypes.GAMEPAD) {
                     a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press A to continue- </color>" : "\n\n<color=white> -нажмите A чтобы продолжить- </color>";
                } else {
                     a = FileBasedPrefs.GetInt ("lang", 0) == 0 ? "\n\n<color=white> -press to continue- </color>" : "\n\n<color=white> -нажмите чтобы продолжить- </color>";
                }

            }

        if (right) {
			// Pages after the first get a continue hint only when canClose is true, so no TAB or
			// BACK hint is repeated.
			tutorialText.text = strs [index] + (canClose ? a : "");
		} else {
			tutorialTextLeft.text = strs [index] + (canClose ? a : "");
		}
	}

}
