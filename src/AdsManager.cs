using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;

public class AdsManager
{
    public enum BannerPosition
    {
        TOP=1,
        BOTTOM,
    }

    public enum AdTypes
    {
        BANNER=1,
        INTERSTITIAL,
        OFFERWALL,
        MOREGAMES,
        
    }

    public enum AdAction
    {        
        REUQEST=1,
        ISADAVAILABLE,
        SHOW,
        HIDE,
        DESTROY
    }

    private static Hashtable adHash;
    private static Hashtable adReqSlots = new Hashtable();    
    private static Hashtable currencyHash = new Hashtable();    
    private static Hashtable initialized = new Hashtable();
    private static float skipDelay= 1;
    private static float interstitialDelay = 30;
    private static float lastInterstitialShown = -interstitialDelay*4;
    private static ArrayList adSlots;
    private static float lastCheck;
    private static Dictionary<string, bool> adParams = new Dictionary<string, bool>();
    public static bool adsActive = true;
    public static bool hasMoreGames = false;
    public static bool inGameBanner = false;
    public static bool bannerShown = false;
    public static float interstitialSpan = 0;
    private static byte GetNetworkId(string network)
    {
        byte networkId = 0;
        switch (network)
        {
            case "Chartboost":
                networkId = 2;
                break;
            case "Revmob":
                networkId = 5;
                break;

            case "IAds":
                networkId = 6;
                break;

            case "AddOneMoreNetwork":
                networkId = 7;
                break;

            case "Admob":
                networkId = 8;
                break;
        }

        return networkId;
    }

    private static IEnumerator DownloadConfig()
    {
        string platform = string.Empty;        
        #if UNITY_ANDROID
        platform = "android";        
        #else
        platform = "ios";
        #endif


        string appName = "soccerbeach";

        WWW www = new WWW("http://ads.example/adconfig.aspx?app=" + appName + "&platform=" + platform);
        yield return www;
        if (www.error == null)
        {
            string data = www.text;
            PlayerPrefs.SetString("AdConfig", data);

            ParseConfig(data);
        }
        else
        {
            if (PlayerPrefs.GetString("AdConfig", string.Empty) != string.Empty)
            {
                ParseConfig(PlayerPrefs.GetString("AdConfig", string.Empty));
            }
        }

        www.Dispose();
    }

    public static void StartSlotManager()
    {
        adSlots = new ArrayList(5);
        lastRequest = new float[5];
        for (int a = 0; a < 5; a++)
        {
            adSlots.Add(new ArrayList());
            lastRequest[a] = -20;
        }
        SceneBase.me.StartCoroutine(DownloadConfig());
    }

    public static bool IsFeatureEnabled(string name)
    {
        if (adParams.ContainsKey(name))
        {
            return adParams[name];
        }
        return false;
    }

    private static float[] lastRequest;

    public static void CheckSlots()
    {
        if (!adsActive || adHash == null)
        {
            return;
        }

        if (Time.time - lastCheck <= 0.5f)
        {
            return;
        }

        lastCheck = Time.time;

        try
        {
            ArrayList networks;
            Hashtable hash;
            for (int a = 0; a < adSlots.Count; a++)
            {

                networks = (ArrayList)adSlots[a];
                bool hasRequested = false;
                for (int b = 0; b < networks.Count; b++)
                {
                    hash = (Hashtable)networks[b];
                    string network = (string)hash["network"];
                    float reqTime = (float)hash["reqOn"];
                    float recTime = (float)hash["recOn"];
                    if (recTime == 0) //not received
                    {
                        if (reqTime == 0)
                        {
                            if (!hasRequested && (Time.time - lastRequest[a] > skipDelay))
                            {
                                reqTime = Time.time;
                                hash["reqOn"] = reqTime;                                
                                lastRequest[a] = Mathf.Max(lastRequest[a], reqTime);
                                adReqSlots[network+ "_" + ((AdTypes)a)] = null;

                                BannerPosition position = (BannerPosition)hash["position"];
                                AdNetworkAction((AdTypes)a, network, AdAction.REUQEST, position);
                                
                            }
                            break;
                        }
                        else if (reqTime > 0 && (Time.time - reqTime > skipDelay)) //timeout
                        {
                            reqTime = -reqTime;
                            hash["reqOn"] = reqTime;
                            lastRequest[a] = Mathf.Max(lastRequest[a], reqTime);
                        }
                        else if (reqTime != 0 && Time.time - Mathf.Abs(reqTime) < 6) //is request
                        {
                            lastRequest[a] = Mathf.Max(lastRequest[a], reqTime);
                            hash["recOn"] = IsNetworkAvailable((AdTypes)a, network);
                        }
                    }
                    else
                    {
                        hasRequested = true;
                    }
                }
            }
        }
        catch
        {
            for (int a = 0; a < adSlots.Count; a++)
            {
                ((ArrayList)adSlots[a]).Clear();
            }

            adReqSlots.Clear();
        }
    }


