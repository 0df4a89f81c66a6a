// Stand-in of the Facebook plugin (not the plugin's code): Facebook, a sign-in service, is not rebuilt.
// One local session, opened for the account that the environment variable FACEBOOK_USER names;
// with no name set, sign-on fails. What would be posted or shown is printed.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Prime31 {
	public class P31Error {
		public string message;
		public P31Error(string message) { this.message=message; }
		public override string ToString() { return message; }
	}

	public static class FacebookManager {
		public static event Action sessionOpenedEvent;
		public static event Action<P31Error> loginFailedEvent;
		public static event Action<string> dialogCompletedWithUrlEvent;
		// No dialog fails here.
#pragma warning disable 67
		public static event Action<P31Error> dialogFailedEvent;
#pragma warning restore 67
		internal static void SessionOpened() { if (sessionOpenedEvent!=null) sessionOpenedEvent(); }
		internal static void LoginFailed(string message) { if (loginFailedEvent!=null) loginFailedEvent(new P31Error(message)); }
		internal static void DialogCompleted(string url) { if (dialogCompletedWithUrlEvent!=null) dialogCompletedWithUrlEvent(url); }
	}

	public static class FacebookCombo {
		internal static string account;
		public static void init() { }
		public static bool isSessionValid() { return account!=null; }
		/// <summary>
		/// The real plugin returns a token that Facebook issued; this stub makes one from the hash
		/// of the account name.
		/// </summary>
		public static string getAccessToken() { return account==null ? null : "local-token-"+account.GetHashCode().ToString("x"); }
		static bool Open() {
			string name=Environment.GetEnvironmentVariable("FACEBOOK_USER");
			if (string.IsNullOrEmpty(name)) {
				Engine.Print("Facebook: sign-on failed, no account");
				FacebookManager.LoginFailed("no account");
				return false;
			}
			account=name;
			Engine.Print("Facebook: signed on as "+name);
			return true;
		}
		public static void oldTypeLogin() { if (Open()) FacebookManager.SessionOpened(); }
		public static void babysitRequest(bool requiresPublishPermissions, Action afterAuthAction) {
			if (account!=null || Open()) afterAuthAction();
		}
		public static void logout() {
			if (account!=null) Engine.Print("Facebook: signed out");
			account=null;
		}
		public static void showDialog(string dialogType, Dictionary<string, string> options) {
			List<string> parts=new List<string>();
			foreach (KeyValuePair<string, string> p in options) parts.Add(p.Key+"="+p.Value);
			Engine.Print("Facebook dialog "+dialogType+": "+string.Join(", ", parts));
			string id=DateTime.Now.Ticks.ToString();
			FacebookManager.DialogCompleted("fbconnect://success?"+(dialogType=="stream_publish" ? "post_id="+id : dialogType=="apprequests" ? "request="+id : "done=1"));
		}
	}
}

public class Facebook {
	public static Facebook instance=new Facebook();
	// Answers the FQL query in q ({"key":"SELECT ..."}) from the session's account.
	public void get(string graphPath, Dictionary<string, object> parameters, Action<string, object> completionHandler) {
		string account=Prime31.FacebookCombo.account;
		if (account==null) { completionHandler("no session", null); return; }
		Match key=Regex.Match(parameters["q"].ToString(), "^\\{\"([^\"]+)\"");
		Dictionary<string, object> row=new Dictionary<string, object> {
			{ "uid", (long)(uint)account.GetHashCode() }, { "name", account }, { "sex", "" }, { "email", "" } };
		Dictionary<string, object> result=new Dictionary<string, object> { { "name", key.Groups[1].Value }, { "fql_result_set", new List<object> { row } } };
		// The handler runs before get returns, with one made-up row for the account. The real
		// plugin sends the query to Facebook's Graph API and answers later.
		completionHandler(null, new Dictionary<string, object> { { "data", new List<object> { result } } });
	}
	public void postImage(byte[] image, string message, Action<string, object> completionHandler) {
		Engine.Print("Facebook: posted an image of "+image.Length+" bytes"+(message=="" ? "" : ": "+message));
		completionHandler(null, "ok");
	}
	public void postMessageWithLinkAndLinkToImage(string message, string link, string linkName, string linkToImage, string caption, Action<string, object> completionHandler) {
		Engine.Print("Facebook: posted \""+message+"\" with "+link+" ("+linkName+"), image "+linkToImage+" ("+caption+")");
		completionHandler(null, "ok");
	}
}
