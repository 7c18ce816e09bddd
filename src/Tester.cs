/*
 * Test harness. Start schedules TestNumberIncreaseEffect, which animates text from startNumber by
 * addNumber over time. The other methods spawn marker objects on an arc, build and log a mission
 * record, or look up and log a mission relation.
 */
using UnityEngine;
using System.Collections;


public class Tester : MonoBehaviour
{
    [SerializeField] int test = 0;
    public SpriteText text;
    public int startNumber;
    public int addNumber;
    public float time;
    public float radio = 100;

	// Use this for initialization
	void Start ()
	{
		// Invoke finds the method by its name string after 3 seconds, so renaming
		// TestNumberIncreaseEffect breaks this call.
		Invoke("TestNumberIncreaseEffect", 3);
	}

   	void Test_Syntex()
	{
  
	}
	
	void Test_RandomPos()
	{
		Vector3 selfPos = transform.position;
		
		for(int i = 0; i < 100; ++i)
		{
			Vector2 curPos = Random.insideUnitCircle;
			if(curPos.x < 0)
			{
				// Mirroring negative x and then normalizing puts every point on the right half of
				// a circle of radius radio around this object.
				curPos.x = -curPos.x;
			}
			
			curPos.Normalize();
			
			curPos *= radio;
			
			Vector3 newPos = selfPos;
			newPos.x += curPos.x;
			newPos.y += curPos.y;
			
			GameObject go = new GameObject();
			go.transform.position = newPos;
		}
	}
	
	void Test_CreateMissioRecord(){
        MissionRecord mr = new MissionRecord("1", new System.Collections.Hashtable());
        mr.SetMissionState(MissionStateType.Open);
        Debug.LogError(MiniJsonExtensions.toJson(mr.ToHashTable()));
	}
	
	void Test_MissionRelation(){
        MissionRelation mr = MissionRelation.GetMissionRelation(Country.USA, "3");
        Debug.LogError("MissionRelation : " + mr);
	}

    void TestNumberIncreaseEffect()
    {
        NumberIncreaseEffect.IncreaseToOnSpriteText(text, startNumber, addNumber, time, null, 0);
    }
}