    public static void ParseConfig(string data)
    {
        if (data != string.Empty)
        {
            try
            {
                hasMoreGames = false;
                inGameBanner = false;
                string[] types = { "Banner", "Interstitial", "Offerwall", "Moregames" };

                XmlDocument pref = new XmlDocument();
                pref.XmlResolver = null;
                pref.LoadXml(data);
                adHash = new Hashtable();
                adsActive = true;

                XmlAttribute att;
                int cc = pref.DocumentElement.Attributes.Count;
                for (int a = 0; a < cc; a++)
                {
                    att = pref.DocumentElement.Attributes[a];
                    adParams[att.Name] = att.Value.ToLower() == "true" ? true : false;

                }


                att = pref.DocumentElement.Attributes["Enabled"];
                if (att != null)
                {
                    if (att.Value == "False")
                    {
                        adsActive = false;
                    }
                }

                if (adsActive)
                {
                    att = pref.DocumentElement.Attributes["InGameBanner"];
                    if (att != null)
                    {
                        if (att.Value == "True")
                        {
                            inGameBanner = true;
                        }
                    }


                    att = pref.DocumentElement.Attributes["Delay"];
                    if (att != null)
                    {
                        skipDelay = float.Parse(att.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }

                    att = pref.DocumentElement.Attributes["InterstitialDelay"];
                    if (att != null)
                    {
                        interstitialDelay = float.Parse(att.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    att = pref.DocumentElement.Attributes["InterstitialSpan"];
                    if (att != null)
                    {
                        interstitialSpan = float.Parse(att.Value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    for (int a = 0; a < pref.DocumentElement.ChildNodes.Count; a++)
                    {
                        XmlNode node = pref.DocumentElement.ChildNodes[a];
                        if (node.Name.StartsWith("_") || node.NodeType != XmlNodeType.Element)
                        {
                            continue;
                        }
                        string pubid = node.Attributes["Pubid"].Value;
                        string sign = null;
                        att = node.Attributes["Sign"];
                        if (att != null)
                        {
                            sign = att.Value;
                        }

                        att = node.Attributes["Currency"];
                        if (att != null)
                        {
                            currencyHash[node.Name] = att.Value;
                        }

                        int percentSum = 0;
                        for (int d = 0; d < types.Length; d++)
                        {
                            string type = types[d];
                            att = node.Attributes[type];

                            if (att != null)
                            {
                                ArrayList networks = (ArrayList)adHash[GetAdType(att.Name)];
                                if (networks == null)
                                {
                                    networks = new ArrayList();
                                    adHash[GetAdType(att.Name)] = networks;
                                }

                                int percentage = int.Parse(att.Value);

                                if (percentage > 0)
                                {
                                    percentSum += percentage;
                                    Hashtable hash = new Hashtable();
                                    hash["percentage"] = percentage;
                                    hash["network"] = node.Name;
                                    networks.Add(hash);
                                    if (d == 3)
                                    {
                                        hasMoreGames = true;
                                    }
                                }
                            }
                        }
                        if (percentSum > 0)
                        {
                            InitNetwork(node.Name, pubid, sign);
                        }
                    }
                }

                SceneBase.me.ConfigLoaded();
            }
            catch
            {
            }
        }
    }

    private static AdTypes GetAdType(string name)
    {
        AdTypes type = AdTypes.INTERSTITIAL;
        switch (name)
        {
            case "Banner":
                type = AdTypes.BANNER;
                break;

            case "Interstitial":
                type = AdTypes.INTERSTITIAL;
                break;

            case "Offerwall":
                type = AdTypes.OFFERWALL;
                break;

            case "Moregames":
                type = AdTypes.MOREGAMES;
                break;
        }

        return type;
    }


    public static void InitNetwork(string network, string publisherId, string signature)
    {
        try
        {
            AddHandlers(network);
            switch (network)
            {
                case "IAds":

                    AdBinding.fireHideShowEvents(true);
                    break;

                case "AddOneMore":

                    break;

                case "Admob":

                    AdMob.init(publisherId, publisherId);
                    break;
            }
        }
        catch
        {
        }
    }


    public static void AddHandlers(string network)
    {
        try
        {
            if (adsActive)
            {
                if (initialized[network] == null)
                {
                    initialized[network] = true;
                    switch (network)
                    {
                        case "IAds":
                            AdBinding.bannerLoadedEvent += OnIAdBannerAdLoaded;
                            AdBinding.interstitialLoadedEvent += OnIAdInterstitialAdLoaded;
                            AdBinding.adClickedEvent += OnIAdClicked;
                            break;
                        case "AddOneMore":
                            break;

                        case "Admob":

                            AdMob.receivedAdEvent += AdmobAdEvent;
                            AdMob.interstitialReceivedAdEvent += AdmobInterstitialReceivedAdEvent;
                            break;
                    }
                }
            }
        }
        catch
        {
        }
    }

    public static void DeInitNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void PauseNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void ResumeNetworks()
    {
        try
        {
            if (adsActive)
            {
            }
        }
        catch
        {
        }
    }

    public static void CancelAllRequests()
    {
        try
        {
            if (adsActive)
            {
                for (int a = 0; a < adSlots.Count; a++)
                {
                    ArrayList networks = (ArrayList)adSlots[a];

                    for (int b = 0; b < networks.Count; b++)
                    {
                        Hashtable hash = (Hashtable)networks[b];
                        if ((float)hash["reqOn"] > 0 || (float)hash["recOn"] > 0)
                        {
                            AdNetworkAction((AdTypes)a, (string)hash["network"], AdAction.HIDE);
                            AdNetworkAction((AdTypes)a, (string)hash["network"], AdAction.DESTROY);
                        }
                    }

                    networks.Clear();
                }
            }
        }
        catch
        {
        }
    }

    public static void RequestAd(AdTypes type)
    {
        RequestAd(type, BannerPosition.TOP);
    }

    public static void RequestAd(AdTypes type, BannerPosition position)
    {
        try
        {
            bool needReq = false;

            if (type == AdTypes.INTERSTITIAL)
            {
                if (Time.time < lastInterstitialShown + interstitialDelay)
                {
                    needReq = true;
                }
            }

            if (!needReq)
            {
                //if any received but not yet shown, cannot request other
                ArrayList networks = (ArrayList)adSlots[(int)type];

                for (int a = 0; a < networks.Count; a++)
                {
                    Hashtable hash = (Hashtable)networks[a];
                    if ((float)hash["recOn"] > 0)
                    {
                        if (hash["shown"] == null)
                        {
                            needReq = true;
                        }
                        
                    }
                }
            }

            if (adsActive && adHash != null && !needReq)
            {
                ArrayList networks = (ArrayList)((ArrayList)adHash[type]).Clone();
                ArrayList slot = (ArrayList)adSlots[(int)type];
                slot.Clear();
                int maxPercent = 100;
                int c = 0;
                if (networks != null)
                {
                    while (networks.Count > 0 && c < 10)
                    {
                        int ran = Random.Range(0, maxPercent);
                        int sum = 0;
                        for (int b = 0; b < networks.Count; b++)
                        {
                            Hashtable hash = (Hashtable)networks[b];
                            int percentTemp = (int)hash["percentage"];
                            int percent = percentTemp;
                            if (b == networks.Count - 1 && percentTemp>0)
                            {
                                percentTemp = 100 - sum;
                            }
                            if (ran >= sum && ran < sum + percentTemp)
                            {
                                string network = (string)hash["network"];
                                Hashtable netHash = new Hashtable();
                                netHash["network"] = network;
                                netHash["position"] = position;
                                netHash["reqOn"] = 0f;
                                netHash["recOn"] = 0f;
                                slot.Add(netHash);
                                networks.RemoveAt(b);

                                maxPercent -= percent;

                                break;
                            }

                            sum += percent;
                        }
                        c++;
                    }
                }
            }
        }
        catch
        {
        }
    }

    private static float IsNetworkAvailable(AdTypes type, string network)
    {
        bool result = AdNetworkAction(type, network, AdAction.ISADAVAILABLE);
        return result ? Time.time : 0;
    }

    static bool AdNetworkAction(AdTypes type, string network, AdAction action)
    {
        return AdNetworkAction(type, network, action, BannerPosition.TOP);
    }

    static bool AdNetworkAction(AdTypes type, string network, AdAction action, BannerPosition position)
    {
        bool result = false;

        try
        {
            switch (network)
            {
                case "IAds":
                    switch (type)
                    {
                        case AdTypes.BANNER:

                            switch (action)
                            {
                                case AdAction.REUQEST:

                                    AdBinding.createAdBanner(position == BannerPosition.BOTTOM);
                                    break;

                                case AdAction.ISADAVAILABLE:
                                    result = adReqSlots[network + "_" + type] != null;
                                    
                                    break;

                                case AdAction.SHOW:
                                    AdBinding.showAdBanner();
                                    break;

                                case AdAction.HIDE:
                                    //ios use destroy due to high memory usage and poor performance
                                    AdBinding.destroyAdBanner();
                                    bannerShown = false;
                                    break;

                                case AdAction.DESTROY:
                                    AdBinding.destroyAdBanner();
                                    bannerShown = false;
                                    break;
                            }
                            break;

                        case AdTypes.INTERSTITIAL:
                            switch (action)
                            {
                                case AdAction.REUQEST:
                                    AdBinding.initializeInterstitial();
                                    break;

                                case AdAction.ISADAVAILABLE:                                    
                                    result = adReqSlots[network + "_" + type] != null;
                                    break;

                                case AdAction.SHOW:
                                    AdBinding.showInterstitial();
                                    break;
                            }
                            break;
                    }
                    break;

                case "AddOneMore":
                    break;

                case "Admob":
                    {
                        string[] pubIds = ((string)currencyHash[network]).Split(new string[]{","}, System.StringSplitOptions.None);
                        switch (type)
                        {
                            case AdTypes.BANNER:
                                switch (action)
                                {
                                    case AdAction.REUQEST:
                                        AdMob.createBanner(pubIds[0], pubIds[0], Screen.width > Screen.height ? AdMobBanner.SmartBanner : AdMobBanner.SmartBanner, position == BannerPosition.BOTTOM ? AdMobLocation.BottomCenter : AdMobLocation.TopCenter);
                                        break;

                                    case AdAction.ISADAVAILABLE:
                                        result = adReqSlots[network + "_" + type] != null;
                                        break;

                                    case AdAction.SHOW:
                                        break;

                                    case AdAction.HIDE:
                                        AdMob.destroyBanner();
                                        bannerShown = false;
                                        break;

                                    case AdAction.DESTROY:
                                        AdMob.destroyBanner();
                                        bannerShown = false;
                                        break;
                                }
                                break;

                            case AdTypes.INTERSTITIAL:
                                switch (action)
                                {
                                    case AdAction.REUQEST:
                                        AdMob.requestInterstital(pubIds[1], pubIds[1]);
                                        break;

                                    case AdAction.ISADAVAILABLE:
                                        result = adReqSlots[network + "_" + type] != null;
                                        break;

                                    case AdAction.SHOW:
                                        AdMob.displayInterstital();
                                        break;
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        catch
        {
        }
        return result;
    }

    public static bool IsAdAvailable(AdTypes type)
    {
        bool available = false;
        try
        {
            if (adsActive)
            {
                ArrayList networks = (ArrayList)adSlots[(int)type];
                for (int a = 0; a < networks.Count; a++)
                {
                    Hashtable hash = (Hashtable)networks[a];
                    if ((float)hash["recOn"] > 0 && hash["shown"]==null)
                    {
                        available = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }

        return available;
    }

    public static void ShowAd(AdTypes type)
    {
        ShowAd(type, BannerPosition.TOP);
    }

    public static bool ShowAd(AdTypes type, BannerPosition position)
    {
        bool shown = false;
        try
        {
            if (adsActive)
            {
                ArrayList networks = (ArrayList)adSlots[(int)type];
                for (int a = 0; a < networks.Count; a++)
                {
                    Hashtable hash = (Hashtable)networks[a];
                    if (hash["shown"] == null && (float)hash["recOn"] > 0)
                    {
                        if (type == AdTypes.INTERSTITIAL)
                        {
                            lastInterstitialShown = Time.time;
                        }

                        string network = (string)hash["network"];
                        adReqSlots[network + "_" + type] = null;
                        for (int b = 0; b < networks.Count; b++)
                        {
                            Hashtable hash2 = (Hashtable)networks[b];
                            hash2["shown"] = true;
                        }

                        AdNetworkAction(type, network, AdAction.SHOW, position);
                        shown = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }
        return shown;
    }

    public static bool HideAd(AdTypes type)
    {
        bool hidden = false;
        try
        {
            if (adsActive)
            {
                ArrayList networks = (ArrayList)adSlots[(int)type];
                for (int a = 0; a < networks.Count; a++)
                {
                    Hashtable hash = (Hashtable)networks[a];
                    if (hash["shown"] != null)
                    {
                        AdNetworkAction(type, (string)hash["network"], AdAction.HIDE);
                        hidden = true;
                    }
                }

                networks.Clear();
            }
        }
        catch
        {
        }
        return hidden;
    }


    public static bool IsAdShown(AdTypes type)
    {
        bool shown = false;
        try
        {
            if (adsActive)
            {
                ArrayList networks = (ArrayList)adSlots[(int)type];
                for (int a = 0; a < networks.Count; a++)
                {
                    Hashtable hash = (Hashtable)networks[a];
                    if (hash["shown"] != null)
                    {
                        shown = true;
                        break;
                    }
                }
            }
        }
        catch
        {
        }

        return shown;
    }

    static void OnIAdInterstitialAdLoaded()
    {
        adReqSlots["IAds_" + AdTypes.INTERSTITIAL] = true;
    }



    static void OnIAdBannerAdLoaded(bool state)
    {
        if (state)
        {
            if (!bannerShown)
            {
                if (!IsAdShown(AdTypes.BANNER))
                {
                    adReqSlots["IAds_" + AdTypes.BANNER] = true;
                    bannerShown = true;
                }
                else
                {
                    AdMob.destroyBanner();
                }
            }
        }
    }

    static void OnIAdClicked()
    {
    }
    
    


    #region ADMOB HANDLERS
    static void AdmobAdEvent()
    {
        if (!bannerShown)
        {
            if (!IsAdShown(AdTypes.BANNER))
            {
                adReqSlots["Admob_" + AdTypes.BANNER] = true;
                bannerShown = true;
            }
        }
    }

    static void AdmobInterstitialReceivedAdEvent()
    {
        adReqSlots["Admob_" + AdTypes.INTERSTITIAL] = true;
    }
    #endregion

    
}
