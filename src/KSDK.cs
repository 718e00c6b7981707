/*
 * Opens the help-desk page in the system browser with player, account and device details packed
 * into one Base64 query value. The values come from the login state, the globalinfo data store,
 * player info, build settings and the platform device info.
 */
using UnityEngine;
using FC;
using FC.DS;

using PrivetorLab;
using PrivetorLab.Core;
using System.Text;
using System;

public class KSDK
{
    public static void OpenSaleForce()
    {
        DeviceInfo deviceInfo = KPlatform.getDeviceInfo();

        string url_head = "http://helpdesk.example/?data=";

        // Looked up by name; dateJoined, lifeTimeSpent, lastPurchase, lastLogin and countryCode
        // are read from it below.
        DataStore ds = Facade.Instance.dataStoreManager.GetDataStore("globalinfo");

        string naid = GameStateLogin.naid;
        string uid = GameStateLogin.uid;
        // Holds the system language despite its name and is sent as the language field, while the
        // device_model field takes SystemInfo.deviceModel.
        string device_model = deviceInfo.systemLanguage;
        string playerName = PlayerInfoUtil.GetValueByKey("name");
        string dateJoined = ds.GetValue<string>("dateJoined");
        string lifeTimeSpent = ds.GetValue<string>("lifeTimeSpent");

        string release = SSBuild.gameVersion;
        string shard = GameStateLogin.world;
        string lastPurchase = ds.GetValue<string>("lastPurchase");
        string device_id = deviceInfo.mobileId;
        string lastLogin = ds.GetValue<string>("lastLogin");
        string countryCode = ds.GetValue<string>("countryCode");

        string appID = @"192";
        string appShort = @"lotr_192";


        // Each pair ends with '&' except the final carrier pair; values are inserted as they are,
        // player_id is always empty, and the game id, short name and network fields are fixed.
        string queryParams = string.Format("game_id={0}&", appID) +
                                    string.Format("naid={0}&", naid) +
                                        string.Format("user_id={0}&", uid) +
                                        string.Format("device_model={0}&", SystemInfo.deviceModel) +
                                        string.Format("device_id={0}&", device_id) +
                                        string.Format("language={0}&", device_model) +
                                        string.Format("player_name={0}&", playerName) +
                                        string.Format("game_short={0}&", appShort) +
                                        string.Format("game_network_name={0}&", "iphone") +
                                        string.Format("game_network_id={0}&", 2) +
                                        string.Format("date_joined={0}&", dateJoined) +
                                        string.Format("lifetime_spend={0}&", lifeTimeSpent) +
                                        string.Format("release={0}&", release) +
                                        string.Format("player_id={0}&", string.Empty) +
                                        string.Format("shard={0}&", shard) +
                                        string.Format("os_system={0}&", deviceInfo.osName) +
                                        string.Format("os_version={0}&", deviceInfo.osVersion) +
                                        string.Format("last_purchase_date={0}&", lastPurchase) +
                                        string.Format("last_login_date={0}&", lastLogin) +
                                        string.Format("geo_ip={0}&", countryCode) +
                                        string.Format("carrier={0}", deviceInfo.carrierName);

        // The whole query string is UTF-8 encoded and then Base64 encoded, so it travels as the
        // single data value appended to url_head.
        byte[] encodedQueryParams = Encoding.UTF8.GetBytes(queryParams);
        string encodedString = Convert.ToBase64String(encodedQueryParams);

        Application.OpenURL(url_head + encodedString);
    }

}
