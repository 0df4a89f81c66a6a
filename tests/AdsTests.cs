/*
 * Checks the ad manager against its XML config. One test lets the config download, be saved and
 * show an AdMob banner and interstitial; the others feed ParseConfig directly inside Offline. They
 * then read the parsed network table (adHash) and the per-type slot lists (adSlots) back by
 * reflection to check hidden nodes, feature flags, percentage draws and the move to the next
 * network after the delay.
 */
using System.Collections;
using UnityEngine;
using Xunit;

public class AdsTests : Play {
	/// <summary>
	/// The {0} placeholder takes the banner percentage and Interstitial is 0; the timeout test
	/// expects banner-a, the first Currency entry, to be the banner unit shown.
	/// </summary>
	const string Admob="<Admob Pubid=\"p\" Currency=\"banner-a,inter-a\" Banner=\"{0}\" Interstitial=\"0\" />";

	[Fact]
	public void ConfigIsDownloadedSavedAndTheBannerAndInterstitialShown() {
		Assert.True(WaitFor(() => Logged("AdMob: interstitial displayed")));
		Assert.True(Logged("AdMob: banner banner-unit-1 shown at BottomCenter"));
		Assert.Contains("<Admob", PlayerPrefs.GetString("AdConfig", ""));
		Assert.True(AdsManager.IsAdShown(AdsManager.AdTypes.BANNER));
		Assert.True(AdsManager.HideAd(AdsManager.AdTypes.BANNER));
		Assert.True(Logged("AdMob: banner taken down"));
		Assert.False(AdsManager.IsAdShown(AdsManager.AdTypes.BANNER));
	}

	[Fact]
	public void SavedConfigIsUsedWhenTheServerDoesNotAnswer() {
		// A saved config must exist before going offline, so the banner can then only come from
		// that saved copy.
		Assert.True(WaitFor(() => PlayerPrefs.GetString("AdConfig", "")!=""));
		Offline(() => Assert.True(WaitFor(() => Logged("AdMob: banner banner-unit-1 shown"))));
	}

	[Fact]
	public void NoAdIsAskedForWhenPro() {
		Set(typeof(SceneBase), "isPro", true);
		Assert.True(WaitFor(() => PlayerPrefs.GetString("AdConfig", "")!=""));
		Wait(3);
		Assert.False(Logged("AdMob"));
	}

	[Fact]
	public void IAdsBannerAndInterstitialComeThroughTheirHandlers() {
		Offline(() => {
			AdsManager.ParseConfig("<Ads><IAds Pubid=\"i\" Banner=\"100\" Interstitial=\"100\" /></Ads>");
			Assert.True(WaitFor(() => Logged("iAd: interstitial displayed")));
			Assert.True(Logged("iAd: banner shown"));
		});
	}

	[Fact]
	public void ParseConfigReadsEnabledHiddenNodesFeaturesAndRefusesBrokenXml() {
		Offline(() => {
			AdsManager.ParseConfig("<Ads Enabled=\"False\">"+string.Format(Admob, 100)+"</Ads>");
			Assert.False(AdsManager.adsActive);
			AdsManager.ParseConfig("<Ads Extra=\"true\" Other=\"no\"><_IAds Pubid=\"i\" Banner=\"100\" />"+string.Format(Admob, 100)+"</Ads>");
			Assert.True(AdsManager.adsActive);
			Assert.True(AdsManager.IsFeatureEnabled("Extra"));
			Assert.False(AdsManager.IsFeatureEnabled("Other"));
			Assert.False(AdsManager.IsFeatureEnabled("Missing"));
			Hashtable ads=Get<Hashtable>(typeof(AdsManager), "adHash");
			ArrayList banners=(ArrayList)ads[AdsManager.AdTypes.BANNER];
			Assert.Single(banners);
			Assert.Equal("Admob", ((Hashtable)banners[0])["network"]);
			// A truncated document must leave adHash the very same object, so broken XML keeps the
			// previous config.
			AdsManager.ParseConfig("<Ads><Admob");
			Assert.Same(ads, Get<Hashtable>(typeof(AdsManager), "adHash"));
		});
	}

	[Fact]
	public void NetworksAreTakenByTheirPercentages() {
		Offline(() => {
			AdsManager.ParseConfig("<Ads><IAds Pubid=\"i\" Banner=\"70\" />"+string.Format(Admob, 30)+"</Ads>");
			ArrayList slot=(ArrayList)Get<ArrayList>(typeof(AdsManager), "adSlots")[(int)AdsManager.AdTypes.BANNER];
			int admobFirst=0;
			for (int i=0; i<1000; i++) {
				AdsManager.RequestAd(AdsManager.AdTypes.BANNER);
				Assert.Equal(2, slot.Count);
				if ((string)((Hashtable)slot[0])["network"]=="Admob") admobFirst++;
			}
			// With IAds at 70 and Admob at 30, about 300 of 1000 draws should put Admob first; 250
			// to 350 leaves room for chance, while every request must still fill both places.
			Assert.InRange(admobFirst, 250, 350);
		});
	}

	[Fact]
	public void ANetworkThatDoesNotAnswerTimesOutAfterTheDelayAndTheNextIsAsked() {
		Offline(() => {
			// Chartboost at 99 is almost always asked first and does not answer offline, so with
			// Delay 2 the AdMob banner should appear 2 to 3.5 seconds after the ask.
			AdsManager.ParseConfig("<Ads Delay=\"2\"><Chartboost Pubid=\"c\" Banner=\"99\" />"+string.Format(Admob, 1)+"</Ads>");
			float asked=Time.time;
			Assert.True(Until(() => Logged("AdMob: banner banner-a shown"), 5));
			Assert.InRange(Time.time-asked, 2, 3.5f);
		});
	}
}
