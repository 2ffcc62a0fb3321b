/*
 * Shows a copy of a map province's area mesh inside an NGUI list cell. On its first FixedUpdate it
 * finds the cell's province through ProvinceListCell and MapViewController. It then copies that
 * province's "Area" mesh into a new object under "ProvinceMesh", tints it with the cell's owner
 * colour and scales it to the cell sprite's height. Finally it sets the copy's render queue
 * relative to the draw call of the "BackgroundPanel" panel. Start loads the material that this
 * setup assigns.
 */
using UnityEngine;

public class MeshToNGUI : MonoBehaviour
{
	private const float FACTOR_PROVINCE = 0.5f;
    public GameObject testObj;
	private GameObject currentObj;
    private MapViewController mapView;
    private ProvinceListCell cell;
	private UIPanel panel;
	
	private Material mat;
	
	private UISprite provinceCell;
	
	private bool isInit;

	private void Start () {
		// Loaded once and assigned in SetMeshToThisWidget. Reading renderer.material afterwards
		// yields a per-renderer instance, and that instance takes the colour and render queue.
		mat = (Material) Resources.Load("Materials/GUIProvince");
	}

	void SetMeshToThisWidget(GameObject obj)
	{
		if (obj != null)
		{
			// The cell sprite's height is the size the mesh is scaled to.
			provinceCell = transform.FindChild("ProvinceCell").GetComponent<UISprite>();
			float h = provinceCell.height;
	
			currentObj = new GameObject("AreaUI");
			currentObj.AddComponent<MeshFilter>();
			currentObj.AddComponent<MeshRenderer>();
			currentObj.GetComponent<MeshFilter>().mesh = obj.GetComponent<MeshFilter>().mesh;
			currentObj.transform.parent = transform.FindChild("ProvinceMesh");
			currentObj.layer = 8;
			currentObj.transform.localScale = Vector3.one;
			currentObj.transform.localPosition = Vector3.zero;
			
			Mesh mesh = currentObj.GetComponent<MeshFilter>().mesh;
			Vector3 center = mesh.bounds.center;
			// Moves the mesh's bounds centre onto the parent's origin. For example, with the
			// object at the world origin and a bounds centre of (120, 40, 0), localPosition
			// becomes (-120, -40, 0).
			Vector3 v = currentObj.transform.position - center;
			currentObj.transform.localPosition += v;
	
			currentObj.renderer.material = mat; 
			currentObj.renderer.material.SetColor("_EmisColor", cell.ownerColor); 
			
			//Add parent node so that we can scale safely
			GameObject scaleNode = new GameObject();
			scaleNode.transform.position = currentObj.transform.parent.position;
			scaleNode.transform.parent = currentObj.transform.parent;
			currentObj.transform.parent = scaleNode.transform;
			
			float meshHeight = mesh.bounds.size.y;
			// Example: a cell 100 high and a mesh 20 units tall give a ratio of 5, which
			// FACTOR_PROVINCE 0.5 turns into a scale factor of 2.5.
			float scaleRatio = h / meshHeight;
			
			
			currentObj.transform.parent.localScale *= scaleRatio*FACTOR_PROVINCE;
		}
		else
		{
			
		}
	}
	
	private void Update ()
	{
		if (currentObj != null){
		}
	}
	
	private void FixedUpdate () {
		if (!isInit){
			isInit = true;
			// Looked up here rather than in Start, and only once because isInit is set first. The
			// panel is reached by walking three parents up to "BackgroundPanel".
			panel = transform.parent.parent.parent.transform.FindChild("BackgroundPanel").GetComponent<UIPanel>();
			mapView = GameObject.FindGameObjectWithTag ("MapViewController").GetComponent<MapViewController>();
            cell = GetComponent<ProvinceListCell>();
            // The selected province's _uid indexes provincesObjs, and that province's child "Area"
            // supplies the mesh.
            testObj = mapView.map.provincesObjs[cell.selectedProvince._uid].transform.FindChild("Area").gameObject;

			if (testObj != null)
			{
				SetMeshToThisWidget(testObj);
				SetUpRenderQueue();
			}
		}
	}
	
	void SetUpRenderQueue(){
		UIDrawCall dc = null;
		// Scans all NGUI draw calls; if several belong to the panel, the last match wins. With no
		// match, the material keeps its own queue.
		for (int i=0; i < UIDrawCall.list.size; i++)
			if (UIDrawCall.list[i].panel == panel){
				dc = UIDrawCall.list[i];
			}

		if (dc != null){
            // Ten below the panel's final queue, so the mesh is rendered before that draw call.
            currentObj.renderer.material.renderQueue = dc.finalRenderQueue - 10;
        }
		
	}
}
