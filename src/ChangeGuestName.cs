/*
 * For an anonymous account still named "Guest", opens the change-name screen at startup once per
 * country. It sets the per-country "NameChanged" PlayerPrefs key and push.someOneAlreadyAutoShow
 * before opening, so later starts skip it.
 */
using UnityEngine;

public class ChangeGuestName : MonoBehaviour 
{
    public Push push;
    void Awake()
    {
        push = FindObjectOfType(typeof(Push)) as Push;
    }
    
	// Use this for initialization
	void Start () 
    {
        PopupChangeNamePanel();
	}
	

    void PopupChangeNamePanel()
    {
        if (
			  PersistentDataHelper.GetValue("AccountType") == "Anonymous"
			&& !PlayerPrefs.HasKey("NameChanged"+Player.Instance.Country) 
            && Player.Instance.UserAlias == "Guest") 
        {
            push.someOneAlreadyAutoShow = true;
            PlayerPrefs.SetInt("NameChanged"+Player.Instance.Country , 1);
            OutUIMgr.Instance.GotoChangeName();
        }
    }
}
