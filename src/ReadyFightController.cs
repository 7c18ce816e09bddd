/*
 * Runs the pre-battle wait for the remote player and then destroys itself. Outside battle it only
 * removes itself after two seconds. In battle it waits 1.5 seconds, shows a waiting dialog if the
 * remote side is not ready, then checks once per frame. The loop ends when the remote is ready,
 * when a non-robot match loses its connection, or after 30 seconds; the last two cases force the
 * fight to start without the remote. A game-end event stops the coroutines and runs the same
 * teardown.
 */
using UnityEngine;
using System.Collections;

public class ReadyFightController : MonoBehaviour
{
    // parameter
    private const int MAX_WAIT_TIME = 30;

    // variable
    private float waitTime;

    void Awake()
    {
        Messenger.AddListener("GameEndEvent", OnGameEnd);
    }

    void Start()
    {
        if (GlobalStateKeeper.Instance.IsInState(GameState.IN_BATTLE))
        {
            StartCoroutine(_BringIn());
        }
        else
        {
            GameObject.Destroy(gameObject, 2f);
        }
        
    }

    void OnDestroy()
    {
		Messenger.RemoveListener("GameEndEvent", OnGameEnd);
    }

    private IEnumerator _BringIn()
    {
        yield return new WaitForSeconds(1.5f);  // bring in start screnn

        if (!GlobalStateKeeper.Instance.IsInState(GameState.REMOTE_READY_TO_FIGHT))
        {
            StartWaitingPanel();
        }

        StartCoroutine(_BringOut());
    }

    private void StartWaitingPanel()
    {
        GameUIMgr.Instance.PopWaitingDialog(0.5f, "WAIT FOR OPPONENT ...", 50);
    }

    private void CancelWaitingPanel()
    {
        GameUIMgr.Instance.DismissWaitingDialog();
    }

    private IEnumerator _BringOut()
    {
        while (!GlobalStateKeeper.Instance.IsInState(GameState.REMOTE_READY_TO_FIGHT))
        {
            // wait for remote player
            yield return null;
            // waitTime starts at zero and is never reset, so the 30 second limit counts from the
            // first frame of this loop.
            waitTime += Time.deltaTime;

            bool isRobot = GlobalStateKeeper.Instance.IsInState(GameState.ROBOT);
            bool isConnected = GlobalStateKeeper.Instance.IsConnected;
            if (!isRobot && !isConnected)
            {
                DisconnectWithRemote();
                break;
            }
            if (waitTime > MAX_WAIT_TIME)
            {
                DisconnectWithRemote();
                break;
            }
        }

        OnBringOut();
    }

    /// <summary>
    /// Closes the Photon room to new joins, starts the fight locally and marks the remote as
    /// disconnected.
    /// </summary>
    private void DisconnectWithRemote()
    {
        if(PhotonNetwork.room != null)
            PhotonNetwork.room.open = false;

        FightingManager.Inst.StartFight();
        RemotePlayerManager.Inst.SetRemoteConnect(false);
    }
    
    private void OnBringOut()
    {
        // bring out wait object
        CancelWaitingPanel();
        GameObject.Destroy(gameObject, 2f);
    }

    void OnGameEnd()
    {
        StopAllCoroutines();
        OnBringOut();
    }
}
