// Stand-in for the engine's RPC attribute that the Photon networking plug-in looks for: marks methods a PhotonView may call by name
using System;

namespace UnityEngine {
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute {
	}
}
