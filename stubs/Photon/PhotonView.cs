// Stand-in for the Photon networking plug-in: the view that names an object on the network and carries its RPCs (offline; every view is the local player's)
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour {
	internal static int lastViewID;
	int id;

	public Component observed { get; set; }

	public ViewSynchronization synchronization { get; set; }

	public int viewID {
		get {
			if (id == 0)
				id = ++lastViewID;
			return id;
		}
		set { id = value; }
	}

	internal static int NewViewID() {
		return ++lastViewID;
	}

	// Nobody else joins, so the local player owns every view.
	public bool isMine { get { return true; } }

	// Runs the [RPC] methods of this object's behaviours at once when the target includes the local player; nobody else receives it.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters) {
		if (PhotonNetwork.room == null) {
			Debug.LogWarning("Cannot send RPCs in Lobby! RPC dropped.");
			return;
		}
		bool toSelf = target == PhotonTargets.All || target == PhotonTargets.AllBuffered
			|| (target == PhotonTargets.MasterClient && PhotonNetwork.player.isMasterClient);
		if (!toSelf)
			return;
		if (parameters == null)
			parameters = new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>()) {
			foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (method.Name != methodName || !method.IsDefined(typeof(UnityEngine.RPC), true) || method.GetParameters().Length != parameters.Length)
					continue;
				found = true;
				try {
					method.Invoke(behaviour, parameters);
				} catch (TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [RPC] attribute taking " + parameters.Length + " argument(s)");
	}
}
