/*
 * Sends four clipping corners and the edge vectors between them to a lazily created material, then
 * gives that material to a UITexture on the same object, or else to its Renderer. The corners are
 * offset by the target's world position, or by nothing when no target is set. SetMaterialProperty
 * runs on Start, Update, OnEnable and OnDisable, but it only writes values when one of the four
 * points differs from its cached copy, so moving only the target does not refresh the corners.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FGAlphaBlendClip : MonoBehaviour {

	public Transform target;
	public Vector3 point0;
	public Vector3 point1;
	public Vector3 point2;
	public Vector3 point3;
	
	private Material mMat;
	private Shader mShader;

	/// <summary>
	/// Last point values written to the material, compared on each call to decide whether anything
	/// needs rewriting.
	/// </summary>
	private Vector3 cache_p0;
	private Vector3 cache_p1;
	private Vector3 cache_p2;
	private Vector3 cache_p3;

	// Use this for initialization
	void Start () {
		SetMaterialProperty();
	}
	
	// Update is called once per frame
	void Update () {
		
		SetMaterialProperty();
	}
	
	void OnEnable()
	{
		SetMaterialProperty();
	}
	
	void OnDisable()
	{
		SetMaterialProperty();
	}
	
	void OnDestroy()
	{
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
			// Once the material exists, its shader is returned; until then the named shader is
			// looked up once and kept in mShader, which the material getter uses to build mMat.
			if ( mMat != null ) return mMat.shader;
			if (mShader == null) mShader = Shader.Find("Lannovia/Alpha Blended Clipping");
			return mShader;
		}
	}
	
	private void SetMaterialProperty()
	{
		if( material == null )
			return;
	
		if(cache_p0!=point0 || cache_p1!=point1 || cache_p2!=point2 || cache_p3!=point3)
		{
			cache_p0 = point0;
			cache_p1 = point1;
			cache_p2 = point2;
			cache_p3 = point3;
			
			Vector3 targetpos;
			
			if(target==null)
				targetpos = Vector3.zero;
			else
				targetpos = target.position;
			
			material.SetVector("_ClipP0", targetpos + point0);
			material.SetVector("_ClipP1", targetpos + point1);
			material.SetVector("_ClipP2", targetpos + point2);
			material.SetVector("_ClipP3", targetpos + point3);
			
			// The edges run 0→1→2→3→0 and use the raw points, because the target offset cancels
			// out in each difference.
			material.SetVector("_Vec01", point1-point0);
			material.SetVector("_Vec12", point2-point1);
			material.SetVector("_Vec23", point3-point2);
			material.SetVector("_Vec30", point0-point3);
			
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
}
