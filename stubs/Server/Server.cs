// Stand-in of the maker's servers (not their code): the ad configuration, the icon ads and the game service,
// on 127.0.0.1 only. The game reaches it as its HTTP proxy (http_proxy=http://127.0.0.1:PORT), so the
// scripts' addresses stay as written.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Xml;

public class Server {
	TcpListener listener;
	readonly string folder;

	// folder: where adconfig.xml and iconads.xml lie.
	public Server(string folder) { this.folder=folder; }

	public static void Main(string[] args) {
		int port=args.Length>0 ? int.Parse(args[0]) : 5080;
		new Server(AppContext.BaseDirectory).Start(port);
		Console.WriteLine("server stand-in on 127.0.0.1:"+port);
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start(int port) {
		listener=new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Task.Run(Accept);
	}
	public void Stop() { listener.Stop(); }

	async Task Accept() {
		while (true) {
			TcpClient client;
			try { client=await listener.AcceptTcpClientAsync(); } catch { return; }
			_=Task.Run(() => Serve(client));
		}
	}

	void Serve(TcpClient client) {
		using (client) {
			NetworkStream stream=client.GetStream();
			StreamReader reader=new StreamReader(stream, Encoding.ASCII);
			string[] request=(reader.ReadLine() ?? "").Split(' ');
			while (!string.IsNullOrEmpty(reader.ReadLine())) { }
			int status=400;
			byte[] body=new byte[0];
			string type="text/plain";
			if (request.Length==3) {
				// A proxy gets the whole address; a server only its path.
				Uri uri=request[1].StartsWith("http") ? new Uri(request[1]) : new Uri("http://localhost"+request[1]);
				status=Answer(uri.AbsolutePath, HttpUtility.ParseQueryString(uri.Query), out type, out body);
			}
			string head="HTTP/1.1 "+status+" "+(status==200 ? "OK" : status==404 ? "Not Found" : "Bad Request")+"\r\nContent-Type: "+type
				+"\r\nContent-Length: "+body.Length+"\r\nConnection: close\r\n\r\n";
			byte[] h=Encoding.ASCII.GetBytes(head);
			stream.Write(h, 0, h.Length);
			stream.Write(body, 0, body.Length);
		}
	}

	int Answer(string path, NameValueCollection query, out string type, out byte[] body) {
		type="text/xml";
		body=new byte[0];
		switch (path.ToLowerInvariant()) {
		case "/adconfig.aspx":
			body=File.ReadAllBytes(Path.Combine(folder, "adconfig.xml"));
			return 200;
		case "/iconad.aspx":
			XmlDocument apps=new XmlDocument();
			apps.Load(Path.Combine(folder, "iconads.xml"));
			foreach (XmlElement app in apps.DocumentElement.GetElementsByTagName("ad")) {
				if (app.GetAttribute("app")!=query["app"]) continue;
				XmlDocument ad=new XmlDocument();
				XmlElement e=ad.CreateElement("ad");
				e.SetAttribute("icon", "http://ads.example/icons/"+Uri.EscapeDataString(query["app"])+".png");
				foreach (string a in new string[] { "name", "ios_url", "android_url" }) e.SetAttribute(a, app.GetAttribute(a));
				body=Encoding.UTF8.GetBytes(e.OuterXml);
				return 200;
			}
			return 404;
		case "/default.aspx":
			try {
				NameValueCollection packet=HttpUtility.ParseQueryString(Zipper.UnzipString(query["h"] ?? ""));
				type="text/plain";
				if (packet["c"]=="state") {
					// The next round starts at the next full minute and lasts 60 s, in stadium 1, with no rain or fog.
					string state=(60-DateTime.Now.Second)+",60,1,0,0";
					body=Encoding.UTF8.GetBytes(Zipper.ZipString("<r c=\"state\">"+state+"</r>"));
				}
				return 200;
			} catch (FormatException) {
				return 400;
			}
		}
		if (path.StartsWith("/icons/")) {
			type="image/png";
			body=new UnityEngine.Texture2D(64, 64).EncodeToPNG();
			return 200;
		}
		return 404;
	}
}
