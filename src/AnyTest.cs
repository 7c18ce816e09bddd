/*
 * A MonoBehaviour holding assorted test routines: snapping its position through DataUtil, loading
 * a scene asynchronously, breaking an animated skinned mesh into fragments, decrypting a result
 * string and drawing a GUI arrow between two transforms. Awake sets moveSpeed to 2, replacing the
 * inspector default of 10, and Start returns at once.
 */
using UnityEngine;
using System.Collections;


public class AnyTest : MonoBehaviour {


    public Transform target;
    public Transform target2;

    private Camera ca;

    public float moveSpeed = 10;
    private LineRenderer line;

    private int terrainMask;

    public int[] pro;

    public Transform startPoint;
    public Transform endPoint;

    private int[] zzzzz;

    public virtual void ShowTest() {
	}

    public Transform s;
    public Transform e;
    private void ResetPos() {
        transform.position = DataUtil.GetSuitablePos(transform.position);
	}

    private AsyncOperation async;
    public  SmoothMoves.BoneAnimation _anim;

    private IEnumerator LoadScene(string _name) {

        // The coroutine yields the AsyncOperation, so it resumes only after the level finishes
        // loading; async keeps the handle to it.
        async = Application.LoadLevelAsync(_name);

        yield return async;
    }
    void FixedUpdate() {
    }

    void TestEXP() {


        // Bakes the current pose of the SkinnedMeshRenderer on _anim's object into a new Mesh. It
        // then hands the mesh, its materials and the pose to FragmentManager before destroying
        // this GameObject.
        SkinnedMeshRenderer lol = _anim.GetComponent<SkinnedMeshRenderer>();

        Mesh mesh = new Mesh();
        lol.BakeMesh(mesh);
        FragmentManager.instance.BreakIntoFragment( mesh, lol.materials, _anim.transform.position, _anim.transform.rotation);

        Destroy(gameObject);
    }

	void Start () 
    {


        return;

        
	}

    void SynSuccess(string result) {
        result = Util.PassportDecrypt(result, GameController.KEY.profileKey);
        Debug.Log("result :  "+result);
    }

    void Draw() {
        GameObject arrowPrefab = (GameObject)Resources.Load("Prefab/Others/Arrow");
        MyArrowComponent arrow = ((GameObject)Instantiate(arrowPrefab)).GetComponent<MyArrowComponent>();
        arrow.gameObject.layer = LayerManager.GUI_Layer;
        // The arrow runs from s to e, is drawn on the GUI layer and is parented to this transform.
        ArrowData arrowData = new ArrowData(s.position, e.position, ArrowType.MarchArrow);
        arrow.DrawUIArrow(arrowData,FaceAxis.XY);
        arrow.transform.parent = transform;
    }

    void Awake() {
        moveSpeed = 2.0f;
    } 
}
