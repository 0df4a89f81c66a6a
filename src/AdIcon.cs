using System.Collections;
using System.Text;
using System.Xml;
using UnityEngine;

public class AdIcon : MonoBehaviour
{
    public string[] appNames;
    private static System.DateTime nextIconShown= System.DateTime.Now;

    private string urlGo;
    private int rotator;

    // Use this for initialization
    void Start ()
    {        
        rotator = Random.Range(0,9);
        LoadAd();
    }

    public void LoadAd()
    {
        if (System.DateTime.Now > nextIconShown)
        {
            nextIconShown = System.DateTime.Now.AddMinutes(3);
            StartCoroutine(LoadIconAd());
        }
    }

    void LateUpdate()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit))
            {                
                if (hit.transform.parent && hit.transform.parent.Equals(transform))
                {
                    Application.OpenURL(urlGo);
                }
            }

            Destroy(gameObject);
        }
    }

    private IEnumerator LoadIconAd()
    {
        yield return new WaitForSeconds(2);
        string appName = appNames[rotator % appNames.Length];
        rotator++;

        
        System.DateTime lastShown = new System.DateTime(long.Parse(PlayerPrefs.GetString("IconAd_" + appName, "0")));
        System.DateTime currentTime = System.DateTime.Now;


        System.TimeSpan span = currentTime - lastShown;

        string fileName = Application.persistentDataPath + "/iconad_" + appName + ".dat";
    
        if (span.TotalMinutes >= 30)
        {            
            PlayerPrefs.DeleteKey("IconAdText_" + appName);            
            PlayerPrefs.DeleteKey("IconAdUrl_" + appName);
            if (System.IO.File.Exists(fileName))
            {
                System.IO.File.Delete(fileName);
            }            

            WWW www = new WWW("http://ads.example/iconad.aspx?app=" + appName);
            yield return www;
            if (www.error == null)
            {
                string data = www.text;
                XmlDocument dox = new XmlDocument();
                dox.XmlResolver = null;
                bool isOk = false;
                try
                {
                    dox.LoadXml(data);
                    isOk = true;
                }
                catch
                {
                }

                if (isOk)
                {
                    string icon = dox.DocumentElement.Attributes["icon"].Value;
                    string name = dox.DocumentElement.Attributes["name"].Value;
                    string url = string.Empty;
                    PlayerPrefs.SetString("IconAdText_" + appName, name);
                    
                    #if UNITY_ANDROID
                        url = dox.DocumentElement.Attributes["android_url"].Value;
                    #else
                        url = dox.DocumentElement.Attributes["ios_url"].Value;
                    #endif
                    
                    urlGo = url;
                    PlayerPrefs.SetString("IconAdUrl_" + appName, url);
                    
                    www.Dispose();
                    www = new WWW(icon);
                    yield return www;
                    if (www.error == null)
                    {
                        try
                        {
                            Texture2D tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
                            tex.wrapMode = TextureWrapMode.Clamp;
                            byte[] bytes = www.bytes;
                            tex.LoadImage(bytes);                            
                            tex.Apply();
                            

                            transform.FindChild("Ad").renderer.material.mainTexture = tex;
                            tex = null;
                            transform.FindChild("Ad").gameObject.SetActive(true);
                            System.IO.File.WriteAllBytes(fileName, bytes);
                            PlayerPrefs.SetString("IconAd_" + appName, currentTime.Ticks.ToString());
                        }
                        catch
                        {
                        }
                    }
                }
            }
            www.Dispose();            
        }
        else if (System.IO.File.Exists(fileName))
        {            
            try
            {
                byte[] bytes = System.IO.File.ReadAllBytes(fileName);                
                if (bytes != null)
                {
                    Texture2D tex = new Texture2D(512, 512, TextureFormat.RGB24, false);
                    tex.wrapMode = TextureWrapMode.Clamp;
                    tex.LoadImage(bytes);                    
                    tex.Apply();
                    

                    transform.FindChild("Ad").renderer.material.mainTexture = tex;                    
                    urlGo = PlayerPrefs.GetString("IconAdUrl_" + appName, string.Empty);
                    transform.FindChild("Ad").gameObject.SetActive(true);
                }
            }
            catch
            {
            }
        }
      
    }

}
