/*
 * Shrinks a SysFontText to fit maxWidth; fitting runs on start and on the global TextChanged
 * message while the component is enabled. Each TextChanged restores the font size read in Awake
 * and restarts the fitting coroutine.
 */
using UnityEngine;
using System.Collections;

public class UpdateTextsize : MonoBehaviour 
{
	#region Variables
	SysFontText text;
	public float maxWidth;
	int fontSize;
	public bool updateInStart = true;
	#endregion
	
	void Awake()
	{
		text = GetComponent<SysFontText>();
		fontSize = text.FontSize;
	}
	
	void OnDestroy()
	{
		
	}
	
	void OnEnable()
	{
		Messenger.AddListener("TextChanged", TextChanged);
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("TextChanged", TextChanged);
	}
	
	void Start()
	{
		if(updateInStart)
		{
			TextChanged();
		}
	}
	
	#region Methods
	public void TextChanged()
	{
		text.FontSize = fontSize;
		text.UpdateScale();
        // Cancels any fitting pass still running so it cannot shrink the freshly reset size.
        StopAllCoroutines();
        StartCoroutine(UpdateSize());
    }
	#endregion
	
	#region Index
	IEnumerator UpdateSize()
	{
		// Waits for two frame ends so the pixel width reflects the new font size before it is
		// measured.
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
        if(text.TextWidthPixels > maxWidth)
        {
            // The text stays hidden while too wide and is lowered by 2 per pass; it becomes
            // visible only once it fits.
            renderer.enabled = false;
            text.FontSize -= 2;
            text.UpdateScale();
            StartCoroutine(UpdateSize());
        }else {
            renderer.enabled = true;
        }
    }
	#endregion
}
