/*
 * Runs a pooled effect's lifecycle: Init starts emission, stops it after two seconds and returns
 * the object to the pool after three.
 */
using UnityEngine;

/// <summary>
/// 特效自毁脚本
/// </summary>
public class SelfDestroyObj : MonoBehaviour {
    public ParticleEmitter em;
    
	void Start () {
	}

    public void Init() {
        if (em != null) {
            em.emit = true;
        }

        // Drops timers left from an earlier Init, so calling Init again restarts both countdowns.
        CancelInvoke();
        Invoke("SelfStop", 2);
        Invoke("SelfDestroy", 3);
    }

    void SelfStop() {
        if (em != null) {
            em.emit = false;
        }
        
    }
	
    /// <summary>
    /// 自爆
    /// </summary>
    void SelfDestroy() {
        ObjectPoolManager.destroyPooled(gameObject);
    }
}
