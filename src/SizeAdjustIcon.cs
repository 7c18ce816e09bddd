/*
 * Grows or shrinks a square sprite between 0 and its starting width whenever it is on screen,
 * following needMaxSize, and hides it entirely while needHide is set.
 */
using UnityEngine;

public class SizeAdjustIcon : MonoBehaviour {

    public PackedSprite ps;
    private float orgWidth;
    public bool needHide;
    public bool needMaxSize;
    private float changeTime = 0.2f;//改变大小需要的时间
    private float speed;
    private bool isVisible;
    private float currentSize;
    void Awake()
    {
        ps = GetComponent<PackedSprite>();
        orgWidth = ps.width;
        // The full change takes changeTime; e.g. width 40 gives 200 units per second, about 3.3
        // per frame at 60 fps.
        speed = orgWidth / changeTime;
    }
    void OnBecameVisible()
    {
        isVisible = true;
        
        // Coming into view restarts from zero, so a needMaxSize icon grows in each time it
        // appears.
        ps.SetSize(0, 0);
        
    }

    void OnBecameInvisible()
    {
        isVisible = false;

    }
    
	
	void Update ()
    {

        if (needHide != ps.IsHidden())
        {
            ps.Hide(needHide);
        }
        
        if (!needHide)
            Resize();
	}

    void Resize()
    {
        if (!isVisible)
        {
            return;
        }

        // Width alone is read, and the same value is used for height.
        currentSize = ps.width;
        bool needResize = false;
        if (needMaxSize)
        {
            if(currentSize != orgWidth)
            {
                currentSize = Mathf.MoveTowards(currentSize, orgWidth, speed * Time.deltaTime);
                needResize = true;
            }
        }
        else
        {
            if(currentSize != 0)
            {
                currentSize = Mathf.MoveTowards(currentSize, 0, speed * Time.deltaTime);
                needResize = true;
            }
        }

        if (needResize)
        {
            ps.SetSize(currentSize, currentSize);
       }
    }
}
