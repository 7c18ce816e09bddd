/*
 * Lays out a centred row of level stars: one empty frame per level, up to the number of empty
 * sprites available, with a filled star over each reached level. RefreshOnUpdate does the same
 * layout and also plays the StarEffect on the newest filled star. Both methods hide every sprite
 * first. They need at least one empty sprite and a filled sprite for every shown slot.
 */
using UnityEngine;
public class TechLevelProgress : MonoBehaviour
{
    public PackedSprite[] ps_empty;
    public PackedSprite[] ps_full;
    public void Refresh(int _totalLevel, int _curLevel)
    {
        foreach(PackedSprite ps in ps_empty)
        {
            ps.gameObject.SetActive(false);
        }
        foreach(PackedSprite ps in ps_full)
        {
            ps.gameObject.SetActive(false);
        }
        // Levels beyond the available sprites are clamped, so a max level of 8 with 5 sprites
        // shows 5 slots.
        if(_totalLevel > ps_empty.Length) { 
            _totalLevel = ps_empty.Length;
        }
        int count = _totalLevel;
        float itemWidth = ps_empty[0].width;
        Vector3 targetPosition = new Vector3(0, 0, -1);
        // The starting x centres the row on zero. Four slots of width 10 start at -15 and sit at
        // -15, -5, 5 and 15. Three slots start at -10 and sit at -10, 0 and 10. Every slot gets z
        // = -1.
        if(count % 2 == 0) {
            targetPosition.x = -count / 2 * itemWidth + itemWidth * 0.5f;
        } else {
            int temValue = (int)(count * 0.5f);
            targetPosition.x = -temValue * itemWidth;
        }
        for(int i = 0;i < count;i++)
        {
            ps_empty[i].transform.localPosition = targetPosition;
            targetPosition.x += itemWidth;
            ps_empty[i].gameObject.SetActive(true);
            if(i < _curLevel) {
                ps_full[i].gameObject.SetActive(true);
            }
        }
    }
    public void RefreshOnUpdate( int _totalLevel, int _curLevel)
    {
        foreach(PackedSprite ps in ps_empty)
        {
            ps.gameObject.SetActive(false);
        }
        foreach(PackedSprite ps in ps_full)
        {
            ps.gameObject.SetActive(false);
        }
        if(_totalLevel > ps_empty.Length) {
            _totalLevel = ps_empty.Length;
        }
        int count = _totalLevel;
        float itemWidth = ps_empty[0].width;
        Vector3 targetPosition = new Vector3(0, 0, -1);
        if(count % 2 == 0) {
            targetPosition.x = -count / 2 * itemWidth + itemWidth * 0.5f;
        } else {
            int temValue = (int)(count * 0.5f);
            targetPosition.x = -temValue * itemWidth;
        }
        for(int i = 0;i < count;i++)
        {
            ps_empty[i].transform.localPosition = targetPosition;
            targetPosition.x += itemWidth;
            ps_empty[i].gameObject.SetActive(true);
            if(i < _curLevel) {
                ps_full[i].gameObject.SetActive(true);
                // Only the highest reached level plays the effect; reaching level 3 animates the
                // third star.
                if(i == _curLevel - 1) {
                    StarEffect starEffect = ps_full[i].GetComponent<StarEffect>();
                    if(starEffect != null) {
                        starEffect.Play();
                    }
                }
            }
        }
    }
}
