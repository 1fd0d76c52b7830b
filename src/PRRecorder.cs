using UnityEngine;
using System.IO;

public class PRRecorder : MonoBehaviour {

	private Material material;
	
    // Shader to render alpha channel.
    private Shader renderAlphaShader;
    
    private Texture2D tex;
	
	private int frame;
	
	private bool needRecord;

    public bool RecordOnStart = false;
	
	
	public Camera cam;
	
	public int framePerSecond = 25;
	
	public string fileUrl = "Screenshots";

    private int startIndex = 0;
    
    private static PRRecorder _instance;
    public static PRRecorder instance
    {
       get
       {
          if(_instance == null)
          {
             _instance = FindObjectOfType(typeof(PRRecorder)) as PRRecorder;
          }
 
          return _instance;
       }
    }
	// Use this for initialization
	void Start () {
		// We need access to the camera...
		cam = GetComponent<Camera>();

        SwitchRecord(RecordOnStart);

        // Find shaders we need.
        renderAlphaShader = Shader.Find("PNGRecorder/PRRender");
        
        // Init the PNG material.
        material = new Material( renderAlphaShader );
        material.hideFlags = HideFlags.HideAndDontSave;

		//make Directory screenshots in root
		if (Directory.Exists(fileUrl)){
			// Each run wipes earlier captures in this folder.
			Directory.Delete(fileUrl,true);
		}
		Directory.CreateDirectory(fileUrl);
	}

    void Update () {
	}
	
	void OnRenderImage( RenderTexture sourceTexture , RenderTexture destTexture  )
    {
        Graphics.Blit(sourceTexture, destTexture, material);

		if(needRecord){
			SavePng();
		}

        
    }



    private void SavePng() 
    {

		//set current screenshot to texture by main camera
		frame += 1;
 
		// The camera must render into a target texture; its size sets the PNG size.
		RenderTexture rth = cam.targetTexture;
		float width = rth.width;
		float height = rth.height;
		tex = new Texture2D(
			(int)width,
			(int)height,
			TextureFormat.ARGB32, false);
		tex.ReadPixels(
			new Rect(
				0, 0, width, height),
				0, 0);
		tex.Apply();
 
		//make the byte stream from texture
		byte[] bytes = tex.EncodeToPNG();

		//save into path_Screenshots
		string path = fileUrl+"/screenshot"+startIndex+"_"+ GetNumberPaddingStr(frame)+".png";
		File.WriteAllBytes(path, bytes);
 
		//destroy the texture on memory
		Object.DestroyImmediate(tex);
		
 
    }
    
    public void SwitchRecord(bool enable){
        // Only a false-to-true switch starts a new prefix; frame keeps counting across sessions,
        // giving names like screenshot2_0040.png.
        if (enable && enable != needRecord)
        {
            startIndex++;            
        }

		needRecord = enable;
		
		//change frame rate
		if (enable) {
			// Game time then advances exactly 1/framePerSecond per rendered frame, however slow
			// saving is; 0 restores real time.
			Time.captureFramerate = framePerSecond;
		} else {
			Time.captureFramerate = 0;
		}
    }

    //現在録画中か
    public bool IsRecording()
    {
        return needRecord;
    }

	private string GetNumberPaddingStr(int num){
		// Pads to four digits: 7 gives 0007, 123 gives 0123; from 10000 the name just grows.
		if (num < 10) {
			return "000" + num;
		} else if (num >=10 && num <100) {//10-99
			return "00" + num;
		} else if (num >= 100 && num <1000) {
			return "0" + num;
		} else {
			return "" + num;
		}
	}
}
