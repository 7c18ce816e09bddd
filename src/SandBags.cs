/*
 * When an armor-category unit whose code contains "T4", "U1" or "U2" enters this object's trigger,
 * the sandbag plays a roadblock sound, spawns a sandbag explosion effect and destroys its own
 * GameObject.
 */
using UnityEngine;

public class SandBags : MonoBehaviour
{

	public SandBags()
	{
	}

	private void OnTriggerEnter(Collider other)
	{
        BasicUnit basicUnit = other.GetComponent<BasicUnit>();
        if (basicUnit != null && basicUnit.Category == ArmyCategory.ARMOR)
        {
            if (basicUnit.UnitCode.Contains("T4") || basicUnit.UnitCode.Contains("U1") || basicUnit.UnitCode.Contains("U2"))
            {
                SelfDestroy();
            }
        }
	}

    private void SelfDestroy()
    {
        UnitsAudioHelper.PlayClip("roadblock", transform.position, SoundType.expl);
        ExplosionManager.instance.MakeExpEffect(ExplosionType.SANDBAG, this.transform.position, Quaternion.identity);
        // Destroy is called outright here, unlike projectiles, which go back to the object pool.
        Destroy(base.gameObject);
    }
}
