// Stands in for the fog-of-war plug-in's camera effect, which only draws the fog: nothing here.
using UnityEngine;

[StandIn]
public class FOWEffect : MonoBehaviour {
}
