/*
 * Shows a numeric badge: a count of zero or less hides the sprite and text together, though the
 * text is still updated.
 */
using UnityEngine;

public class AlertItem : MonoBehaviour {
    public PackedSprite mySpr;
    public SpriteText myText;

    public void Hide(bool isHide)
    {
        mySpr.Hide(isHide);
        myText.Hide(isHide);
    }

    public void SetUp(int num)
    {
        if(num <= 0)
        { 
            Hide(true);
        }
        else
            Hide(false);

        myText.Text = num.ToString();
    }
}
