/*
 * Raises a sprite by a constant for each resolution, found by matching the screen to the nearest
 * known resolution; a second table is used when isLoading is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BackgroundPositionY : MonoBehaviour {
    SimpleSprite sprite;

    /// <summary>
    /// Every resolution here must also be a key in dict and dict2, or the lookup in GetOffset
    /// throws.
    /// </summary>
    private List<Vector2> list = new List<Vector2>{ 
        new Vector2 (1280, 800), 
        new Vector2 (1280, 720), 
        new Vector2 (900, 540), 
        new Vector2 (800, 480),
        new Vector2 (1024, 600),
        new Vector2 (1920, 800),
        new Vector2 (1920, 1200),
        new Vector2 (2560, 1600)
    };

    //已知机型的offset
    private Dictionary<Vector2, float> dict = new Dictionary<Vector2, float> {
        { new Vector2 (1280,800), 24 },
        { new Vector2 (1280,720), 30 },
        { new Vector2 (900, 540), 30 },
        { new Vector2 (800, 480), 30 },
        { new Vector2 (1024, 600), 30 },
        { new Vector2 (1920, 800), 24 },
        { new Vector2 (1920, 1200), 30 },
        { new Vector2 (2560, 1600), 30 }
    };

    private Dictionary<Vector2, float> dict2 = new Dictionary<Vector2, float> {
        { new Vector2 (1280,800), 0 },
        { new Vector2 (1280,720), 7 },
        { new Vector2 (900, 540), 0 },
        { new Vector2 (800, 480), 7 },
        { new Vector2 (1024, 600), 8 },
        { new Vector2 (1920, 800), 7 },
        { new Vector2 (1920, 1200), 7 },
        { new Vector2 (2560, 1600), 7 }
    };

    /// <summary>
    /// Switches GetOffset from dict to dict2.
    /// </summary>
    public bool isLoading = false;

    void Start() {
        sprite = GetComponent<SimpleSprite>();
        Vector3 newPos = sprite.transform.position;
        newPos.y += GetOffset(Screen.width, Screen.height);
        sprite.transform.position = newPos;
    }

    /// <summary>
    /// Nearness is Euclidean distance. Example: 1366x768 is about 92 from 1280x800 and 98 from
    /// 1280x720, so it gets 24, or 0 while loading.
    /// </summary>
    private float GetOffset(float width, float heigh) {
        Vector2 screen = new Vector2(width, heigh);
        //最近分辨率
        Vector2 resolution = list.OrderBy(v => Vector2.Distance(screen, v)).FirstOrDefault();
        //常数
        if (isLoading) {
            return dict2[resolution];
        }
        return dict[resolution];
    }
}
