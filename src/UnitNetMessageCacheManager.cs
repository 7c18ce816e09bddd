/*
 * A lazily created singleton holds two deferred-message lists. Per-unit messages wait there until
 * their unit exists, and unit-creation messages wait until the battle scene starts. Replay looks
 * up a public NetworkManager_F method by the stored name through reflection and invokes it with
 * the stored message as its single string argument. Per-unit replay preserves arrival order and
 * removes only the entries whose id matches. Creation replay runs everything in order and then
 * empties its list. Both lists are emptied on GameEndEvent, so nothing cached in one match reaches
 * the next.
 */
using System.Collections.Generic;
using System.Reflection;

public struct UnitMessageData {
	public string _id;
	public string _method;
	public string _message;
	public float _timeStamp;

	public UnitMessageData(string _id,string _method,string _message,float _timeStamp) {
		this._id = _id;
		this._method = _method;
		this._message = _message;
		this._timeStamp = _timeStamp;
	}
}

public struct UnitCreateMessageData {
	public string rpcMethod;
	public string messageContent;

	public UnitCreateMessageData(string rpcMethod,string messageContent) {
		this.rpcMethod = rpcMethod;
		this.messageContent = messageContent;
	}
}

/// <summary>
/// 缓存的Key值是: _unit.gameObject.name;(如 Clone(Clone)_02;)
/// </summary>
public class UnitNetMessageCacheManager {
	private List<UnitMessageData> unitMessageList;
	private List<UnitCreateMessageData> unitCreateMessageList;

	private UnitNetMessageCacheManager() {
		unitMessageList = new List<UnitMessageData>();
		unitCreateMessageList = new List<UnitCreateMessageData>();

		// The singleton never unsubscribes, so it keeps reacting to GameEndEvent for the lifetime
		// of the process.
		Messenger.AddListener("GameEndEvent",ClearCache);
	}

	private static UnitNetMessageCacheManager _inst = null;
	public static UnitNetMessageCacheManager Instance {
		get {
			if( _inst == null ) {
				_inst = new UnitNetMessageCacheManager();
			}
			return _inst;
		}
	}

	public void CacheUnitMessage(string _unitID,string _method,string _message,float _timeStamp) {
		UnitMessageData messageData = new UnitMessageData(_unitID,_method,_message,_timeStamp);
		unitMessageList.Add(messageData);
	}

	public void ReadUnitMessageCache(string _unitID) {
		NetworkManager_F _netMgr = NetworkManager_F.Instance;
		int i = 0;
		// RemoveAt shifts later entries down one place, so i advances only when nothing was
		// removed. For example, with ids [A,B,A] and A requested, it invokes index 0, then skips
		// B, then invokes the second A.
		while( i < unitMessageList.Count ) {
			UnitMessageData _data = unitMessageList[i];
			if( _data._id == _unitID ) {
				// GetMethod returns null when no public method has that name, and Invoke then
				// throws NullReferenceException. Overloads sharing the name make GetMethod throw
				// AmbiguousMatchException instead.
				MethodInfo info = _netMgr.GetType().GetMethod(_data._method);
				info.Invoke(_netMgr,new object[] { _data._message });
				unitMessageList.RemoveAt(i);

			} else {
				i++;
			}
		}
	}

	public void CacheUnitCreateMessage(string _rpcMethod,string _messageContent) {
		UnitCreateMessageData messageData = new UnitCreateMessageData(_rpcMethod,_messageContent);
		unitCreateMessageList.Add(messageData);
	}

	public void ReadAllCreateMessageAfterEnterBattleScene() {
		NetworkManager_F _netMgr = NetworkManager_F.Instance;
		foreach(UnitCreateMessageData item in unitCreateMessageList)
		{
			MethodInfo info = _netMgr.GetType().GetMethod(item.rpcMethod);
			info.Invoke(_netMgr,new object[] { item.messageContent });
		}
		// Cleared after the loop, so each cached creation message is invoked exactly once per
		// scene entry.
		unitCreateMessageList.Clear();
	}

	void ClearCache() {
		unitMessageList.Clear();
		unitCreateMessageList.Clear();
	}
}
