// Stand-ins of the ad plugins (not the plugins' code): AdMob and iAd are not rebuilt. A banner or an
// interstitial asked for is received at once; what would be shown or taken down is printed.
using System;
using UnityEngine;

public enum AdMobBanner { SmartBanner }
public enum AdMobLocation { TopCenter, BottomCenter }

public static class AdMob {
	public static event Action receivedAdEvent;
	public static event Action interstitialReceivedAdEvent;
	public static void init(string androidPublisherId, string iosPublisherId) { }
	public static void createBanner(string androidUnitId, string iosUnitId, AdMobBanner type, AdMobLocation location) {
		Engine.Print("AdMob: banner "+iosUnitId+" shown at "+location);
		if (receivedAdEvent!=null) receivedAdEvent();
	}
	public static void destroyBanner() { Engine.Print("AdMob: banner taken down"); }
	public static void requestInterstital(string androidUnitId, string iosUnitId) {
		Engine.Print("AdMob: interstitial "+iosUnitId+" asked for");
		if (interstitialReceivedAdEvent!=null) interstitialReceivedAdEvent();
	}
	public static void displayInterstital() { Engine.Print("AdMob: interstitial displayed"); }
}

public static class AdBinding {
	public static event Action<bool> bannerLoadedEvent;
	public static event Action interstitialLoadedEvent;
	// Nothing here clicks an ad.
#pragma warning disable 67
	public static event Action adClickedEvent;
#pragma warning restore 67
	public static void fireHideShowEvents(bool fire) { }
	public static void createAdBanner(bool bottom) {
		Engine.Print("iAd: banner asked for at the "+(bottom ? "bottom" : "top"));
		if (bannerLoadedEvent!=null) bannerLoadedEvent(true);
	}
	public static void showAdBanner() { Engine.Print("iAd: banner shown"); }
	public static void destroyAdBanner() { Engine.Print("iAd: banner taken down"); }
	public static void initializeInterstitial() {
		Engine.Print("iAd: interstitial asked for");
		if (interstitialLoadedEvent!=null) interstitialLoadedEvent();
	}
	public static void showInterstitial() { Engine.Print("iAd: interstitial displayed"); }
}
