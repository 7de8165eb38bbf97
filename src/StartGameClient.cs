/*
 * Finds a game server for the client and connects to it. Normally it posts to the regions
 * endpoint, checks the app version and server config in the GetRegions reply, pings each region in
 * turn, then posts the fastest region to that region's client API and connects to the address,
 * port and session id in that reply. On IPv6 networks it skips all of this and connects straight
 * to a fixed address. Every request goes through SendHttpPost and WaitForRequest, replies are
 * dispatched by their Type field, and each failure shown here ends in a message box.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class StartGameClient : MonoBehaviour
{
    private JArray regions;
    private bool isVersionMatch;
    private bool isUpdating;

    public string getRegionsApiEndPoint = "https://regions-api.example/regions";
    public string ipv6ServerAddress = "203.0.113.10";

    /// <summary>
    /// Keyed by ping time; a region whose time equals an earlier one is dropped, so the dictionary
    /// holds at most one region per distinct time.
    /// </summary>
    private Dictionary<int, KeyValuePair<string, string>> pingTimes = new Dictionary<int, KeyValuePair<string, string>>();
    private WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

    /// <summary>
    /// JSON field names and type values used in requests and replies.
    /// </summary>
    private readonly string contentType = "Content-Type";
    private readonly string applicationJson = "application/json";
    private readonly string error = "Error";
    private readonly string typeString = "Type";
    private readonly string unknown = "Unknown";
    private readonly string getRegions = "GetRegions";
    private readonly string gameLiftClient = "GameLiftClient";
    private readonly string regionString = "Region";
    private readonly string regionsString = "Regions";
    private readonly string endPointString = "EndPoint";
    private readonly string ipAddress = "IpAddress";
    private readonly string port = "Port";
    private readonly string playerSessionId = "PlayerSessionId";
    private readonly string clientAPI = "ClientAPI";

    public void StartConnection(string nickName)
    {
        MyNetworkManager.instance.nickName = nickName;

        // On IPv6-only networks the region lookup and pinging are skipped, and the client connects
        // to ipv6ServerAddress once the notice box is accepted.
        if (Util.Check.IsIPv6Network())
        {
            Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, StringConstants.GetUserString("IPV6Notice"), () => { StartAsIPV6(); }, null, string.Empty);
        }
        else
        {
            SendHttpPost(getRegionsApiEndPoint, new JObject());
        }
    }

    private void StartAsIPV6()
    {
        MyNetworkManager.instance.networkAddress = ipv6ServerAddress;
        // Unity's integer Random.Range excludes its upper bound, so the port is 7777 or 7778.
        MyNetworkManager.instance.networkPort = Random.Range(7777,7779);
        // No reply supplies a session id on this path, so a random non-negative number is used as
        // text.
        MyNetworkManager.instance.playerSessionId = Random.Range(0, int.MaxValue).ToString();
        MyNetworkManager.instance.StartClient(null, Util.Get.NetworkConnectionConfig());
    }

    public WWW SendHttpPost(string url, JObject paramJson)
    {
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add(contentType, applicationJson);

        byte[] postParamBytes = System.Text.Encoding.UTF8.GetBytes(paramJson.ToString());

        WWW www = new WWW(url, postParamBytes, header);
        // The request runs in a coroutine; results reach the rest of the class only through the
        // success and failure handlers.
        StartCoroutine(WaitForRequest(www));

        return www;
    }

    private IEnumerator WaitForRequest(WWW www)
    {
        yield return www;

        // A transport error is reported with type Unknown; a reply carrying an Error field is a
        // server-side failure reported with the reply's own Type.
        if (www.error == null)
        {
            JObject resultJson = JObject.Parse(www.text);

            if(resultJson[error] != null)
            {
                OnHttpPostCallFailed(resultJson[typeString].ToString(), resultJson[error].ToString());
                yield break;
            }

            OnHttpPostCallSuccessed(resultJson);
        }
        else
        {
            OnHttpPostCallFailed(unknown, www.error);
        }
    }
    
    private void OnHttpPostCallFailed(string type, string errorMessage)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("Failed to server connection. ErrorLog : ").Append(type).Append(", ").Append(errorMessage);
        PopupErrorMessage(sb.ToString());
    }

    private void OnHttpPostCallSuccessed(JObject resultJson)
    {
        string type = resultJson[typeString].ToString();
        if(type == getRegions)
        {
            if(Util.Check.IsAndroid())
            {
                // On PC neither branch runs, and the update checks below are skipped as well.
                isVersionMatch = resultJson["AndroidVersion"].ToString() == Application.version;
            }
            else if (Util.Check.IsIOS())
            {
                isVersionMatch = resultJson["IOSVersion"].ToString() == Application.version;
            }

            if (Util.Check.IsPC() == false)
            {
                isUpdating = resultJson["Updating"].ToObject<bool>();

                // A version mismatch blocks entry only when the server is not updating; while
                // updating, a mismatched client continues and later asks for NextVersion.
                if (isUpdating == false && isVersionMatch == false)
                {
                    PopupUpdateBox(StringConstants.GetUserString("AppUpdate"));
                    return;
                }
            }

            // The config must be parsed before isEnterableServer is read.
            Util.ClientConfig.instance.Parse(resultJson["Config"].ToObject<JObject>());

            if(Util.ClientConfig.instance.isEnterableServer == false)
            {
                PopupServerNotEnterMessage();
                return;
            }

            regions = resultJson[regionsString].ToObject<JArray>();
            // Pings run one region at a time, starting from index 0.
            StartCoroutine(PingTest(0));
        }
        else if(type == gameLiftClient)
        {
            MyNetworkManager.instance.networkAddress = resultJson[ipAddress].ToString();
            MyNetworkManager.instance.networkPort = int.Parse(resultJson[port].ToString());
            MyNetworkManager.instance.playerSessionId = resultJson[playerSessionId].ToString();
            MyNetworkManager.instance.StartClient(null, Util.Get.NetworkConnectionConfig());
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Unknown API Type : ").Append(type);
            PopupErrorMessage(sb.ToString());
            return;
        }
    }

    private IEnumerator PingTest(int testIndex)
    {
        if(testIndex >= regions.Count)
        {
            OnAllPingTestDone();
            yield break;
        }

        string region = regions[testIndex][regionString].ToString();
        string endPoint = regions[testIndex][endPointString].ToString();

        // Only the first resolved address is pinged, and that address is stored with the region.
        IPAddress address = Dns.GetHostAddresses(endPoint)[0];
        string addressString = address.ToString();

        Ping ping = new Ping(addressString);

        float startTime = Time.time;

        while(!ping.isDone)
        {
            // A region with no answer within 3 seconds is skipped and never enters pingTimes.
            if(Time.time - startTime > 3)
            {
                // Each step starts the next as a new coroutine instead of looping, so the chain
                // reaches OnAllPingTestDone after the last index.
                StartCoroutine(PingTest(testIndex + 1));
                yield break;
            }
            yield return waitFrame;
        }

        if (pingTimes.ContainsKey(ping.time) == false)
            pingTimes.Add(ping.time, new KeyValuePair<string, string>(region, addressString));

        StartCoroutine(PingTest(testIndex + 1));
    }

    private void OnAllPingTestDone()
    {
        if(pingTimes.Count <= 0)
        {
            PopupErrorMessage("Not exist an enterable region.");
            return;
        }

        string bestRegion = string.Empty;
        string gameLiftAPIEndPoint = string.Empty;
        int regionsCount = regions.Count;

        int lastBestPing = int.MaxValue;
        // Keeps the entry with the smallest time and looks up that region's ClientAPI. E.g. times
        // 80 and 45 pick the region at 45 in either order, because a later larger key is skipped.
        foreach (KeyValuePair<int, KeyValuePair<string, string>> time in pingTimes)
        {
            if (time.Key > lastBestPing)
                continue;
            
            lastBestPing = time.Key;
            bestRegion = time.Value.Key;
            
            for(int i = 0;i< regionsCount; i++)
            {
                if(bestRegion == regions[i][regionString].ToString())
                {
                    gameLiftAPIEndPoint = regions[i][clientAPI].ToString();
                    break;
                }
            }
        }

        if (bestRegion.Length <= 0)
        {
            PopupErrorMessage("Not found bestRegion.");
            return;
        }

        if (gameLiftAPIEndPoint.Length <= 0)
        {
            PopupErrorMessage("Not found GameLiftAPIEndPoint.");
            return;
        }

        JObject paramJson = new JObject
        {
            [regionString] = bestRegion
        };

        // Asks for the next version only when a mismatched client was let through during an
        // update.
        if(isUpdating && isVersionMatch == false)
        {
            paramJson["NextVersion"] = "true";
        }

        SendHttpPost(gameLiftAPIEndPoint, paramJson);
    }
    
    private void PopupErrorMessage(string message)
    {
        // Hides the progress indicator first; accepting the box removes the dimmed overlay.
        Util.UI.DetachProgress();
        Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, message, () => { Util.UI.DetachDimmed(); }, null, string.Empty);
    }

    private void PopupUpdateBox(string message)
    {
        Util.UI.DetachProgress();

        // Loads the update prefab from Resources, parents it to the main canvas and sets its
        // message text.
        GameObject uiUpdateBox = (GameObject)Resources.Load(StringConstants.UiUpdateBox);
        GameObject instantiated = Instantiate(uiUpdateBox, GameObjectCache.instance.mainCanvas.transform);
        instantiated.GetComponent<UpdateBox>().text.text = message;
    }

    private void PopupServerNotEnterMessage()
    {
        Util.UI.DetachProgress();
        // The notice text comes from the server config parsed in OnHttpPostCallSuccessed.
        Util.UI.PopupMessageBox(GameObjectCache.instance.mainCanvas, Util.ClientConfig.instance.noticeMessage, () => { Util.UI.DetachDimmed(); }, null, string.Empty);
    }
}
