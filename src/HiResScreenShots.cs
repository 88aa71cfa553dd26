/*
 * Captures a screenshot by cloning the main camera, rendering the clone into an off-screen texture
 * at the end of the frame, and saving the pixels as a PNG. MakeScreenshot creates the clone and
 * starts ScreenshotEncode, which reads the pixels, destroys the clone and the render texture, then
 * tries a fixed list of folders in order until one write succeeds. The clone is kept in fields
 * that both methods share, so the coroutine renders with whichever camera MakeScreenshot stored
 * last.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class HiResScreenShots : MonoBehaviour {
	public int resWidth = 1024; 
	public int resHeight = 1200;
	
	// 是否可以指定高度
	public bool useHeight = false;
	
	// 主相机
	public GameObject mainCamera;
	
	// 目标相机
	private GameObject photoCameraObj;
	private Camera photoCamera;
	
	// 拍照声音
	public GameObject takePictureSoundSourse;
	
	// 游戏设置
	public GameSettings settings;
	
	/// <summary>
	/// The name has the width and height first, then the local time to the second, e.g.
	/// B_S_1024x576_ followed by the timestamp and .png.
	/// </summary>
	public string ScreenShotName(int width, int height) {
		return string.Format("B_S_{0}x{1}_{2}.png", 
		                      width, height, 
		                      System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}
	
	private void MakeScreenshot () {
		// Widths above 1600 are never captured, so nothing is cloned and no sound plays.
		if (resWidth > 1600) {
			return;
		}
		photoCameraObj = GameObject.Instantiate(
			mainCamera, 
			mainCamera.transform.position, 
			mainCamera.transform.rotation
		) as GameObject;
		photoCamera = photoCameraObj.GetComponent<Camera>();
		
		StartCoroutine(ScreenshotEncode());
		if (settings.enableSound) {
			takePictureSoundSourse.audio.Play();
		}
	}
	
	private IEnumerator ScreenshotEncode () {
		// Waits until the current frame has been drawn before rendering the clone.
		yield return new WaitForEndOfFrame();
		
		// Example: with resWidth 1024 and a camera aspect of 16/9 the height becomes 576.
		if (!useHeight) {
			// set resHeight proportional to resWidth
			resHeight = Mathf.RoundToInt((resWidth) / photoCamera.aspect);
		}
		RenderTexture rt = new RenderTexture(resWidth, resHeight, 24);
		
		photoCamera.targetTexture = rt;
		Texture2D screenShot = new Texture2D(resWidth, resHeight, TextureFormat.RGB24, false);
		photoCamera.Render();
		// ReadPixels copies from the active render texture, so rt has to be made active before the
		// read.
		RenderTexture.active = rt;
		
		screenShot.ReadPixels(new Rect(0, 0, resWidth, resHeight), 0, 0);
		
		// The camera and the active slot are unhooked from rt before it is destroyed.
		photoCamera.targetTexture = null;
		RenderTexture.active = null;
		Object.Destroy(rt);
		Object.Destroy(photoCameraObj);
		
		byte[] bytes = screenShot.EncodeToPNG();
		string filename = ScreenShotName(resWidth, resHeight);
		
		string[] candidates = new string[]{
			"/mnt/sdcard/BlockStory/Screenshots",
			"/mnt/media/BlockStory/Screenshots",
			Application.persistentDataPath + "/Screenshots"
		};
		
		bool written = false;
		int index = 0;
		// Each folder is tried in turn; a failure is logged and the next folder is tried, and if
		// every write fails the image is only logged as warnings and then dropped.
		while(!written && index < candidates.Length) {
			try {
				System.IO.Directory.CreateDirectory(candidates[index]);
				System.IO.File.WriteAllBytes(candidates[index] + "/" + filename, bytes);
				Debug.Log(string.Format("Screenshot saved in {0}/{1}", candidates[index], filename));
				written = true;
			} catch (System.Exception ex) {
				Debug.LogWarning(ex);
			}
			index ++;
		}
		
		Object.Destroy(screenShot);
	}
}
