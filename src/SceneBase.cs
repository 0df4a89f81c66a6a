/*
 * Serves as the base behaviour for game screens. Awake stores the instance in the static me,
 * measures how many world units one screen pixel spans, loads stored preferences once per process,
 * and then calls the OnShown and ArrangeScreen hooks. LateUpdate calls Tick, drives banner and
 * interstitial ads, and redoes the layout whenever the screen size changes. Subclasses place quads
 * with SettleGO, read clicks through GetMouseCollider and change scenes through LoadNewLevel,
 * while static fields carry sound, pro, game mode and Facebook state across scenes. Web requests
 * are packed with Zipper, and their parsed replies arrive in AsyncWebDataRead.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Net;

public class SceneBase : MonoBehaviour{
	/// <summary>
	/// Used by SettleGO: LEFT or RIGHT shifts the centre by half the width, so x marks that edge
	/// instead of the centre.
	/// </summary>
	public enum HorizontalAlign{
		NONE,LEFT,RIGHT
	}
	public enum VerticalAlign{
		NONE,TOP=3,BOTTOM=4
	}
	public enum GameModes{
		NONE,
		ARCADE,
		TIME_ATTACK,
		TOURNAMENT,
		FREEKICK,
		TARGET=6
	}
	/// <summary>
	/// Each screen's Awake overwrites this with the newest instance; the static sound methods start
	/// their coroutines on it.
	/// </summary>
	public static SceneBase me;
	private Ray ray;
	protected RaycastHit hit=new RaycastHit();		
	/// <summary>
	/// World units per pixel, set by SetRatios; for example, 800 pixels spanning 8 world units
	/// gives 0.01.
	/// </summary>
	public static float rX=1,rY=1;//-ratio to normalize
	protected Vector3 scrSize;
	protected string escapeAction;		
	protected GameObject clickObject;
	protected static bool musicPlayed,isBannerShownReady=true;//-specify if banner is ready to be shown
	protected float timeStarted;
	protected static bool isPro;
	/// <summary>
	/// Static, so ReadDefaults runs only in the first Awake of the process and not again on later
	/// scene loads.
	/// </summary>
	private static bool once=true;
	protected static string storePath;
	protected static int sounds=1;
	private static float scrW,scrH;
	private float nextScrCheck;
	/// <summary>
	/// Set when an interstitial is shown, so that resuming the app restores Time.timeScale to 1
	/// once.
	/// </summary>
	protected static bool autoResume;
	public static string repoPath="http://soccer.example/";
	public static string servicePath="http://soccer.service.example/Default.aspx?";
	protected static IFacebook fbObject;
	protected static GameModes gameMode;	
	protected static System.DateTime timeToStart;
	protected static float gameDuration;
	protected static int stadCode,isRain,fogAmount;
	protected static bool autoStart;
	protected static GameObject indicator;
	/// <summary>
	/// Per instance, so each screen can start only one LoadNewLevel.
	/// </summary>
	protected bool isBusy;
	virtual protected void OnShown(){		}
	virtual protected void OnHide(){		}
	virtual protected void ArrangeScreen(){		}
	virtual protected void Tick(){		}		
	virtual protected void OnPaused(bool paused){		}		
	void OnApplicationQuit(){		}		
	void OnApplicationPause(bool pause){
		OnPaused(pause);
		if(!pause && autoResume) {Time.timeScale=1;autoResume=false;}
	}		
	/// <summary>
	/// A missing IsPro key reads as 0 (not pro) and a missing SoundFx key reads as 1 (sound on).
	/// The Facebook object is kept across scene loads, so it is created only while the static
	/// reference is null.
	/// </summary>
	void ReadDefaults(){
		isPro=PlayerPrefs.GetInt("IsPro",0)==1;
		sounds=PlayerPrefs.GetInt("SoundFx",1);
		storePath=Application.persistentDataPath+"/";
		AdsManager.StartSlotManager();
		if(fbObject==null){
			GameObject go=new GameObject("FbObject");
			fbObject=go.AddComponent<IFacebook>();
			DontDestroyOnLoad(go);
		}
	}
	/// <summary>
	/// Projects the screen corners at depth 9.5 through the last camera in Camera.allCameras. Their
	/// difference divided by the pixel size gives rX and rY, and the stored pixel size lets
	/// LateUpdate notice a resize.
	/// </summary>
	void SetRatios(){		
		Vector3 topLeft=Camera.allCameras[Camera.allCameras.Length-1].ScreenToWorldPoint(new Vector3(0,0,9.5f));
		Vector3 bottomRight=Camera.allCameras[Camera.allCameras.Length-1].ScreenToWorldPoint(new Vector3(Screen.width,Screen.height,9.5f));    
		scrSize=bottomRight-topLeft;
		rX=scrSize.x/Screen.width;
		rY=scrSize.y/Screen.height;
		scrW=Screen.width;
		scrH=Screen.height;
	}
	/// <summary>
	/// SetRatios runs before ArrangeScreen so that layout uses the current ratios; HideBusy clears
	/// a static indicator reference carried over from the previous scene's load.
	/// </summary>
	void Awake () {				
		me=this;
		escapeAction="Back";
		autoResume=false;
		timeStarted=Time.time;
		// A value of -1 keeps the device from dimming or sleeping while a screen is open.
		Screen.sleepTimeout=-1;
		SetRatios();
		if(once){
			once=false;
			ReadDefaults();
		}
		Application.targetFrameRate=60;		
		Resources.UnloadUnusedAssets();
		GC.Collect();
		OnShown();
		ArrangeScreen();
		isBusy=false;
		HideBusy();
	}
	void LateUpdate () {
		Tick();
		AdsManager.CheckSlots();
		if(isBannerShownReady && AdsManager.IsAdAvailable(AdsManager.AdTypes.BANNER)){
			AdsManager.ShowAd(AdsManager.AdTypes.BANNER,AdsManager.BannerPosition.BOTTOM);
		}
		if(AdsManager.IsAdAvailable(AdsManager.AdTypes.INTERSTITIAL)){
			autoResume=true;
			AdsManager.ShowAd(AdsManager.AdTypes.INTERSTITIAL);
		}
		// Time.time does not advance while timeScale is 0, so in that case the check runs every
		// frame instead of waiting for the 0.1 s deadline.
		if(Time.time>nextScrCheck || Time.timeScale==0){
			nextScrCheck=Time.time+0.1f;
			if(Screen.width!=scrW || Screen.height!=scrH){
				scrW=Screen.width;
				scrH=Screen.height;
				SetRatios();
				ArrangeScreen();
				// Layout changed, so a non-pro player gets a fresh bottom banner request.
				if(!isPro)AdsManager.RequestAd(AdsManager.AdTypes.BANNER,AdsManager.BannerPosition.BOTTOM);
			}
		}
		if(Input.GetKeyDown(KeyCode.X)){
			StartCoroutine(SaveScreenshot());
		}
	}
	
	IEnumerator SaveScreenshot(){
		yield return new WaitForEndOfFrame();
		Application.CaptureScreenshot("C:\\S"+Screen.width+"x"+Screen.height+"_"+(int)Time.time+".png");
	}
	/// <summary>
	/// With a renderer, width and height are fractions of the screen span, and the aspect comes
	/// from the main texture; without one, they are world sizes used as given. dockX keeps the
	/// width and derives the height, and dockY does the reverse. Example: a screen span of 8, width
	/// 0.25 and a 256x128 texture with dockX give a size of 2x1; x=-0.5 gives dx=-4, and LEFT moves
	/// the centre to -3. The returned Rect holds the centre and the size.
	/// </summary>
	public Rect SettleGO(Transform go,float x,float y,float z,float width,float height,bool dockX, bool dockY,HorizontalAlign halign,VerticalAlign valign){		
		float aspect=width/height;
		float targetWidth=width,targetHeight=height;
		if(go.renderer!=null){
			aspect=(float)go.renderer.material.mainTexture.width/go.renderer.material.mainTexture.height;
			targetWidth=Screen.width*rX*width;
			targetHeight=Screen.height*rY*height;
		}
		if(dockX)targetHeight=targetWidth/aspect;
		if(dockY)targetWidth=targetHeight*aspect;
		
		float dx=Screen.width*rX*x;
		float dy=Screen.height*rY*y;
		if(halign==HorizontalAlign.LEFT)dx+=targetWidth*0.5f;
		if(halign==HorizontalAlign.RIGHT)dx-=targetWidth*0.5f;
		if(valign==VerticalAlign.TOP)dy-=targetHeight*0.5f;
		if(valign==VerticalAlign.BOTTOM)dy+=targetHeight*0.5f;
		go.localScale=new Vector3(targetWidth,targetHeight,1);
		go.position=new Vector3(dx,dy,z);
		return new Rect(dx,dy,targetWidth,targetHeight);
	}
	/// <summary>
	/// Time.timeScale is reset because WaitForSeconds in LoadAsync uses scaled time and would never
	/// finish at 0.
	/// </summary>
	protected void LoadNewLevel(string level,float delay){
		if(!isBusy){
			isBusy=true;
			Time.timeScale=1;
			StartCoroutine(LoadAsync(level,delay));
		}		
	}
	/// <summary>
	/// The static reference keeps a single indicator; repeated calls do not add more.
	/// </summary>
	protected void ShowBusy(){
		if(indicator==null){
			indicator=(GameObject)Instantiate((GameObject)Resources.Load("Prefabs/Indicator"),new Vector3(0f,0f,0.31f),Quaternion.identity);
		}
	}	
	protected void HideBusy(){
		if(indicator!=null){
			Destroy(indicator);
			indicator=null;
		}
	}
	/// <summary>
	/// Order: show the indicator, wait, let the screen run OnHide, then start loading the level.
	/// </summary>
	IEnumerator LoadAsync(string level,float delay){
		ShowBusy();
		yield return new WaitForSeconds(delay);
		OnHide();
		Application.LoadLevelAsync(level);
	}
	/// <summary>
	/// Returns escapeAction on Escape, the tag of the first collider hit within 60 units on layer
	/// mask 256, or null when nothing is hit; clickObject keeps the hit object.
	/// </summary>
	protected string GetMouseCollider(){
		string click=null;				
		if(Input.GetKeyDown(KeyCode.Escape))click=escapeAction;
		else{			
			ray=Camera.allCameras[Camera.allCameras.Length-1].ScreenPointToRay(Input.mousePosition);			
			if(Physics.Raycast(ray,out hit,60,256)){ 
				clickObject=hit.collider.gameObject;
				if(hit.transform.CompareTag(null))click=string.Empty;
				else click=hit.transform.tag;
			}
		}
		return click;	
	}
	
	/// <summary>
	/// Reads each group of 4 bytes as a float in the machine's byte order; leftover bytes are
	/// dropped, so 10 bytes give 2 floats.
	/// </summary>
	static float[] ConvertByteToFloat(byte[] array) {	
	    float[] floatArr = new float[array.Length / 4];
	    for (int i=0; i<floatArr.Length; i++) {	       
            floatArr[i] = BitConverter.ToSingle(array, i*4);	            	           
	    }
	    return floatArr;
	}
	public static void PlayBackMusic(string path,float delay){		
		me.StartCoroutine(LoadBackMusic(path,delay));
	}
	/// <summary>
	/// After the delay, and only when sounds are on, a file under storePath is read as raw 32-bit
	/// float mono samples; otherwise the built-in Spectators clip is used. Either clip loops at
	/// half volume on a new object.
	/// </summary>
	public static IEnumerator LoadBackMusic(string path,float delay){
		yield return new WaitForSeconds(delay);
		if(sounds==1){			
			AudioClip wav=null;		
			string fileName=storePath+path;
			if(System.IO.File.Exists(fileName)){
				byte[] data=System.IO.File.ReadAllBytes(fileName);
				float[] floatArr = new float[data.Length / 4];
				Buffer.BlockCopy(data,0,floatArr,0,data.Length);
				wav=AudioClip.Create("Welcome",floatArr.Length,1,65536/4,false,false);
				wav.SetData(floatArr,0);
			}else wav=(AudioClip)Resources.Load("Sounds/Spectators");
			if(wav!=null){
				GameObject go=new GameObject("Spectators");
				AudioSource source=go.AddComponent<AudioSource>();
				source.clip=wav;
				source.loop=true;
				source.priority=64;
				source.volume=0.5f;			
				source.Play();
			}	
		}
	}
	public static void PlaySFX(string name){
		PlaySFX(name,0);
	}
	/// <summary>
	/// Loads the clip on every call; the object survives scene loads and is destroyed after the
	/// clip length plus the delay.
	/// </summary>
	public static void PlaySFX(string name,float delay){
		if(sounds==0)return;
		AudioClip wav=(AudioClip)Resources.Load("Sounds/"+name);
		GameObject go=new GameObject("Audio");
		AudioSource source=go.AddComponent<AudioSource>();
		source.clip=wav;		
		DontDestroyOnLoad(go);
		Destroy(go,wav.length+delay);
		source.PlayDelayed(delay);
	}
	/// <summary>
	/// Word-wraps each input line separately, keeping existing line breaks and removing carriage
	/// returns. A word longer than lineLength stays whole on its own line. Example: "aa bb cc" with
	/// 5 gives "aa bb" (length 5 is allowed) and then "cc".
	/// </summary>
	public static string SplitText(string input, int lineLength) {			
		string output=string.Empty;
		string[] lines=input.Replace("\r",string.Empty).Split("\n"[0]);		
		for(int a=0;a<lines.Length;a++){
			string[] words=lines[a].Split(" "[0]);
			string line=string.Empty;
			foreach(string w in words){
				string add=(line.Length>0)?line+" "+w:w;
				if(add.Length>lineLength && line.Length>0){
					output+=line+"\n";
					line=w;
				}else line=add;				
			}
			output+=line+((a<lines.Length-1)?"\n":string.Empty);			
		}
		return output;
	}
	public virtual void FacebookLoginOk(){}
	public virtual void FacebookLoginFailed(string error) {}
	public virtual void FacebookDidLogoutEvent() {}
	public virtual void FacebokDialogCompleted(IFacebook.DialogTypes type) {}
	public virtual void FacebookDialogFailed(string error) {}
	public virtual void FacebookQueryResult(string error,string name,System.Collections.Generic.List<object> data) {}
	public virtual void LoggedOut() {}
	/// <summary>
	/// For non-pro players, requests a bottom banner unless one is shown or banners are held back,
	/// and always requests an interstitial.
	/// </summary>
	public virtual void ConfigLoaded(){
		if(!isPro && isBannerShownReady && !AdsManager.IsAdShown(AdsManager.AdTypes.BANNER))AdsManager.RequestAd(AdsManager.AdTypes.BANNER,AdsManager.BannerPosition.BOTTOM);		
		if(!isPro)AdsManager.RequestAd(AdsManager.AdTypes.INTERSTITIAL);	
	}
	/// <summary>
	/// The query is prefixed with a=scr, packed with Zipper and sent URL-escaped as the h
	/// parameter; the reply is handled in AsyncCallback.
	/// </summary>
	protected void RequestAsync(string path){
		string packet=Zipper.ZipString("a=scr&"+path);		
		HttpWebRequest req=(HttpWebRequest)HttpWebRequest.Create(servicePath+"h="+WWW.EscapeURL(packet));				
		req.BeginGetResponse(AsyncCallback,req);		
	}		
	/// <summary>
	/// Runs from the HttpWebRequest completion callback, not from a Unity update. The reply is
	/// unpacked with Zipper and parsed without resolving external XML resources. The root attribute
	/// c names the command. If any step throws, AsyncWebDataRead is not called.
	/// </summary>
	private void AsyncCallback(IAsyncResult ar){
		HttpWebRequest req=(HttpWebRequest)ar.AsyncState;		
		try{
			HttpWebResponse resp=(HttpWebResponse)req.EndGetResponse(ar);
			Stream s=resp.GetResponseStream();
			StreamReader sr=new StreamReader(s);
			string res=sr.ReadToEnd();		
			s.Close();resp.Close();s=null;resp=null;req=null;
			XmlDocument doc=new XmlDocument();
			doc.XmlResolver=null;
			doc.LoadXml(Zipper.UnzipString(res));
			AsyncWebDataRead(doc.DocumentElement.Attributes["c"].Value,doc);
			doc=null;
		}catch{}
	}
	public virtual void AsyncWebDataRead(string command,XmlDocument doc){	}
	
}
