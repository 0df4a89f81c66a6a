/*
 * Connects the Prime31 Facebook plugin to whichever scene is current, passing login, logout,
 * dialog, post and query outcomes to SceneBase.me. After a login, or at start when a session is
 * already valid, RequestFBProfile sends an FQL query. DataCompletionHandler parses the reply into
 * the static fbInfo dictionary, which scenes read for the player's name. profileRequested stops
 * repeated profile requests within one login; sign-on, logout and each query reply reset it.
 * OnDestroy removes the four plugin handlers that Start adds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Prime31;

public class IFacebook : MonoBehaviour {
	public enum DialogTypes { OTHER, SHARE, REQUEST }
	public static bool useOldStyle=true;
	private bool initialized=false;
	private bool profileRequested=false;
	private string facebookId="YOUR_FACEBOOK_APP_ID";
	public static Dictionary<string, object> fbInfo;
	public bool isValid;
	
	private void Start() {
		// Start may run again on a reused component; the flag keeps the plugin init and event
		// handlers from being added twice.
		if (initialized) return;
		initialized=true;
		FacebookCombo.init();
		FacebookManager.sessionOpenedEvent+=FacebookLoginOk;
		FacebookManager.loginFailedEvent+=FacebookLoginFailed;
		FacebookManager.dialogCompletedWithUrlEvent+=FacebokDialogCompleted;
		FacebookManager.dialogFailedEvent+=FacebookDialogFailed;
		// A session kept from an earlier run counts as logged in, so the profile is fetched
		// without a new login.
		isValid=FacebookCombo.isSessionValid();
		if (isValid) RequestFBProfile();
	}

	private void OnDestroy() {
		FacebookManager.sessionOpenedEvent-=FacebookLoginOk;
		FacebookManager.loginFailedEvent-=FacebookLoginFailed;
		FacebookManager.dialogCompletedWithUrlEvent-=FacebokDialogCompleted;
		FacebookManager.dialogFailedEvent-=FacebookDialogFailed;
	}
	
	public void SignOnFacebook() {
		// Cleared so that FacebookLoginDone acts on this login even if an earlier one already set
		// it.
		profileRequested=false;
		// In the old style, completion arrives through sessionOpenedEvent and then
		// FacebookLoginOk; otherwise babysitRequest calls FacebookLoginDone directly.
		if (useOldStyle) FacebookCombo.oldTypeLogin();
		else FacebookCombo.babysitRequest(true, FacebookLoginDone );
	}

	public void ShareOnMyWall(string message, string description) {
		Dictionary<string,string> d=new Dictionary<string,string> { 
			{ "link", "http://apps.facebook.com/exampleapp" }, { "name", "Tower Combat"}, 
			{ "picture", "http://sharehost.example/img/share.jpg" },{ "description", description }, 
			{ "caption", message }, };
		FacebookCombo.showDialog("stream_publish", d);
	}

	public void PostToWall(string message, string url, string linkName, string imgUrl, string imgText, string description) {
		Facebook.instance.postMessageWithLinkAndLinkToImage(message, url, linkName, imgUrl, imgText, PostHandler);
		
	}   
	/// <summary>
	/// A non-null mes is treated as the error text; null means the post succeeded, and it is
	/// reported as a SHARE.
	/// </summary>
	private void PostHandler(string mes, object data) {
		if (mes!=null) SceneBase.me.FacebookDialogFailed(mes);
		else SceneBase.me.FacebokDialogCompleted(DialogTypes.SHARE);
	}
	
	public void LogOutFacebook() {
		FacebookCombo.logout();
		// Logout does not wait for a plugin event: fbInfo is cleared and the scene is told at
		// once.
		FacebookDidLogoutEvent();
	}
	
	public void RequestFBProfile() {
		try { 
			if (FacebookCombo.isSessionValid()) 
				ExecuteFql("profile","SELECT uid, name, sex, email FROM user WHERE uid = me()");
		} catch {
		}
	}
	
	public void ClearFBData() {
		if (fbInfo!=null) fbInfo.Clear();
		fbInfo=null;
		profileRequested=false;
	}
	
	private void FacebookLoginOk() {
		if (useOldStyle) FacebookLoginDone();
		
	}
	
	private void FacebookLoginDone() {
		// Further session-opened notifications do nothing until profileRequested is reset by a
		// sign-on, a logout or a query reply.
		if (!profileRequested) {
			profileRequested=true; isValid=true;
			RequestFBProfile();
			SceneBase.me.FacebookLoginOk();
		}
	}
	
	
	private void FacebookLoginFailed(P31Error error) {
	}

	private void FacebookDidLogoutEvent() {
		ClearFBData(); isValid=false;
		SceneBase.me.FacebookDidLogoutEvent();
	}
	
	
	
	
	/// <summary>
	/// The dialog kind is read from the returned URL: "post_id=" means SHARE, "request=" means
	/// REQUEST, and anything else means OTHER.
	/// </summary>
	private void FacebokDialogCompleted(string url) {
		if (url.Contains("post_id=")) SceneBase.me.FacebokDialogCompleted(DialogTypes.SHARE);
		else if (url.Contains("request=")) SceneBase.me.FacebokDialogCompleted(DialogTypes.REQUEST);
		else SceneBase.me.FacebokDialogCompleted(DialogTypes.OTHER);
	}
	
	private void FacebookDialogFailed( P31Error error) {
		SceneBase.me.FacebookDialogFailed(error.ToString());
	}
	
	public void ExecuteFql(string key, string query) {
		try {
			string accessToken = FacebookCombo.getAccessToken();
			// q is a JSON object keyed by the caller's key, for example {"profile":"SELECT ..."};
			// the reply echoes that key as "name", which is how DataCompletionHandler recognises
			// the profile result.
			Dictionary<string,object> dict=new Dictionary<string,object>() { { "q", "{\"" + key + "\":\"" + query + "\"}" }, { "access_token", accessToken} };
			Facebook.instance.get("fql", dict, DataCompletionHandler );
		}catch {

		}
	}
	
	public void InviteFriend(string message, string title, string to) {
		Dictionary<string,string> d=new Dictionary<string,string> { 
            { "message", message}, 
			{ "title", title }, 
			{ "to", to },  };
		FacebookCombo.showDialog("apprequests", d);
	}
	
	/// <summary>
	/// Takes the first entry of "data", reading its "name" as the key and "fql_result_set" as the
	/// rows. Only the "profile" key stores its first row in fbInfo. A missing "data" gives the
	/// error "no data", and a bad cast or index gives the exception message. The scene is notified
	/// in every case, and key and lines may be null.
	/// </summary>
	private void DataCompletionHandler(string error, object result) {
		string key=null; List<object> lines = null;
		try {
			// Reset first so a later profile request is possible whatever this reply holds.
			profileRequested=false;
			if (error==null) {
				Dictionary<String, object> dict = (Dictionary<String, object>)result;
				if (dict.ContainsKey("data")) {
					var fb = (List<object>)dict["data"];
					Dictionary<String, object> one = (Dictionary<String, object>)fb[0];
					key=one["name"].ToString();
					lines=(List<object>)one["fql_result_set"];
					if (key=="profile") { fbInfo=(Dictionary<string, object>)lines[0]; }
				} else error="no data";
				
			}
		} catch (Exception e) {
			error=e.Message;
		}
		SceneBase.me.FacebookQueryResult(error, key, lines);
	}
	
}
