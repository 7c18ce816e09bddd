/*
 * Shows a fort with its country flag. On death it swaps to the wrecked body, throws fragments and
 * shakes the camera, then ends the death state three seconds later.
 */
using UnityEngine;

public class Fort : DefenseUnit
{
	public GameObject normalBody;
	public GameObject destroyBody;
    public SHFlagManager sfm;
	
	protected override void Start ()
	{
		base.Start ();
		normalBody.SetActive(true);
		destroyBody.SetActive(false);
		
            // The fort is pushed 20 units along z after base setup.
            transform.position = transform.position + new Vector3(0, 0, 20);

        sfm.ShowRightNow(DataUtil.GetCountryFromUnitCode(unitCode));
	}
	
	public override void StartDie ()
	{
		PreEnterDie();
		
		normalBody.SetActive(false);
		destroyBody.SetActive(true);
		destroyBody.transform.parent = null;
		
		UnitsAudioHelper.PlayClip(unitCode,_transform.position,SoundType.expl);
		Vector3 temPos=_transform.position;
		temPos.z=0;
		FragmentManager.instance.BreakFragment(unitCode,temPos,_transform.rotation);
		// There are three fragment bursts: one at the fort's centre with z cleared, and one each
		// 50 units above and below it.
		FragmentManager.instance.BreakFragment(unitCode,temPos+Vector3.up*50,Quaternion.identity);
		FragmentManager.instance.BreakFragment(unitCode,temPos+Vector3.up*-50,Quaternion.identity);
		
		InGameCameraControl.Inst.ShakeCamera(10, 0.4f);
		float cd=3;
		// EndDie runs by name after 3 seconds.
		Invoke("EndDie", cd);
        sfm.Up();

        
	}
	
	public override void DieProgress()
	{
	}

    public override void EndDie()
	{
        PreExitDie();
	}

}
