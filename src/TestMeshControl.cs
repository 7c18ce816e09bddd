/*
 * On Start, bakes this object's skinned mesh pose into a new Mesh. It passes the mesh, its
 * materials and the transform to FragmentManager, then destroys the GameObject.
 */
using UnityEngine;

public class TestMeshControl : MonoBehaviour
{

    // Use this for initialization
    void Start() {
        SkinnedMeshRenderer lol = this.GetComponent<SkinnedMeshRenderer>();


        Mesh mesh = new Mesh();
        lol.BakeMesh(mesh);
        FragmentManager.instance.BreakIntoFragment(mesh, lol.materials, transform.position, transform.rotation);

        Destroy(gameObject);
        
    }
}
