/*
 * Waits one frame, then moves this object to DataUtil.GetSuitablePos without moving its children.
 * It does this by detaching every child, repositioning, and reattaching them; setting a
 * Transform's parent keeps its world position.
 */
using UnityEngine;
using System.Collections;

public class PositionAdapter : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(AutoAdaptPosition());
	}

	private IEnumerator AutoAdaptPosition()
	{
		// Deferring one frame lets other Start methods run before the position is read.
		yield return null;
		int childCnt = transform.childCount;
		// Children are cached first, because DetachChildren empties the list GetChild reads.
		Transform[] childTrans = new Transform[childCnt];
		for (int i=0; i<childCnt; i++)
		{
			childTrans[i] = transform.GetChild(i);
		}
		transform.DetachChildren();
		transform.position = DataUtil.GetSuitablePos(transform.position);
		for (int i=0; i<childCnt; i++)
		{
			childTrans[i].parent = transform;
		}
	}
}
