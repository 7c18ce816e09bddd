using UnityEngine;

/// <summary>
/// Pooled hand grenade thrown by Fragger. It is a light curved shell: BigBullet2D carries it on its
/// arc to the aim point and deals the area damage there; the prefab gives the grenade its look.
/// </summary>
public class Grenade : BigBullet2D
{
    /// <summary>
    /// Throw speeds used when the prefab sets none: slower and higher than a shell.
    /// </summary>
    private const float THROW_SPEED = 300f;
    private const float THROW_SPEED_Y = 400f;

    void Awake()
    {
        if (speedOri == 0)
        {
            speedOri = THROW_SPEED;
        }
        if (speedYOri == 0)
        {
            speedYOri = THROW_SPEED_Y;
        }
    }
}
