/*
 * Shrinks a SpriteText until it fits a maximum width. TextChanged restores the character size
 * captured in Awake. UpdateSize then lowers it by one per step, calling itself until TotalWidth is
 * no more than maxWidth.
 */
using UnityEngine;

public class UpdateSpriteTextSize : MonoBehaviour 
{
    #region Variables
    SpriteText text;
    float fontSize;
    public float maxWidth = 180f;
    public bool updateInStart = true;
    #endregion

    void Awake()
    {
        text = GetComponent<SpriteText>();
        fontSize = text.characterSize;
    }

    void OnDestroy()
    {

    }
	
    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    #region Methods
    public void TextChanged()
    {
        // Resetting first lets a shorter new text grow back to the original size before fitting.
        text.SetCharacterSize(fontSize);
        UpdateSize();
    }
    #endregion

    #region Index
    void UpdateSize()
    {
        float textWidth = text.TotalWidth;

        if (textWidth > maxWidth)
        {
            text.SetCharacterSize(text.characterSize - 1f);
            UpdateSize();
        }
    }
    #endregion
}
