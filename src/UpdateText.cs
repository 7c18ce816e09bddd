/*
 * Copies the SpriteText's text into the SysFontText each frame whenever the two differ.
 */
using UnityEngine;

public class UpdateText : MonoBehaviour 
{
    public SpriteText text1;
    public SysFontText text2;

    void Update()
    {
        if(text1.Text != text2.Text)
        {
            text2.Text = text1.Text;
        }
    }
}
