using UnityEngine;

/// <summary>
/// Flag of a fort or middle born point. Down plants the owner's flag by sliding it down the pole,
/// Up pulls it away when the owner is lost, ShowRightNow shows a flag with no slide. The flag
/// sprite holds one animation per country, named after the Country value ("USA", "DE", ...).
/// </summary>
public class SHFlagManager : MonoBehaviour
{
    public PackedSprite flag;

    /// <summary>
    /// How far above its resting place the flag starts and ends its slide, and how long a slide
    /// takes.
    /// </summary>
    public float slideHeight = 60f;
    public float slideTime = 0.5f;

    private Vector3 restPos;
    private bool isInit = false;
    private bool isShown = false;
    /// <summary>
    /// 1 while sliding down, -1 while sliding up, 0 when still.
    /// </summary>
    private int slideDir = 0;
    private float slideTimer;

    void Awake()
    {
        Init();
    }

    void Init()
    {
        if (isInit || flag == null)
        {
            return;
        }
        isInit = true;
        restPos = flag.transform.localPosition;
        // A point starts without an owner, so without a flag.
        if (!isShown)
        {
            flag.Hide(true);
        }
    }

    public void ShowRightNow(Country c)
    {
        Init();
        if (flag == null)
        {
            return;
        }
        slideDir = 0;
        isShown = true;
        SetCountry(c);
        flag.transform.localPosition = restPos;
        flag.Hide(false);
    }

    public void Down(Country c)
    {
        Init();
        if (flag == null)
        {
            return;
        }
        isShown = true;
        SetCountry(c);
        flag.transform.localPosition = restPos + Vector3.up * slideHeight;
        flag.Hide(false);
        slideDir = 1;
        slideTimer = 0;
    }

    public void Up()
    {
        Init();
        // A flag that is not shown has nothing to pull away.
        if (flag == null || !isShown)
        {
            return;
        }
        isShown = false;
        slideDir = -1;
        slideTimer = 0;
    }

    void SetCountry(Country c)
    {
        flag.PlayAnim(c.ToString());
    }

    void Update()
    {
        if (slideDir == 0)
        {
            return;
        }

        slideTimer += Time.deltaTime;
        float t = Mathf.Clamp01(slideTimer / slideTime);
        // Down goes from slideHeight to 0 above the rest place, Up from 0 to slideHeight.
        float height = slideDir > 0 ? (1 - t) * slideHeight : t * slideHeight;
        flag.transform.localPosition = restPos + Vector3.up * height;

        if (t >= 1)
        {
            if (slideDir < 0)
            {
                flag.Hide(true);
                flag.transform.localPosition = restPos;
            }
            slideDir = 0;
        }
    }
}
