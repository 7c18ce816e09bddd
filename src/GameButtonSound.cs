/*
 * When sound is on, gives a shared AudioSource from the scene object "GameButtonSound" to this
 * object's button or radio button components to play.
 */
using UnityEngine;

public class GameButtonSound : MonoBehaviour 
{
    private UIButton button;
    private UIRadioBtn radioButton;
    private AudioSource sound;

    private void Awake() 
    {
        if (GlobalStateKeeper.Instance.IsSoundOn())
        {
            if (sound == null)
            {
                sound = GameObject.Find("GameButtonSound").GetComponent<AudioSource>();
            }
		    button = GetComponent<UIButton>();
            radioButton = GetComponent<UIRadioBtn>();
        }
	}

    private void Start()
    {
        // Runs after Awake, so the fields are set only when sound was already on there.
        if (GlobalStateKeeper.Instance.IsSoundOn())
        {
            if (button != null)
            {
                button.soundOnClick = sound;
            }
            if (radioButton != null)
            {
                radioButton.soundToPlay = sound;
            }
        }
    }
}
