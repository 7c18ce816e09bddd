/*
 * Restarts every listed particle system from a cleared state and returns the object to the pool
 * lastTime seconds later.
 */
using UnityEngine;

public class ExplosionParticlesControl : MonoBehaviour {

    public ParticleSystem[] particleSystems;

    public float lastTime = 1.0f;

    [HideInInspector]
	void Awake () {

    }

    public void End()
    {
        ObjectPoolManager.destroyPooled(gameObject);
    }
    public void Play()
    {
        Invoke("End", lastTime);

        foreach (var item in particleSystems)
        {
            item.Clear();
            item.Play();
        }

    }
}
