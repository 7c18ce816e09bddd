/*
 * Logs Photon networking callbacks for connection, lobby, room and player events, with warnings
 * for failures and master client changes. ConnectToPhoton starts a connection only when none is
 * open or underway. LoadLevel passes a fixed scene name to LoadingUtil's shared instance. The
 * handlers share no state, and Photon calls each one by its method name.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class PhotonController:Photon.MonoBehaviour
{
    private void ConnectToPhoton()
    {
        // Both checks are needed so that ConnectUsingSettings is not called again while a
        // connection is live or still being set up.
        if (!PhotonNetwork.connected &&
            PhotonNetwork.connectionState != ConnectionState.Connecting)
        {
            // The string is the game version, and Photon keeps clients with different versions
            // apart.
            PhotonNetwork.ConnectUsingSettings("1.0");
        }
    }

    private void OnMasterClientSwitched(PhotonPlayer bla)
    { 
        Debug.LogWarning("OnMasterClientSwitched: " + bla);
    }

    private void OnPhotonCreateGameFailed()
    { 
        Debug.LogWarning("OnPhotonCreateGameFailed");
    }

    private void OnPhotonJoinGameFailed()
    { 
        Debug.LogWarning("OnPhotonJoinGameFailed");
    }

    private void OnPhotonRandomJoinFailed()
    {
        Debug.LogWarning("OnPhotonRandomJoinFailed");
    }

    private void OnJoinedLobby()
    { 
        Debug.Log("OnJoinedLobby"); 
    }

    private void OnLeftLobby()
    {
        Debug.Log("OnLeftLobby");
    }

    private void OnCreatedRoom()
    { 
        Debug.Log("OnCreatedRoom");
    }
    
    private void OnJoinedRoom()
    { 
        Debug.Log("OnJoinedRoom");
    }

    private void OnLeftRoom()
    {
        Debug.Log("OnLeftRoom");
    }
    
    private void OnConnectedToPhoton()
    { 
        Debug.Log("OnConnectedToPhoton");
    }

    private void OnDisconnectedFromPhoton()
    {
        Debug.Log("OnDisconnectedFromPhoton");
    }

    private void OnFailedToConnectToPhoton()
    {
        Debug.Log("OnFailedToConnectToPhoton");
    }
    
    private void OnReceivedRoomList()
    {
        Debug.Log("OnReceivedRoomList");
    }
    
    private void OnReceivedRoomListUpdate()
    { 
        Debug.Log("OnReceivedRoomListUpdate");
    }

    private void OnPhotonPlayerConnected(PhotonPlayer player)
    { 
        Debug.Log("OnPhotonPlayerConnected : " + player);
    }
   
    private void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Debug.Log("OnPhotonPlayerDisconnected : " + player);
    }
    
    /// <summary>
    /// Runs on an object created through PhotonNetwork.Instantiate, and info.photonView gives the
    /// new object's view.
    /// </summary>
    private void OnPhotonInstantiate(PhotonStream stream, PhotonMessageInfo info)
    {
        Debug.Log("OnPhotonInstantiate : " + info.photonView.viewID);
    }

    private void LoadLevel()
    {
        LoadingUtil._inst.LoadScene("0_Control_Level");
    }
}
