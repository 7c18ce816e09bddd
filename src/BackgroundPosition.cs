/*
 * Moves a sprite so its top edge meets the top of an orthographic camera's view, then adds offset.
 */
using UnityEngine;

/// <summary>
/// 用于将大背景置底摆放的脚本
/// </summary>
public class BackgroundPosition : MonoBehaviour {
    SimpleSprite sprite;

    public Camera UICamera;

    public Vector3 offset = Vector3.zero;

	// Use this for initialization
	void Start () {
        sprite = GetComponent<SimpleSprite>();
        float topY = UICamera.transform.position.y + UICamera.orthographicSize;
        // Example: camera y 0, size 5 and sprite height 4 give a center y of 3.
        float newY = topY - sprite.height / 2;
        
        Vector3 newPos = sprite.transform.position;
        newPos.y = newY;
        sprite.transform.position = newPos + offset;
    }
}
