/*
 * Each frame lays the active, shown, non-zero-width sprites out in a row centred on the local
 * origin, in array order, with a 3-unit gap before each one.
 */
using UnityEngine;

public class SortIcon : MonoBehaviour {

    public SpriteBase[] sps;
    private float sumWidth;//所有孩子的宽度
    private float intervalWidth = 3;


    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        Sort();
      
    }

    void Sort()
    {
        sumWidth = 0;
        
        for (int i = 0; i < sps.Length; i++ )
        {
            if(sps[i] != null && sps[i].gameObject.activeSelf)
            {
                if (!sps[i].IsHidden())
                {
                    if (sps[i].width != 0)
                    {
                        // Each counted sprite adds its width plus one gap.
                        sumWidth += sps[i].width + intervalWidth;
                    }
                }
                
            }
        }
        
        // E.g. widths 10 and 20 give sumWidth 36 and a start of -18; the first is centred at -10
        // and the second at 8, so the row spans -15 to 18.
        float posX = -sumWidth * 0.5f;
        float curPos = posX;
        
        for (int i = 0; i < sps.Length; i++)
        {
            if(sps[i] != null && sps[i].gameObject.activeSelf)
            {
                if (!sps[i].IsHidden())
                {
                    if (sps[i].width != 0)
                    {
                        float tempPos = curPos + sps[i].width * 0.5f  + intervalWidth;
                        sps[i].transform.localPosition =  new Vector3(tempPos, 0, 0);

                        curPos = tempPos + sps[i].width * 0.5f;
                    }
                }
            }

        }
    }
}
