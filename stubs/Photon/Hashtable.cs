// Stand-in for the Photon networking plug-in's property table: a plain hashtable (a missing key reads as null)
namespace ExitGames.Client.Photon {
	public class Hashtable : System.Collections.Hashtable {
	}
}
