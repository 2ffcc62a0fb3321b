/*
 * Shows a province area mesh, with a fixed semi-transparent tint, inside the
 * "ProvinceWindowBackground/ProvinceMap" node of an army dialog. The public field testObj is the
 * mesh source. Whenever isInit is false, the next FixedUpdate destroys the previous copy and its
 * material instance and builds a new copy from testObj. It then rescales the map node from the
 * scale saved in Start and sets the render queue one below this object's own panel draw call.
 * Repeated rebuilds therefore neither stack meshes nor compound the scale.
 */
using UnityEngine;

public class MeshToNGUIArmyView : MonoBehaviour
{
	private const float FACTOR_PROVINCE = 0.4f;
    public GameObject testObj;
	private GameObject currentObj;
    private MapViewController mapView;
    private ArmyAttackView dialog;
	private UIPanel panel;
	
	private Material mat;
	
	private UISprite provinceWindowBackground;
	
	/// <summary>
	/// Setting this to false from outside triggers a full rebuild on the next FixedUpdate.
	/// </summary>
	public bool isInit;

	private Vector3 originScale = Vector3.one;
	
	private void Start () {
		mat = (Material) Resources.Load("Materials/GUIProvince");
		// Saved so that each rebuild starts from this scale instead of multiplying the previous
		// result.
		originScale = transform.FindChild("ProvinceWindowBackground/ProvinceMap").localScale;
	}

	void SetMeshToThisWidget(GameObject obj)
	{
		if (obj != null)
		{
			provinceWindowBackground = transform.FindChild("ProvinceWindowBackground").GetComponent<UISprite>();
			float h = provinceWindowBackground.height;
	
			currentObj = new GameObject("AreaUI");
			currentObj.AddComponent<MeshFilter>();
			currentObj.AddComponent<MeshRenderer>();
			currentObj.GetComponent<MeshFilter>().mesh = obj.GetComponent<MeshFilter>().mesh;
			currentObj.transform.parent = transform.FindChild("ProvinceWindowBackground/ProvinceMap");
			currentObj.layer = 8;
			currentObj.transform.localScale = Vector3.one;
			currentObj.transform.localPosition = Vector3.zero;
			
			Mesh mesh = currentObj.GetComponent<MeshFilter>().sharedMesh;
			Vector3 center = mesh.bounds.center;
			Vector3 v = currentObj.transform.position - center;
			
			currentObj.transform.localPosition += v;
	
			currentObj.renderer.material = mat; 
			// Channel values are 0–255 divided by 255; an alpha of 0.3 leaves the area
			// semi-transparent.
			Color col = new Color(243.0f/255.0f, 163.0f/255.0f, 22.0f/255.0f, 0.3f);
			currentObj.renderer.material.SetColor("_EmisColor", col); 
			
			float meshHeight = mesh.bounds.size.y;
			float scaleRatio = h / meshHeight;
			
			// Reset first, then scaled. Example: a background 300 high and a mesh 60 units tall
			// give 5, times FACTOR_PROVINCE 0.4 gives 2, so ProvinceMap ends at twice its saved
			// scale.
			currentObj.transform.parent.localScale = originScale;
			currentObj.transform.parent.localScale *= scaleRatio*FACTOR_PROVINCE;
		}
		else
		{
			
		}
	}
	
	private void FixedUpdate () {
		if (!isInit){
			if (currentObj != null){
				// Once renderer.material has created an instance, the shared material is no longer
				// mat. That instance is destroyed explicitly, because destroying the GameObject
				// does not free it.
				if (currentObj.renderer.sharedMaterial != mat)
					Destroy(currentObj.renderer.sharedMaterial);
				NGUITools.Destroy(currentObj);
			}
			isInit = true;
			panel = gameObject.GetComponent<UIPanel>();
			mapView = GameObject.FindGameObjectWithTag ("MapViewController").GetComponent<MapViewController>();
            dialog = GetComponent<ArmyAttackView>();

			if (testObj != null)
			{
				SetMeshToThisWidget(testObj);
				SetUpRenderQueue();
			}
		}
	}
	
	void SetUpRenderQueue(){
		UIDrawCall dc = null;
		for (int i=0; i < UIDrawCall.list.size; i++)
			if (UIDrawCall.list[i].panel == panel){
				dc = UIDrawCall.list[i];
			}
		if (dc != null){
            // One below the panel's final queue, so the mesh is drawn just before that panel's
            // widgets. If no draw call matched, the queue is left unchanged.
            currentObj.renderer.material.renderQueue = dc.finalRenderQueue - 1;
        }
		
	}
}
