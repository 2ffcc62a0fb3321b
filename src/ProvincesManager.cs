/*
 * Builds the visible province map under the map object. Each province polygon becomes an
 * instantiated prefab with a tessellated mesh, a 2D polygon collider and a black border line.
 * Connection lists become gray sea and land lines, and fortress and factory markers are placed for
 * levels above a threshold. Awake must run first: it loads the prefabs and materials, creates the
 * line lists and registers the "rounded" end cap that every line here uses, and OnDestroy removes
 * that cap. FixedUpdate reads the three line lists and fades lines or switches their layer
 * whenever the camera's orthographic size changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Vectrosity;

public class ProvincesManager : MonoBehaviour {

	/// <summary>
	/// Parent of every province, connection line, fortress and factory created here.
	/// </summary>
	public GameObject map;

    private Texture2D lineCap;
	private Material lineMaterial;
    private Material seaConnectionMat;
    private Material landConnectionMat;

    // Level that a province must reach to use fortress and factory
    public int IMPROVEMENT_MINIMUM_LEVEL = 10;

    // List of lines
    private List<VectorLine> lineList;
    // Keeps connection lines for later deleting
    private List<VectorLine> lineProvinceConnections;
    private List<VectorLine> lineSeaConnections;

    // List with provinces in this map
    private List<GameObject> provincesList;

    // Reserved list size
    private int LIST_RESERVE = 100;
    // Factor to avoid bug in the mesh uv
    private int UV_FACTOR = 100;

    // Layer for visible lines
	private int lineLayer = 1;

    // Load prefab reference
    private GameObject provincePrefab;

    // Load factory prefab reference
    private GameObject factoryPrefab;

    // Load fortress prefab reference
    private GameObject fortressPrefab;

    // Reference to the transform component
    private Transform cachedTransform;

    // For optimization
    private float cameraLastSize;

    // Porpotional Constant
    private float factor = 1f; // Scale Factor 100%    -    50% 0.5f

	// Use this for initialization
	void Awake () {
        Init();

        // Must be read before any line is drawn, because each VectorLine takes its width when it
        // is built.
        CalculateLineFactor();

        // Needs lineMaterial and lineCap, which Init has just loaded; every line here sets endCap
        // to this name.
        VectorLine.SetEndCap("rounded", EndCap.Mirror, lineMaterial, lineCap);
     }
	
    void OnDestroy ()
    {
        // Unregisters the shared end cap that Awake added.
        VectorLine.RemoveEndCap("rounded");
    }

    private void CalculateLineFactor ()
    {
        factor = DisplayManager.Instance.factor;
    }

    private void Init ()
    {
        cachedTransform = transform;

        lineCap = Resources.Load<Texture2D>("Materials/endCapPanzerwars");

        // Loading stops at the first prefab that fails to load, so the materials and the three
        // lists below are set only when all three prefabs exist.
        provincePrefab = Resources.Load<GameObject>("Prefabs/Game/Province");
        if (provincePrefab == null) {
            return;
        }

        factoryPrefab = Resources.Load<GameObject>("Prefabs/Game/Factory");
        if (factoryPrefab == null) {
            return;
        }

        fortressPrefab = Resources.Load<GameObject>("Prefabs/Game/Fortress");
        if (fortressPrefab == null) {
            return;
        }

        lineMaterial = Resources.Load<Material>("Materials/ThickLinePanzerwars");

        seaConnectionMat = Resources.Load<Material>("Materials/SeaConnections");

        landConnectionMat = Resources.Load<Material>("Materials/LandConnections");

        provincesList = new List<GameObject>(LIST_RESERVE);

        lineList = new List<VectorLine>();
        lineProvinceConnections = new List<VectorLine>();
        lineSeaConnections = new List<VectorLine>();
    }

    public GameObject AddFortress (int lvl, Vector2 pos)
    {
        GameObject _instantiated = null;

        if (lvl > IMPROVEMENT_MINIMUM_LEVEL) {
            // Negates y into world space and puts the marker at z -9, so pos (3, 4) gives (3, -4,
            // -9).
            Vector3 _position = new Vector3(pos.x, pos.y * -1, -9);

            _instantiated = Object.Instantiate (fortressPrefab, _position, Quaternion.identity) as GameObject;

            _instantiated.transform.parent = map.transform;

            Transform _image = _instantiated.transform.FindChild ("Fortress_Image");
            Animator _imageAnimator = _image.GetComponent<Animator> ();

            // The animator receives the raw level through the "FortressLevel" integer.
            _imageAnimator.SetInteger("FortressLevel", lvl);
        }

        return _instantiated;
    }

    public GameObject AddFactory (int lvl, Vector2 pos)
    {
        GameObject _instantiated = null;

        // Same threshold and placement as AddFortress, passing the level to the "FactoryLevel"
        // animator parameter.
        if (lvl> IMPROVEMENT_MINIMUM_LEVEL) {
            Vector3 _position = new Vector3(pos.x, pos.y * -1, -9);

            _instantiated = Object.Instantiate (factoryPrefab, _position, Quaternion.identity) as GameObject;

            _instantiated.transform.parent = map.transform;

            Transform _image = _instantiated.transform.FindChild ("Factory_Image");
            Animator _imageAnimator = _image.GetComponent<Animator> ();

            _imageAnimator.SetInteger("FactoryLevel", lvl);
        }

        return _instantiated;
    }

	public GameObject AddProvince (Vector3[] provinceVertices) {

        // Create Province Area
        GameObject _areaGameObject = CreateProvinceArea (provinceVertices);

        return _areaGameObject; 
    }

    //    /////////////////
    //   //  Province   //
    //  /////////////////

    private GameObject CreateProvinceArea(Vector3[] provinceVertices)
    {
        GameObject worldAreaInstance = (GameObject)Object.Instantiate (provincePrefab);

        GameObject _area = worldAreaInstance.transform.FindChild ("Area").gameObject;
        if (_area == null)
            return null;

        MeshFilter _meshFilter = _area.GetComponent<MeshFilter> ();
        // GenerateMesh negates y in provinceVertices in place, so the collider and border built
        // next from the same array use the flipped coordinates.
        _meshFilter.mesh = GenerateMesh (provinceVertices);

        GenerateCollider (provinceVertices, _area);

        MeshRenderer _meshRenderer = _area.GetComponent<MeshRenderer> ();

        DrawBorder (provinceVertices, worldAreaInstance.transform);

        provincesList.Add (worldAreaInstance);

        worldAreaInstance.transform.parent = map.transform;

        return worldAreaInstance;
    }


    private Mesh GenerateMesh (Vector3[] provinceVertices)
    {
        Mesh _mesh = new Mesh ();

        Tesselation _tesselation = new Tesselation ();

        _tesselation.Tesselate (provinceVertices);

        int[] _indexList = _tesselation.m_VertexIndexList.ToArray();
        Vector3[] _verts = _tesselation.verts.ToArray();

        // UVs come from the unflipped coordinates, because the loop takes them before negating y.
        Vector2[] _uvs = new Vector2[provinceVertices.Length];

        for (int i = 0; i < provinceVertices.Length; i ++) {
            _uvs[i] = new Vector2(provinceVertices[i].x/UV_FACTOR, provinceVertices[i].y/UV_FACTOR);

            // reverse y points
            provinceVertices[i].y *= -1;
        }

        // Revert drawing mesh to make it face foward
        System.Array.Reverse (_indexList);

        // The tessellator's indices are positions in provinceVertices, so they still match after
        // the in-place y flip; only the triangle winding had to be reversed.
        _mesh.vertices = provinceVertices;
        _mesh.triangles = _indexList;
        _mesh.uv = _uvs;
        _mesh.RecalculateNormals ();

        return _mesh;
    }

    ////////////////////////
    /// Connections Lines ///
    ////////////////////////
    public void DrawConnections(ArrayList connections)
    {

        for (int i = 0; i < connections.Count; i++)
        {
            // The type comparison is exact, so subclasses of either connection type, like any
            // other object, draw nothing.
            if (connections[i].GetType() == typeof(SeaConnection))
            {
                SeaConnection _seaConnection = (SeaConnection)connections[i];

                Vector3[] _points = new Vector3[2];
                // Sea lines lie at z 0.5 and land lines at z -0.5, with y negated like the
                // provinces.
                _points[0] = new Vector3(_seaConnection._nodeA._position.x, _seaConnection._nodeA._position.y*-1, 0.5f);
                _points[1] = new Vector3(_seaConnection._nodeB._position.x, _seaConnection._nodeB._position.y*-1, 0.5f);
                // Width is 7 scaled by factor, ten times the land line width of 0.7.
                VectorLine _provinceLine = new VectorLine ("SeaLine", _points, Color.gray, seaConnectionMat, 7f*factor);
                _provinceLine.endCap = "rounded";
                _provinceLine.Draw3D();
                _provinceLine.vectorObject.transform.parent = map.transform;

                lineSeaConnections.Add(_provinceLine);
            } else if (connections[i].GetType() == typeof(LandConnection))
            {
                LandConnection _landConnection = (LandConnection)connections[i];

                // Translucent gray; FixedUpdate later overwrites this alpha on zoom.
                Color _colorLand = new Color(0.3f, 0.3f, 0.3f, 0.5f);
                Vector3[] _pointsLand = new Vector3[2];
                _pointsLand[0] = new Vector3(_landConnection._nodeA._position.x, _landConnection._nodeA._position.y * -1, -0.5f);
                _pointsLand[1] = new Vector3(_landConnection._nodeB._position.x, _landConnection._nodeB._position.y * -1, -0.5f);
                VectorLine _provinceLine = new VectorLine("LandLine", _pointsLand, _colorLand, landConnectionMat, 0.7f*factor);
                _provinceLine.endCap = "rounded";
                _provinceLine.Draw3D();
                _provinceLine.vectorObject.transform.parent = map.transform;

                lineProvinceConnections.Add(_provinceLine);
            }
        }

    }

    // Draws borders of each province
    private void DrawBorder(Vector3[] provinceVertices, Transform parent)
    {
        Color _lineColor = new Color(0, 0, 0, 1);

        // Holds n + 1 points so the last repeats the first and closes the outline; a triangle
        // gives four points.
        Vector3[] lines = new Vector3[provinceVertices.Length + 1];
        lines[provinceVertices.Length] = new Vector3(provinceVertices[0].x, provinceVertices[0].y, -2f);

        for (int i = 0; i < provinceVertices.Length; i++)
        {
            Vector3[] points = new Vector3[2];
            // z -2 places the border in front of the province area.
            lines[i] = new Vector3(provinceVertices[i].x, provinceVertices[i].y, -2f);
        }

        lines[provinceVertices.Length] = new Vector3(provinceVertices[0].x, provinceVertices[0].y, -2f); // fecha o poligono
        VectorLine _provinceLine = new VectorLine ("BorderLine", lines, Color.black, lineMaterial, 2f*factor/*scale*/, LineType.Continuous, Joins.Fill);
        _provinceLine.endCap = "rounded";
        _provinceLine.Draw3D ();
        // Parented to the province so it moves with it, while lineList still tracks it for fading.
        _provinceLine.vectorObject.transform.parent = parent;
        lineList.Add (_provinceLine);
    }


    /// <summary>
    /// called to optimize efficiency and reduce float operations
    /// </summary>
    void FixedUpdate()
    {

        // The work runs only on frames where the zoom changed; otherwise it costs a single
        // comparison.
        if (Camera.main.orthographicSize != cameraLastSize) {

            // Save camera size
            cameraLastSize = Camera.main.orthographicSize;

            // Change lines alpha
            foreach (VectorLine line in lineList)
            {
                // Alpha is (220 / size)^4: size 220 gives 1, size 110 gives 16, size 440 gives
                // 0.0625 and moves the line to layer 13.
                float _alpha = 220 / Camera.main.orthographicSize;
                _alpha = Mathf.Pow(_alpha, 4);
                line.SetColor(new Color(line.color.r, line.color.g, line.color.b, _alpha));

                if (line.color.a < 0.2f) {
                    // The layer test reads the line's alpha just set: below 0.2 goes to layer 13,
                    // otherwise lineLayer.
                    line.vectorObject.layer = 13;
                } else {
                    line.vectorObject.layer = lineLayer;
                }
            }

            foreach (VectorLine line in lineProvinceConnections) {
                // Alpha is (43 / size)^4, and any value above 0.3 becomes 0.5, so size 43 gives 1
                // then 0.5, while size 86 gives 0.0625 and layer 13.
                float _alpha = 43 / Camera.main.orthographicSize;
                _alpha = Mathf.Pow(_alpha, 4);
                if (_alpha > 0.3f) {
                    _alpha = 0.5f;
                }
                line.SetColor(new Color(line.color.r, line.color.g, line.color.b, _alpha));

                if (line.color.a < 0.2f) {
                    line.vectorObject.layer = 13;
                } else {
                    line.vectorObject.layer = lineLayer;
                }
            }

            foreach (VectorLine line in lineSeaConnections) {
                // Sea line colors are never changed; this alpha only picks the layer, so size 500
                // gives 0.0625 and layer 13.
                float _alpha = 250 / Camera.main.orthographicSize;
                _alpha = Mathf.Pow(_alpha, 4);

                if (_alpha < 0.2f) {
                    line.vectorObject.layer = 13;
                } else {
                    line.vectorObject.layer = lineLayer;
                }
            }

        }

    }

    void GenerateCollider (Vector3[] provinceVertices, GameObject province)
    {
        // Uses the collider already on the prefab's Area child.
        PolygonCollider2D col = province.GetComponent <PolygonCollider2D>();

        Vector2[] colVert = new Vector2[provinceVertices.Length];

        for (int i = 0; i < provinceVertices.Length; i++)
        {
            // Drops z; x and y are already flipped by GenerateMesh.
            colVert[i] = new Vector2(provinceVertices[i].x, provinceVertices[i].y);
        }

        // Replaces path 0 only.
        col.SetPath(0, colVert);
    }

}
