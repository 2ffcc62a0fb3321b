/*
 * Shows the selected province's outline inside an NGUI dialog by copying the mesh of that
 * province's "Area" object onto a new child under ProvinceWindowBackground/ProvinceMap. On the
 * first FixedUpdate with isInit false, it removes the previous copy, finds the map controller and
 * dialog, and looks up the province by the dialog's current model uid. SetMeshToThisWidget then
 * builds, centres, tints and scales the copy. SetUpRenderQueue then places it relative to the
 * panel's draw call. Setting isInit back to false rebuilds the view on the next FixedUpdate.
 */
using UnityEngine;

public class MeshToNGUIProvinceView : MonoBehaviour
{
    private const float FACTOR_PROVINCE = 0.4f;

    #region Test Variables
    public GameObject testObj;
    private GameObject currentObj;
    #endregion

    private MapViewController mapView;
    private ProvinceViewDialog dialog;
    private UIPanel panel = null;
    private Vector3 originScale = Vector3.one;

    private Material mat;
    private UISprite provinceWindowBackground;
    public bool isInit = false;
    void Start()
    {
        mat = Resources.Load<Material>("Materials/GUIProvince");
        // Keeps the unscaled ProvinceMap scale so each rebuild starts from it rather than
        // compounding earlier factors.
        originScale = transform.FindChild("ProvinceWindowBackground/ProvinceMap").localScale;
    }

    void SetMeshToThisWidget(GameObject obj)
    {
        if (obj != null)
        {
            provinceWindowBackground = transform.FindChild("ProvinceWindowBackground").GetComponent<UISprite>();
            var tex_size = provinceWindowBackground.height;

            currentObj = new GameObject("AreaUI");
            currentObj.AddComponent<MeshFilter>();
            currentObj.AddComponent<MeshRenderer>();
            currentObj.GetComponent<MeshFilter>().mesh = obj.GetComponent<MeshFilter>().mesh;
            currentObj.transform.parent = transform.FindChild("ProvinceWindowBackground/ProvinceMap");
            currentObj.layer = 8;
            currentObj.transform.localScale = Vector3.one;
            currentObj.transform.localPosition = Vector3.zero;
            Mesh mesh = currentObj.GetComponent<MeshFilter>().sharedMesh;
            var center = mesh.bounds.center;
            // Offsets the copy by its world position minus the mesh's bounds centre, which shifts
            // the mesh relative to ProvinceMap's origin.
            var worigin = currentObj.transform.position - center;
            currentObj.transform.localPosition += worigin;
            currentObj.renderer.material = mat;

            var mcol = new Color(243f / 255f, 163f / 255f, 22f / 255f, 0.3f);
            currentObj.renderer.material.SetColor("_EmisColor", mcol);



            //Resize
            var mesh_size = mesh.bounds.size.y;
            // Example: a 200-pixel background and a mesh 4 units tall give factor 50, so
            // ProvinceMap is scaled to originScale × 50 × 0.4 = originScale × 20.
            var factor = tex_size / mesh_size;

            currentObj.transform.parent.localScale = originScale;
            currentObj.transform.parent.localScale *= factor * FACTOR_PROVINCE;
        }
    }

    void FixedUpdate()
    {
        if (!isInit)
        {
            if (currentObj != null)
            {
                // Reading renderer.material earlier made a per-renderer copy of the material, so
                // that copy is destroyed here.
                if (currentObj.renderer.sharedMaterial != mat)
                {
                    Destroy(currentObj.renderer.sharedMaterial);
                }
                NGUITools.Destroy(currentObj);
            }
            isInit = true;
            panel = gameObject.GetComponent<UIPanel>();
            mapView = GameObject.FindGameObjectWithTag("MapViewController").GetComponent<MapViewController>();
            dialog = this.GetComponent<ProvinceViewDialog>();
            testObj = mapView.map.provincesObjs[dialog.currentProvModel._uid].transform.FindChild("Area").gameObject;
            if (testObj != null)
            {
                SetMeshToThisWidget(testObj);
                SetUpRenderQueue();
            }
        }
    }

    void SetUpRenderQueue()
    {
        UIDrawCall dc = null;
        // If several draw calls belong to this panel, the last one in the list wins.
        for (int i = 0; i < UIDrawCall.list.size; ++i)
        {
            if (UIDrawCall.list[i].panel == panel)
            {
                dc = UIDrawCall.list[i];
            }
        }

        if (dc != null)
        {
            // One below the panel's final queue, so the mesh renders just before that draw call.
            currentObj.renderer.material.renderQueue = dc.finalRenderQueue - 1;
        }

    }

}
