/*
 * Holds the game's build version, site links and server endpoints as a ScriptableObject asset.
 * Every endpoint property builds its address on each read by appending a script name to host_url,
 * so all of them follow whatever base SetAppConfig or the asset last set. gate_url is the
 * exception: it is stored rather than computed, and only SetAppConfig refreshes it.
 */
using UnityEngine;

public class AppConfig : ScriptableObject {
	public string current_game_build_version = "v1.0";
	public string url_dravinix = "http://www.studio.example";
	public string url_contract = "mail:hello@studio.example";
	
	/// <summary>
	/// The integer values matter wherever an option is stored or cast; SetAppConfig maps each one
	/// to a preset base address.
	/// </summary>
	public enum HostingOption : int {
		LocalHost = 0,
		LocalNetwork = 1,
		Online = 2,
	}
	public Platform platform;
	public string host_url;
	public string gate_url;
	public string test_url;
	
	/// <summary>
	/// This and the other url_ properties are read-only and recomputed on every read. host_url must
	/// end with a slash, as every preset in SetAppConfig does, or the script name is glued onto the
	/// last path segment. A null host_url yields just the script name, because C# string
	/// concatenation treats null as empty.
	/// </summary>
	public string url_version {
		get { return host_url + "checkVersion.php"; }
	}
	public string url_country {
        get { return host_url + "country.php"; }
	}
	public string url_user_data_upload{
        get { return host_url + "data_upload.php"; }
	}
    public string url_user_data_download {
        get { return host_url + "data_download.php"; }
    }
    public string url_user_data_sync {
        get { return host_url + "data_sync.php"; }
    }
    public string url_army_expand
    {
        get { return host_url + "data_army_expand.php"; }
    }
    public string url_army_repair
    {
        get { return host_url + "data_army_repair.php"; }
    }
    public string url_upgrade
    {
        get { return host_url + "redirect.php"; }
    }
    public string url_information
    {
        get { return host_url + "information.php"; }
    }
    public string url_leaderboard
    {
        get { return host_url + "leaderboard.php"; }
    }
    public string url_super_upgrade
    {
        get { return host_url + "data_super_upgrade.php"; }
    }
    public string url_tech_upgrade
    {
        get { return host_url + "data_tech_upgrade.php"; }
    }
    public string url_item_buy
    {
        get { return host_url + "data_item_buy.php"; }
    }
    public string url_missionResult_update
    {
        get { return host_url + "data_missionResult_update.php"; }
    }
    public string url_data_item_update
    {
        get { return host_url + "data_item_update.php"; }
    }
    public string url_data_camp_upgrade
    {
        get { return host_url + "data_camp_upgrade.php"; }
    }
    public string url_sleep_records_search
    {
        get { return host_url + "sleep_records.php"; }
    }

    /// <summary>
    /// Clears host_url first, then always assigns one of three preset bases. An undefined value
    /// such as (HostingOption)7 falls to the default branch and gets the online base.
    /// </summary>
    public void SetAppConfig(HostingOption hostType) {
        string online_url = "http://service.studio.example/RTT2D/";
        string local_host_url = "http://localhost/RTT2D/";
        string local_network_url = "http://192.168.0.231/RTT2D/";
        
        host_url = null;
        
        switch (hostType) {
            case HostingOption.LocalHost:
                host_url = local_host_url;
                break;
            case HostingOption.LocalNetwork:
                host_url = local_network_url;
                break;
            case HostingOption.Online:
                host_url = online_url;
                break;
            default:
                host_url = online_url;
                break;
        }
        
        // Stored once from the base just chosen. A later direct edit to host_url does not update
        // it, whereas the computed url_ properties do follow such an edit.
        gate_url = host_url + "gate.php";
    }
}
