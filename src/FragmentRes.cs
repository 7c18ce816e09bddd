/*
 * Pairs a mesh with the materials used to draw it.
 */
using UnityEngine;

class FragmentRes {
    
	public Mesh mesh;
	public Material[] materials;
}
