/*
 * Country-selection panel. OnBringIn activates, positions and shows it, and stores the caller's
 * callback. Each "TapCountryButton" message goes through OnChooseCountry, which passes the country
 * to that callback only if the country is open and the player either owns no countries or already
 * owns this one.
 */
using System;
using UnityEngine;

public class WelcomeChooseCountry : BasePanel
{
    /// <summary>
    /// Replaced on every OnBringIn. It may be null, in which case choices are ignored.
    /// </summary>
    private Action<Country> OnSwitchCountry;

	// Use this for initialization
	private void Awake () 
    {
        InitUIPanel();
        Messenger<Country>.AddListener("TapCountryButton", OnChooseCountry);
	}

    private void OnDestroy()
    {
        Messenger<Country>.RemoveListener("TapCountryButton",OnChooseCountry);
    }

    public void OnBringIn(Vector3 _tarPoint, Action<Country> _onSwitchCountry)
    {
        gameObject.SetActive(true);

        OnSwitchCountry = _onSwitchCountry;

        transform.position = _tarPoint;
        ((UIPanelBase)panel).BringIn();
    }

    public override void OnDismiss()
    {
        ((UIPanelBase)panel).Dismiss();
    }

    private void OnChooseCountry(Country _country)
    {
        if (!DataUtil.IsCountryOpen(_country)) return;
        // When the player owns no countries, any open country is accepted.
        if (GlobalStateKeeper.Instance.OwnedCounty.Count==0||GlobalStateKeeper.Instance.IsOwnedCountry(_country))
        {
            Country cachedCountry = _country;
            SwitchCountry(cachedCountry);
        }
    }

    private void SwitchCountry(Country _country)
    {
        if (OnSwitchCountry != null)
        {
            OnSwitchCountry(_country);
        }
    }
}
