/*
 * Scales a sprite uniformly so that its width equals its current height times the screen's
 * width-to-height ratio.
 */
using UnityEngine;

//让背景图填满整个屏幕，所以需要等比缩放
public class BackgroundSetting : MonoBehaviour {
    SimpleSprite sprite;

	// Use this for initialization
	void Awake () {
        sprite = GetComponent<SimpleSprite>();
        float newWidth = sprite.height * Screen.width / Screen.height;
        float rate = newWidth / sprite.width;
        sprite.SetSize(newWidth, sprite.height * rate);
    }
}
