// Stand-in of the Unity engine (not Unity's code): WWW, a real HTTP GET through HttpClient, which the
// environment's proxy setting routes.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine {
	public class WWW : IDisposable {
		static HttpClient client=new HttpClient();
		byte[] data;
		string failure;
		volatile bool done;
		public WWW(string url) {
			Task.Run(async () => {
				try {
					HttpResponseMessage reply=await client.GetAsync(url);
					data=await reply.Content.ReadAsByteArrayAsync();
					if (!reply.IsSuccessStatusCode) failure=(int)reply.StatusCode+" "+reply.ReasonPhrase;
				} catch (Exception e) {
					failure=e.Message;
				}
				done=true;
			});
		}
		public bool isDone { get { return done; } }
		public string error { get { return failure; } }
		public byte[] bytes { get { return data; } }
		public string text { get { return data==null ? "" : Encoding.UTF8.GetString(data); } }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
	}
}
