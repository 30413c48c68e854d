/*
 * Sets up a two-stage offscreen render at startup. The referenced Camera draws into a screen-sized
 * texture, which is bound as "_MainTex" on Material and as "_Background" on DistortionMaterial and
 * on each weapon's distortion material. Quad is scaled to the screen's aspect ratio and pushed out
 * just far enough to fill this camera's vertical field of view, with both UI canvases placed just
 * in front of it. This camera renders into a second texture with a 16-bit depth buffer, shown
 * through FinalMaterial on FinalQuad. OnDestroy releases both textures.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class BackgroundRendering : MonoBehaviour 
{
	public Material Material;
	public Material DistortionMaterial;

	public Transform Quad;
	public Camera Camera;
	public Canvas UICanvas;
	public Canvas UICanvas2;
	
	public Material FinalMaterial;
	public Transform FinalQuad;
	
	private Camera thisCamera;
	private RenderTexture renderTexture;
	private RenderTexture finalRenderTexture;
	
	private int scrW = 1024;
	private int scrH = 768;
	private float quadW = 10.24f;
	private float quadH = 7.68f;
	
	
	public RenderTexture RenderTexture{get{return renderTexture;}} 
	
	void Awake()
	{
		thisCamera = GetComponent<Camera>();
		
		scrW = Screen.width;
		scrH = Screen.height;
		
		float ratio = (float)scrW/(float)scrH;
		
		// create render to texture
		renderTexture = new RenderTexture(scrW,scrH,0,RenderTextureFormat.Default);
		renderTexture.Create();
		
		Camera.targetTexture = renderTexture;
		Material.SetTexture("_MainTex", renderTexture);
		DistortionMaterial.SetTexture("_Background",renderTexture);

		// Height stays fixed and width follows the aspect ratio: at 1920x1080 the ratio is about
		// 1.778, so the width is about 13.65.
		quadH = 7.68f;
		quadW = quadH * ratio;
		Quad.localScale = new Vector3(quadW , quadH , 1);
			
		Quad.GetComponent<Renderer>().enabled = true;
		
		
		// Half the quad height divided by tan of half the vertical FOV is the distance where the
		// quad exactly fills the view: at 60 degrees, 3.84 / tan(30°) ≈ 6.65.
		float distance = (quadH * 0.5f) / Mathf.Tan( thisCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
		Quad.localPosition = new Vector3(0 , 0 , distance);	
		
		// The far plane sits just past the quad, so nothing behind it is drawn.
		thisCamera.farClipPlane = distance + 0.1f;
		// The canvases sit 0.02 in front of the quad, so they draw over it.
		UICanvas.planeDistance = distance - 0.02f;
		UICanvas2.planeDistance = distance - 0.02f;
		
		finalRenderTexture = new RenderTexture(scrW,scrH,16,RenderTextureFormat.Default);
		finalRenderTexture.Create();
		
		thisCamera.targetTexture = finalRenderTexture;
		FinalMaterial.SetTexture("_MainTex", finalRenderTexture);
		
		FinalQuad.localScale = new Vector3(quadW * 10, quadH * 10 , 1);
		
		FinalQuad.GetComponent<Renderer>().enabled = true;
						
	}

	private void Start()
	{
		// Each weapon samples the same background texture; a missing weapon or material is
		// skipped.
		if (Player.Instance.Weapon0 != null && Player.Instance.Weapon0.DistortionMaterial != null)
		{
			Player.Instance.Weapon0.DistortionMaterial.SetTexture("_Background", renderTexture);
		}
		if (Player.Instance.Weapon1 != null && Player.Instance.Weapon1.DistortionMaterial != null)
		{
			Player.Instance.Weapon1.DistortionMaterial.SetTexture("_Background", renderTexture);
		}
	}

	void OnDestroy()
	{
		renderTexture.Release();
		finalRenderTexture.Release();
	}

}
