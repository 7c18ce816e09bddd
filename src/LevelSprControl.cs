/*
 * Pulses the alpha of a sibling PackedSprite between 0 and 1 while a nonzero level is set, and
 * keeps it transparent at level 0. SetLevel and SetIsInFog are the outside controls; Update drives
 * the fade each frame through GetChangeA, which flips the isShowing direction at each end.
 */
using UnityEngine;
public class LevelSprControl : MonoBehaviour {
	Transform myTransform;
	PackedSprite ps;
	int level;
    bool isShowing;
    float changeSpeed=1;
	void Awake()
	{
		myTransform = transform;
		ps = myTransform.GetComponent<PackedSprite>();
	}
    void OnEnable()
    {
        if (GlobalStateKeeper.Instance.IsInState( GameState.IS_ONLINE_MODE))
        {
            // In online mode the object switches itself off as soon as it is enabled.
            gameObject.SetActive(false);
        }
        SetAlpha0();
    }
    void OnDisable()
    {
        SetAlpha0();
    }
    void Update()
    {
        if (level != 0)
        {
            // Higher levels pulse faster: level 2 gives 5 alpha per second, so one 0-to-1 sweep
            // takes 0.2 seconds.
            changeSpeed = level + 3;
            ps.SetColor(GetChangeA());
        }
        else
        {
            if (ps.color.a != 0)
            {
                Color temp = ps.color;
                temp.a = 0;
                ps.SetColor(temp);
            }
        }
    }
	Color GetChangeA()
	{
		float a= ps.color.a;
        Color tempColor = ps.color;
        if (isShowing)
        {
            a = Mathf.MoveTowards(a, 1f, Time.deltaTime * changeSpeed);
            if (a >= 1)
            {
                isShowing = false;
            }
        }
        else
        {
            a = Mathf.MoveTowards(a, 0f, Time.deltaTime * changeSpeed);
            if (a <= 0)
            {
                isShowing = true;
            }
        }
		tempColor.a = a;
		return tempColor;
	}
	public void SetLevel(int level)
	{
		this.level = level;
		if (level == 0)
		{
            SetAlpha0();
		}
	}
    void SetAlpha0()
    {
        if (ps != null)
        {
            Color tempColor = ps.color;
            tempColor.a = 0;
            ps.SetColor(tempColor);
            isShowing = false;
        }
    }
    public void SetIsInFog(bool isInFog)
    {
        // Hide is called only when the fog state differs.
        if (isInFog != ps.IsHidden())
        {
            ((SpriteBase)ps).Hide(isInFog);
        }
    }
	
}
