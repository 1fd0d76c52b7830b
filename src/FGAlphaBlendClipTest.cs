/*
 * Writes four clip points, unoffset, and the edge vectors between consecutive points into a lazily
 * created material on enable and on every OnRenderObject call, then gives the material to a
 * UITexture on this object or else to its Renderer. No cache is kept, so every call rewrites all
 * eight vectors.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FGAlphaBlendClipTest : MonoBehaviour {

	public Vector3 point0;
	public Vector3 point1;
	public Vector3 point2;
	public Vector3 point3;
	
	private Material mMat;
	private Shader mShader;

	void OnEnable()
	{
		SetMaterialProperty();
	}
	
	public Material material {
		get {
			if( mMat == null )
			{
				mMat = new Material(shader);
			}
			return mMat;
		}
	}

	public Shader shader {
		get {
			if ( mMat != null ) return mMat.shader;
			// The shader is found by name only while no material exists; after that the material's
			// own shader is returned.
			if (mShader == null) mShader = Shader.Find("Lannovia/Alpha Blended Test");
			return mShader;
		}
	}
	
	// for generated mesh
	public void OnRenderObject()
	{
		SetMaterialProperty();
	}
	
	private void SetMaterialProperty()
	{
		if( material == null ) return;
		
		material.SetVector("_ClipP0", point0);
		material.SetVector("_ClipP1", point1);
		material.SetVector("_ClipP2", point2);
		material.SetVector("_ClipP3", point3);
		
		// Edges go round the quad in order, and the last one closes it back to point0; for corners
		// (0,0),(1,0),(1,1),(0,1), vec30 is (0,-1).
		Vector3 vec01 = point1 - point0;
		Vector3 vec12 = point2 - point1;
		Vector3 vec23 = point3 - point2;
		Vector3 vec30 = point0 - point3;
		
		material.SetVector("_Vec01", vec01);
		material.SetVector("_Vec12", vec12);
		material.SetVector("_Vec23", vec23);
		material.SetVector("_Vec30", vec30);
		
		
		UITexture uiTexture = GetComponent<UITexture>();
		if(uiTexture!=null)
		{
			uiTexture.material = null;
			uiTexture.material = material;
		}
		else if(GetComponent<Renderer>()!=null)
		{
			if(GetComponent<Renderer>().material != material)
			{
				GetComponent<Renderer>().material = material;
			}
		}
	}
}
