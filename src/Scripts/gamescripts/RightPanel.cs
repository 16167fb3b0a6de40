/*
 * Sets panelPress, the held state of a right-side press that PlayerController reads. Under
 * TOUCHSMART with a run stick it mirrors the joystick's run flag. Otherwise touch and arrow input
 * set it through pointer events, and other inputs use key binding 9. disableOnNoMana forces
 * panelPress false until that source is released.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RightPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public bool panelPress, disableOnNoMana;

	UltimateJoystick UJ;
    public static RightPanel Instance;

    UnityEngine.UI.Image image;

    void Awake()
    {
        Instance = this;
    }

    void Start ()
	{
		UJ = UltimateJoystick.GetUltimateJoystick ("Movement");
        image = GetComponent<UnityEngine.UI.Image>();
    }
	
	void Update ()
	{
		if (GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART && UJ && UJ.stickRun)
		{
			// Releasing the run stick clears the latch.
			if (disableOnNoMana && !UJ.run)
				disableOnNoMana = false;

			panelPress = UJ.run;
		}
		else if (GameManager.Instance && (GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART || GameManager.Instance.inputType == GameManager.InputTypes.ARROWS))
        {
            // The panel image is shown for touch and arrow input and hidden otherwise.
            if(!image.enabled)
                image.enabled = true;
        }
		else
		{
			// The latch clears on the frame the binding is released.
			if(disableOnNoMana && KeyBinding.GetButtonUp(9))
				disableOnNoMana = false;

            panelPress = KeyBinding.GetButton(9);

            if(image.enabled)
                image.enabled = false;
        }

		if (disableOnNoMana)
			panelPress = false;
		
		// Retries the lookup every frame until the joystick exists.
		if(!UJ)
			UJ = UltimateJoystick.GetUltimateJoystick ("Movement");
	}
	public void OnPointerDown(PointerEventData eventData)
	{
		// Pointer presses count in ARROWS mode, or in TOUCHSMART when the run stick isn't driving
		// the state.
		if ((GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART) && !UJ.stickRun || (GameManager.Instance.inputType == GameManager.InputTypes.ARROWS))
		{
			panelPress = true;
		}
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		if ((GameManager.Instance && GameManager.Instance.inputType == GameManager.InputTypes.TOUCHSMART) && !UJ.stickRun || (GameManager.Instance.inputType == GameManager.InputTypes.ARROWS))
		{
			disableOnNoMana = false;
			panelPress = false;
		}
	}
}
