/*
 * Draws a strategy map from a GameState and keeps it in step with it. Each DrawGameState call
 * builds province meshes, owner colors, armies, buildings and a sea quad. A coroutine then repeats
 * about every 0.03 seconds: it moves armies, adds buildings, spreads overlapping army markers,
 * places buildings side by side and sets depth through z. Province, army, factory and fortress
 * objects live in dictionaries keyed by province uid or army unit id, and allObjs is rebuilt each
 * tick for depth sorting. SetProvinceManager and SetArmyManager must run before DrawGameState, and
 * state changes arrive through the OnStateChanged message.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Province GameObjects keyed by province _uid. Only DrawProvinces adds to it; the lookup
    /// methods, the bounds code and the color and selection code read it.
    /// </summary>
    public Dictionary<int, GameObject> provincesObjs;
    /// <summary>
    /// Army marker objects keyed by army _unitId. DrawArmy adds, moves and destroys entries, and
    /// treats a key missing from the current army state as stale.
    /// </summary>
    public Dictionary<int, GameObject> armyObjs;
    
    /// <summary>
    /// Building objects keyed by province _uid, so a province holds at most one factory and one
    /// fortress object. DrawBuildings adds entries and never removes them.
    /// </summary>
    Dictionary<int, GameObject> factoryObjs;
    Dictionary<int, GameObject> fortressObjs;

    /// <summary>
    /// Materials keyed by player id and rebuilt by CalculateColors: the full primary color used for
    /// armies, a secondary tint, and two desaturated province colors, the Low one for other
    /// nations' provinces. Player id 0 never gets an entry.
    /// </summary>
    Dictionary<int, Material> playersPrimaryColors;
    Dictionary<int, Material> playerSecondaryColors;
    Dictionary<int, Material> provincePlayerColor;
    Dictionary<int, Material> provincePlayerColorLow;

    /// <summary>
    /// Every depth-sorted map object for the current tick. FillUnclutterObjects clears it and
    /// FillNotUnclutterObjects refills it, so it is complete only after both have run, which is
    /// when SortObjects reads it.
    /// </summary>
    public List<GameObject> allObjs;

    /// <summary>
    /// Null until DrawGameState or an OnStateChanged message sets it. The update loop skips all
    /// work while it or its map data is missing.
    /// </summary>
    GameState currentState = null;
    int ownNationID;
    Material seaMat;
    ProvincesManager provinceManager;
    public ArmyManager armyManager;
    GameObject bubblePrefab;

	/// <summary>
	/// Province _uid to the unit ids of armies located there. Only provinces with a non-null
	/// garrison get an entry, and the whole map is rebuilt from scratch each tick.
	/// </summary>
	Dictionary<int, List<int>> armyToProvince;
    /// <summary>
    /// Tuning for the army spreading. scaleFactor enters the spread scale in FillUnclutterObjects.
    /// min and max are offset limits before scaling, and pow shrinks them on each of the four
    /// rounds in CorrectPositions.
    /// </summary>
    public float min = 10, max=50, pow=0.7f, scaleFactor=0.4f;
    /// <summary>
    /// Stays true until the first DrawArmy pass that gets past its readiness checks. While it is
    /// true, new own armies are created with the start flag and get a delayed animation start.
    /// </summary>
    public bool isStart = true;

    public GameObject arrow;

    float lastTimeCoroutine = 0;
    private float deltaTimeCoroutine;

    /// <summary>
    /// Static bounds of the drawn map and of the sea quad around it, so they can be read without a
    /// MapManager reference. mapMin and mapMax come from the province Area renderers; seaMin and
    /// seaMax come from DrawSea.
    /// </summary>
    static public Vector2 mapMax = Vector2.zero, mapMin = Vector2.zero, seaMax = Vector2.zero, seaMin = Vector2.zero;
    /// <summary>
    /// Every collection is created here so later methods, and the loop started in Start, never see
    /// them null. The arrow is found by tag and may be null if no object has that tag; DisableArrow
    /// checks for this.
    /// </summary>
    void Awake(){
        armyToProvince = new Dictionary<int, List<int>>();
        this.allObjs = new List<GameObject>();
        provincesObjs = new Dictionary<int, GameObject>();
        armyObjs = new Dictionary<int, GameObject>();
        
        factoryObjs = new Dictionary<int, GameObject>();
        fortressObjs = new Dictionary<int, GameObject>();
        
        seaMat = Resources.Load<Material>("Materials/Sea");

        bubblePrefab = Resources.Load<GameObject>("Prefabs/Game/TimeBubble");
        arrow = GameObject.FindGameObjectWithTag("Arrow");
    }

    // Use this for initialization
    void Start()
    {
        StartMapUpdate();
    }
    
    void StartMapUpdate()
    {
        StopMapUpdate();
        StartCoroutine("MapUpdate");
    }
    
    void StopMapUpdate()
    {
        StopCoroutine("MapUpdate");
    }
    
    /// <summary>
    /// The loop is started and stopped by name, because StopCoroutine with a string only stops
    /// coroutines started with the same string. Starting stops a running loop first, since the
    /// engine also calls this with false after Awake, before Start.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused)
            StopMapUpdate();
        else
            StartMapUpdate();
    }

    void OnDestroy()
    {
        StopMapUpdate();
    }

    void OnEnable()
    {
        // Added here and removed in OnDisable, so each enable adds one listener. The handler only
        // swaps currentState and refreshes colors and the arrow.
        Messenger<GameState,GameStateType>.AddListener("OnStateChanged", OnStateChanged);
    }

    void OnDisable()
    {
        Messenger<GameState, GameStateType>.RemoveListener("OnStateChanged", OnStateChanged);
        DisableArrow();
    }

    /// <summary>
    /// Rebuilds the four material dictionaries from the current players, replacing the earlier
    /// ones. Every material is a new copy of the Dummy material, so setting its color leaves the
    /// loaded asset unchanged. Dictionary.Add throws if two profiles share a _playerId.
    /// </summary>
    void CalculateColors() {
        playersPrimaryColors = new Dictionary<int, Material>();
        playerSecondaryColors = new Dictionary<int, Material>();
        provincePlayerColor = new Dictionary<int, Material>();
        provincePlayerColorLow = new Dictionary<int, Material>();
        
        foreach (KeyValuePair<int, PlayerProfile> item in currentState.playerState._players)
        {
            // Player id 0 gets no colors. Its provinces keep their default material, and DrawArmy
            // never creates markers for its armies.
            if (item.Value._playerId != 0) {
                int colour = item.Value._primaryColor;
                // The primary color is packed as 0xRRGGBB: bits 16-23 are red, 8-15 green and 0-7
                // blue. For 0xFF8000 the tint is (1, 0.502, 0).
                Color tintColour = new Color(((colour >> 16) & 255) / 255f, ((colour >> 8) & 255) / 255f, (colour & 255) / 255f, 1);

                Material matPrimary = new Material(Resources.Load<Material>("Materials/NationColors/Dummy"));
                matPrimary.color = tintColour;
                playersPrimaryColors.Add(item.Value._playerId, matPrimary);

                // Moves each channel halfway toward the mean of the three channels, which lowers
                // saturation and keeps brightness. For (1, 0.502, 0) the mean is 0.501 and the
                // result is about (0.750, 0.501, 0.250).
                float intensity = (tintColour.r + tintColour.g + tintColour.b) / 3;
                float alpha = 0.5f;
                tintColour.r = (tintColour.r - intensity) * alpha + intensity;
                tintColour.g = (tintColour.g - intensity) * alpha + intensity;
                tintColour.b = (tintColour.b - intensity) * alpha + intensity;
                matPrimary = new Material(Resources.Load<Material>("Materials/NationColors/Dummy"));
                matPrimary.color = tintColour;
                provincePlayerColor.Add(item.Value._playerId, matPrimary);

                // Applied to the already halved tint, whose mean is unchanged, so the Low color
                // keeps 0.5 × 0.45 = 0.225 of the original deviation. The example gives about
                // (0.613, 0.501, 0.389).
                float alphaLow = 0.45f;
                tintColour.r = (tintColour.r - intensity) * alphaLow + intensity;
                tintColour.g = (tintColour.g - intensity) * alphaLow + intensity;
                tintColour.b = (tintColour.b - intensity) * alphaLow + intensity;
                matPrimary = new Material(Resources.Load<Material>("Materials/NationColors/Dummy"));
                matPrimary.color = tintColour;
                provincePlayerColorLow.Add(item.Value._playerId, matPrimary);

                colour = item.Value._secondaryColor;
                // The secondary color is read with red from the low byte and blue from bits 16-23,
                // the reverse of the primary one.
                tintColour = new Color((colour & 255) / 255f, ((colour >> 8) & 255) / 255f, ((colour >> 16) & 255) / 255f, 1);
                // Each channel is pulled three quarters of the way toward 0.85, so every channel
                // ends in [0.6375, 0.8875]: 0 becomes 0.6375 and 1 becomes 0.8875.
                tintColour.r = ((tintColour.r - .85f) / 4) + .85f;
                tintColour.g = ((tintColour.g - .85f) / 4) + .85f;
                tintColour.b = ((tintColour.b - .85f) / 4) + .85f;
                matPrimary = new Material(Resources.Load<Material>("Materials/NationColors/Dummy"));
                matPrimary.color = tintColour;
                playerSecondaryColors.Add(item.Value._playerId, matPrimary);
            }
        }
    }

    /// <summary>
    /// Hands the map's connection data to the ProvincesManager, so SetProvinceManager must have run
    /// first.
    /// </summary>
    void DrawConnections() {
        provinceManager.DrawConnections(currentState.map._connections);
    }

    /// <summary>
    /// Takes the union of the Area renderer bounds of all province objects and stores it in the
    /// static mapMin and mapMax, which DrawSea reads next. Every province object needs an Area
    /// child with a renderer.
    /// </summary>
    void CalculateMapSize() { // despues de dibujar provincias

        float maxX = 0, maxY = 0, minX = 0, minY = 0;
        float[] xMax = new float[provincesObjs.Count];
        float[] yMax = new float[provincesObjs.Count];
        float[] xMin = new float[provincesObjs.Count];
        float[] yMin = new float[provincesObjs.Count];
        int i = 0;
        foreach (KeyValuePair<int, GameObject> item in provincesObjs) {
            Transform obj = item.Value.transform.FindChild("Area");
            xMax[i] = obj.renderer.bounds.max.x;
            yMax[i] = obj.renderer.bounds.max.y;
            xMin[i] = obj.renderer.bounds.min.x;
            yMin[i] = obj.renderer.bounds.min.y;
            i++;
        }
        maxX = Mathf.Max(xMax);
        maxY = Mathf.Max(yMax);
        minX = Mathf.Min(xMin);
        minY = Mathf.Min(yMin);

        mapMax = new Vector2(maxX, maxY);
        mapMin = new Vector2(minX, minY);

    }

    /// <summary>
    /// Adds one quad on a new Sea object under the province map, reaching 700 units past the map
    /// bounds on every side at z 15. For a map from (0, 0) to (1000, 800) the quad spans (-700,
    /// -700) to (1700, 1500). Each call creates another Sea object.
    /// </summary>
    void DrawSea() {
        GameObject sea = new GameObject("Sea");
        sea.transform.parent = provinceManager.map.transform;
        MeshFilter meshFilter = sea.AddComponent<MeshFilter>();
        MeshRenderer meshRenderer = sea.AddComponent<MeshRenderer>();
        Mesh mesh = new Mesh();

        float sizeDown = 700;
        Vector3[] newVertices = new Vector3[4];
        newVertices[0] = new Vector3(mapMin.x-sizeDown, mapMin.y - sizeDown, 15);	// LEFT BOTTOM
        newVertices[1] = new Vector3(mapMin.x - sizeDown, mapMax.y + sizeDown, 15);	// LEFT TOP
		newVertices[2] = new Vector3(mapMax.x + sizeDown, mapMax.y + sizeDown, 15);		// RIGHT TOP
		newVertices[3] = new Vector3(mapMax.x + sizeDown, mapMin.y - sizeDown, 15);		// RIGHT BOTTOM

        seaMax = new Vector2(mapMax.x + sizeDown, mapMax.y + sizeDown);
        seaMin = new Vector2(mapMin.x - sizeDown, mapMin.y - sizeDown);

        Vector2[] newUV = new Vector2[4];
        newUV[0] = new Vector2(0, 0);
        // The texture coordinates run to 25 across and 20 up, so the quad covers that many texture
        // widths and heights.
        newUV[1] = new Vector2(0, 20);
        newUV[2] = new Vector2(25, 20);
        newUV[3] = new Vector2(25, 0);

		int[] newTriangles = new int[6];
		// Two triangles, 0-1-2 and 0-2-3, share the diagonal from the left bottom to the right top
		// corner.
		newTriangles[0] = 0;
		newTriangles[1] = 1;
		newTriangles[2] = 2;
		newTriangles[3] = 0;
		newTriangles[4] = 2;
		newTriangles[5] = 3;
		
		mesh.vertices = newVertices;
		mesh.triangles = newTriangles;
		mesh.uv = newUV;
		
		meshFilter.mesh = mesh;

        // sharedMaterial assigns the loaded Sea material itself rather than a per-renderer copy.
        meshRenderer.sharedMaterial = seaMat;


	}
    /// <summary>
    /// Moves the arrow to a world position and restarts its TweenArrow animation. Unlike
    /// DisableArrow, it needs the arrow to exist.
    /// </summary>
    void SetupArrow(Vector3 pos) {
        arrow.transform.position = pos;
        arrow.GetComponent<TweenArrow>().StartTween();
    }

    public void DisableArrow() {
        if (arrow != null)
        {
            arrow.GetComponent<ScaleArrow>().GoSleep();
        }
    }

    /// <summary>
    /// Creates one mesh object per province and colors it by owner. It then aims the camera at the
    /// player's own province with the largest garrison, or at the whole map when there is none.
    /// UpdateProvincesColor sets the province colors again at the end.
    /// </summary>
    void DrawProvinces() {
        foreach (KeyValuePair<int, Province> item in currentState.map._provinces)
        {
            Vector3[] points = new Vector3[item.Value._border.NumPoints];
            for (int i = 0; i < points.Length; i++)
            {
                // Border coordinates are flat x, y pairs, and point i reads Coords[2i] and
                // Coords[2i+1]. For Coords {0, 0, 10, 0, 10, 5} the points are (0,0), (10,0) and
                // (10,5), all at z 0.
                points[i].x = item.Value._border.Coords[(i * 2)];
                points[i].y = item.Value._border.Coords[(i * 2) + 1];
                points[i].z = 0f;
            }

            GameObject newProvince = provinceManager.AddProvince(points);
            if (provincePlayerColor.ContainsKey(item.Value._provinceState._ownerId))
                newProvince.transform.FindChild("Area").GetComponent<Renderer>().sharedMaterial = provincePlayerColor[item.Value._provinceState._ownerId];

            // A province uid that is already present keeps its first object, and the new one is
            // not stored.
            if (newProvince != null && !provincesObjs.ContainsKey(item.Value._uid))
                provincesObjs.Add(item.Value._uid,newProvince);
        }

        int maxGarr = 0;
        int idMain = -1;
        // The strict > keeps the first province found among equal garrisons. A province qualifies
        // only with a garrison size above 0.
        foreach (KeyValuePair<int, GameObject> item in provincesObjs)
        {
            if (currentState.map._provinces[item.Key]._provinceState._ownerId == ownNationID &&
                currentState.map._provinces[item.Key]._provinceState._garrison != null &&
                currentState.map._provinces[item.Key]._provinceState._garrison._size > maxGarr) {
                    maxGarr = currentState.map._provinces[item.Key]._provinceState._garrison._size;
                    idMain = item.Key;
            }
        }

        // An id of 0 or below counts as no province found.
        if (idMain > 0)
        {
            Transform selectedProvKey = GetSelectedProvinceObject(idMain).transform.FindChild("Area");
            // Asks the camera to move to the center of the chosen province's Area and zoom by its
            // height, then marks the province selected and shows the arrow on it.
            Messenger<Vector3, float, float>.Broadcast("OnMoveZoomTo", selectedProvKey.renderer.bounds.center,selectedProvKey.renderer.bounds.size.y,.2f);
            Messenger<Transform>.Broadcast("OnSelected", selectedProvKey);


            arrow.GetComponent<ScaleArrow>().WakeUp();
            SetupArrow(selectedProvKey.renderer.bounds.center);
        }
        else
        {
            DisableArrow();
            // Repeats the bounds computation of CalculateMapSize so the camera can frame the whole
            // map.
            float maxX = 0, maxY = 0, minX = 0, minY = 0;
            float[] xMax = new float[provincesObjs.Count];
            float[] yMax = new float[provincesObjs.Count];
            float[] xMin = new float[provincesObjs.Count];
            float[] yMin = new float[provincesObjs.Count];
            int i = 0;
            foreach (KeyValuePair<int, GameObject> item in provincesObjs)
            {
                Transform obj = item.Value.transform.FindChild("Area");
                xMax[i] = obj.renderer.bounds.max.x;
                yMax[i] = obj.renderer.bounds.max.y;
                xMin[i] = obj.renderer.bounds.min.x;
                yMin[i] = obj.renderer.bounds.min.y;
                i++;
            }
            maxX = Mathf.Max(xMax);
            maxY = Mathf.Max(yMax);
            minX = Mathf.Min(xMin);
            minY = Mathf.Min(yMin);

            mapMax = new Vector2(maxX, maxY);
            mapMin = new Vector2(minX, minY);


            // Centers on the middle of the map with a zoom of its height / 1.7. Bounds (0, 0) to
            // (1000, 850) give center (500, 425, 0) and zoom 500.
            Messenger<Vector3, float, float>.Broadcast("OnMoveZoomTo", new Vector3(minX + (maxX - minX) / 2, minY + (maxY - minY) / 2, 0), Mathf.Abs(maxY - minY) / 1.7f, .2f);
        }

        UpdateProvincesColor();
    }

    /// <summary>
    /// Starts each tick's object collection by clearing allObjs. It then groups existing army
    /// markers by the garrisoned province they stand in and spreads overlapping ones apart. Finding
    /// the armies scans every army once per garrisoned province.
    /// </summary>
    void FillUnclutterObjects() {
        allObjs.Clear();

        armyToProvince.Clear();
        foreach (Province prov in currentState.map._provinces.Values)
        {
            if (prov._provinceState._garrison != null)
            {
                List<int> li = new List<int>();
                armyToProvince.Add(prov._uid, li);
                foreach (Army army in currentState.armyState._armies.Values)
                {
                    if (army._locationId == prov._uid)
                    {
                        li.Add(army._unitId);
                    }
                }
            }
        }

        foreach(List<int> provinceArmyIDS in armyToProvince.Values)
        {
            List<GameObject> provinceArmyObjs = new List<GameObject>();
            foreach (int ida in provinceArmyIDS)
            {
                if (armyObjs.ContainsKey(ida))
                {
                    provinceArmyObjs.Add(armyObjs[ida]);
                }
            }

            // The spread scale follows the camera zoom: orthographicSize 40 with scaleFactor 0.4
            // gives sqrt(16) = 4. Camera.main needs a camera tagged MainCamera.
            float size = Camera.main.orthographicSize;

            Unclutter(provinceArmyObjs, Mathf.Sqrt(size * scaleFactor));
        }
    }

    /// <summary>
    /// Adds all army markers, fortresses, factories and battle fires to allObjs for sorting. It
    /// also places each building at or above the minimum level relative to its province point.
    /// Province y is negated for world space, as it is everywhere in this class.
    /// </summary>
    void FillNotUnclutterObjects() {
        foreach (GameObject item in armyObjs.Values)
            allObjs.Add(item);

        foreach (KeyValuePair<int, GameObject> item in fortressObjs)
        {
            ProvinceState state = currentState.map._provinces[item.Key]._provinceState;
            Army garr = state._garrison;
            ProvinceUpgrade fortUp = null;
            if (state._upgrades.ContainsKey(Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS()))
                fortUp = state._upgrades[Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS()];
            ProvinceUpgrade factUp = null;
            if (state._upgrades.ContainsKey(Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()))
                factUp = state._upgrades[Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()];

						// Only fortresses at or above the minimum level are moved. With a garrison
						// or visibility, the fortress eases a full scaled width right of the
						// province point. With no factory at that level it sits exactly on the
						// point. Otherwise it goes half a width right, beside the factory.
						if (fortUp != null && fortUp._condition >= provinceManager.IMPROVEMENT_MINIMUM_LEVEL) { // si esta desacotado
                if ((garr != null && garr._size > 0) || state._visible) // si tiene armada o esta visible
                {
                    float posX = currentState.map._provinces[item.Key]._position.x + item.Value.GetComponent<UnitScale>().colBounds.size.x * item.Value.GetComponent<UnitScale>().factor;
                    // Lerp with 0.3 covers 30% of the remaining distance each tick, so a gap of 10
                    // becomes 7, then 4.9.
                    item.Value.transform.position = Vector3.Lerp(item.Value.transform.position, new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0), .3f);
                }else if (factUp == null || factUp._condition < provinceManager.IMPROVEMENT_MINIMUM_LEVEL){ // si no tiene factory
                    float posX = currentState.map._provinces[item.Key]._position.x;
                    item.Value.transform.position = new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0);
                }else { // si tiene factory y no tiene armada ni esta visible
                    float posX = currentState.map._provinces[item.Key]._position.x + item.Value.GetComponent<UnitScale>().colBounds.size.x / 2 * item.Value.GetComponent<UnitScale>().factor;
                    item.Value.transform.position = Vector3.Lerp(item.Value.transform.position, new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0), .3f);
                }
            }
            allObjs.Add(item.Value);
        }

        foreach (KeyValuePair<int, GameObject> item in factoryObjs)
        {
            ProvinceState state = currentState.map._provinces[item.Key]._provinceState;
            Army garr = state._garrison;
            ProvinceUpgrade fortUp = null;
            if (state._upgrades.ContainsKey(Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS()))
                fortUp = state._upgrades[Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS()];
            ProvinceUpgrade factUp = null;
            if (state._upgrades.ContainsKey(Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()))
                factUp = state._upgrades[Province_upgrade_t.PROVINCE_UPGRADE_FACTORY()];


			// Mirrors the fortress rule: the factory goes left of the province point, by a full or
			// a half scaled width.
			if (factUp != null && factUp._condition >= provinceManager.IMPROVEMENT_MINIMUM_LEVEL) { // si esta desacotado
                if ((garr != null && garr._size > 0) || state._visible) // si tiene armada o esta visible
                {
                    float posX = currentState.map._provinces[item.Key]._position.x - item.Value.GetComponent<UnitScale>().colBounds.size.x * item.Value.GetComponent<UnitScale>().factor;
                    item.Value.transform.position = Vector3.Lerp(item.Value.transform.position, new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0), .3f);
                }else if(fortUp == null || fortUp._condition < provinceManager.IMPROVEMENT_MINIMUM_LEVEL){ // si no tiene fort
                    float posX = currentState.map._provinces[item.Key]._position.x;
                    item.Value.transform.position = new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0);
                }else { // si tiene fort y no tiene armada ni esta visible
                    float posX = currentState.map._provinces[item.Key]._position.x - item.Value.GetComponent<UnitScale>().colBounds.size.x / 2 * item.Value.GetComponent<UnitScale>().factor;
                    item.Value.transform.position = Vector3.Lerp(item.Value.transform.position, new Vector3(posX, -currentState.map._provinces[item.Key]._position.y, 0), .3f);
                }
            }
            // Buildings below the minimum level are still added to allObjs, but are not moved.
            allObjs.Add(item.Value);
        }

        // FIRE
        foreach (GameObject go in armyManager.battleFires.Values)
        {
            allObjs.Add(go);
        }
    }
	
    /// <summary>
    /// Sorts allObjs with GameObjectOrderingClass, reverses the result, and gives each object a new
    /// z while keeping x and y. The object at index n gets -10 - 5n, so index 158 reaches -800 and
    /// every later object is clamped there.
    /// </summary>
    void SortObjects() {
        IComparer<GameObject> comp = new GameObjectOrderingClass();
        allObjs.Sort(comp);
        allObjs.Reverse();
        float curZ = -10.0f;
        foreach (GameObject obj in allObjs) {
            if (curZ < -800)
                curZ = -800;
            obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, curZ);
            curZ -= 5;
        }
    }
	
    /// <summary>
    /// Runs until stopped, about every 0.03 seconds, and the order of steps matters. Armies and
    /// buildings are created and moved first. FillUnclutterObjects then clears allObjs and spreads
    /// armies, FillNotUnclutterObjects refills allObjs and places buildings, and SortObjects sets
    /// depth from the final positions.
    /// </summary>
    private IEnumerator MapUpdate()
    {
        while (true)
        {
            if (currentState != null && currentState.map != null && currentState.map._provinces != null && provincesObjs != null)
            {
                DrawArmy();
                DrawBuildings();
                FillUnclutterObjects();
                FillNotUnclutterObjects();
                SortObjects();
            }

            yield return new WaitForSeconds(.03f);
        }
     }

	/// <summary>
	/// Creates one fire marker for an army that is moving, fighting and attacking a known army,
	/// provided its own marker exists. Fires are keyed by the attacking army's unit id and are
	/// created only once.
	/// </summary>
	void DrawBattles(Army army1){
			if(army1.isMoving () && army1.isFighting() && 
			   army1._attackUnitId > 0 && 
			   army1._fightStatus ==  Unit_fightstatus_t.UNIT_FIGHTSTATUS_ATTACK &&
		 	   currentState.armyState._armies.ContainsKey(army1._attackUnitId) &&
		 	   armyObjs.ContainsKey(army1._unitId)){ // armada chekeada, esta guerreando, tiene atacate, atacande
				Army army2 = currentState.armyState._armies[army1._attackUnitId];
							
				// When two armies attack each other only one fire is wanted, so the army with the
				// higher unit id returns here. For units 3 and 5 attacking each other, unit 5
				// returns and unit 3 draws the fire, provided unit 3 passes the checks above.
				if( army2._fightStatus ==  Unit_fightstatus_t.UNIT_FIGHTSTATUS_ATTACK &&
			   		army2._attackUnitId == army1._unitId && 
			   		army2._unitId < army1._unitId) 
					return;

				// The fire sits midway between both draw positions with y negated, at one unit
				// more z than the attacker's marker. If either army is a garrison, the fire is
				// placed on that garrison instead.
				Vector3 pos = new Vector3((army1._drawPosition.x + army2._drawPosition.x)/2, 
									  (army1._drawPosition.y + army2._drawPosition.y)/-2, 
									  armyObjs[army1._unitId].transform.position.z+1);
				
				if(army1._isGarrison)
					pos = new Vector3(army1._drawPosition.x, 
				                     -army1._drawPosition.y, 
				                      armyObjs[army1._unitId].transform.position.z+1);
				
				else if(army2._isGarrison)
					pos = new Vector3(army2._drawPosition.x, 
				                     -army2._drawPosition.y, 
				                      armyObjs[army1._unitId].transform.position.z+1);

				if(!armyManager.battleFires.ContainsKey(army1._unitId)){
					GameObject obj = (GameObject)Instantiate(armyManager.mapBattleFire, pos, Quaternion.identity);
					obj.transform.parent = armyManager.map.transform;
					armyManager.battleFires.Add(army1._unitId, obj);
				}
			}
	}

    /// <summary>
    /// Syncs army markers with the army state. CalculateColors must have run, because
    /// playersPrimaryColors is part of the readiness check.
    /// </summary>
    void DrawArmy()
    {
        if (currentState != null && currentState.armyState != null && armyManager != null && playersPrimaryColors != null)
        {
            GameObject objto = null;
            int keyObj = -1;
            // At most one stale marker, whose army is gone, is removed per call. Removing inside
            // the foreach would invalidate the enumerator, so the key is kept and removed after
            // the loop. Several stale markers therefore take several ticks.
            foreach (int key in armyObjs.Keys)
            {
                if (!currentState.armyState._armies.ContainsKey(key))
                {
                    armyManager.RemoveBattleFire(key);
                    objto = armyObjs[key];
                    keyObj = key;
                    break;
                }
            }
            if (objto != null && keyObj >= 0)
            {
                Destroy(objto);
                armyObjs.Remove(keyObj);
            }
           
            foreach (Army army in currentState.armyState._armies.Values)
            {
                // The position is evaluated at the current Unix time in seconds, with the
                // estimated lag divided by 1000. It is stored on the army so DrawBattles can read
                // it later in this call.
                Vector2 loc = army.CalcPositionAt(ToUnixTimestamp(System.DateTime.UtcNow),DateExtension.EstimatedLag()/1000);
                army._drawPosition = loc;

                if (armyObjs.ContainsKey(army._unitId))
                {
                    if(!army.isFighting()){
						armyManager.RemoveBattleFire(army._unitId);
					}
					
                    // The z value is kept so the depth set by SortObjects survives the move.
                    armyObjs[army._unitId].transform.position = new Vector3(army._drawPosition.x, -army._drawPosition.y, armyObjs[army._unitId].transform.position.z);
                    TextMesh text = armyObjs[army._unitId].transform.FindChild("Count").GetComponent<TextMesh>();
                    text.renderer.sortingLayerName = "MapObjects";
					text.renderer.sortingOrder = 1;

                    // UNITS
                    Unit inf = null;
                    Unit tank = null;
                    foreach (KeyValuePair<int, Unit> item in army._units)
                    {
                        if (item.Value._unitType == Unit_t.UNIT_INFANTRY())
                        {
                            inf = item.Value;
                        }
                        else if (item.Value._unitType == Unit_t.UNIT_ARMOR())
                        {
                            tank = item.Value;
                        }
                    }


                    string toShow = string.Empty;
                    // Both unit types give animator value 1 and the text "armor/infantry";
                    // infantry only gives 0 and armor only gives 2. For 12 armor and 30 infantry
                    // the text is "12/30". With neither, the text is empty and the animator value
                    // is left unchanged.
                    if (inf != null && tank != null && inf._size > 0 && tank._size > 0) // si tiene ambas
                    {
                        armyObjs[army._unitId].GetComponent<PlayUnitAnimation>().anim.SetInteger("Unit", 1);
                        toShow = tank._size + "/" + inf._size;
                    }
                    else if (inf != null && inf._size > 0) // si solo tiene infanteria
                    {
                        armyObjs[army._unitId].GetComponent<PlayUnitAnimation>().anim.SetInteger("Unit", 0);
                        toShow = inf._size.ToString();
                    }
                    else if (tank != null && tank._size > 0) // si solo tiene tankes
                    {
                        armyObjs[army._unitId].GetComponent<PlayUnitAnimation>().anim.SetInteger("Unit", 2);
                        toShow = tank._size.ToString();
                    }

                    text.text = toShow;

                }
                else if (army._size > 0)
                {
                    GameObject armyObjn = null;
                    // Only armies with a positive size and an owner with a primary color get a
                    // marker; other armies are checked again on later ticks. The player's own
                    // armies pass true and isStart, may get a travel-time bubble, and on the first
                    // pass start animating after a delay.
                    if (ownNationID == army._ownerId && playersPrimaryColors.ContainsKey(army._ownerId))
                    {
						armyObjn = armyManager.AddArmy(new Vector2(army._drawPosition.x, -army._drawPosition.y), army._ownerId, playersPrimaryColors[army._ownerId].color, army.isMoving(), army._size,true,  army, currentState, isStart);
						// ARMY POPUP
                        armyObjn.GetComponent<UpdateUnitTime>().army = army;
                        armyObjn.GetComponent<UpdateUnitTime>().isUpdateTime = army.isMoving();

                        if (army._shouldEmitBubble)
                        {
                            GameObject b = NGUITools.AddChild(armyObjn, bubblePrefab);
                            SpriteRenderer sm = armyObjn.transform.FindChild("UnitAnimation").GetComponent<SpriteRenderer>();
                            Vector3 tOffset = new Vector3(0, sm.bounds.size.y, 0);
                            b.transform.position += tOffset;

                            // The flag is cleared so each army emits the bubble only once.
                            army._shouldEmitBubble = false;
                            long now = ToUnixTimestamp(DateTime.UtcNow);
                            // Remaining seconds are arrival (ms / 1000) plus lag (ms / 1000) minus
                            // now. Only the Hours part of the TimeSpan is shown, so 3725 seconds
                            // prints 01:02:05 and whole days are dropped.
                            long targetTime = army._targetArrivalTime / 1000 + DateExtension.EstimatedLag() / 1000;
                            long rest = targetTime - now;
                            TimeSpan time = TimeSpan.FromSeconds(rest);
                            string str = string.Format("{0:D2}:{1:D2}:{2:D2}", time.Hours, time.Minutes, time.Seconds);

                            TextMesh m = b.transform.FindChild("Time").GetComponent<TextMesh>();
                            m.renderer.sortingLayerName = "MapObjects";
							m.renderer.sortingOrder = 1;
                            m.text = str;
                        }

                        if (isStart) {
                            StartCoroutine("SetAnimation", armyObjn);
                        }
                    }
                    else if(playersPrimaryColors.ContainsKey(army._ownerId))
                    {
						armyObjn = armyManager.AddArmy(new Vector2(army._drawPosition.x, -army._drawPosition.y), army._ownerId, playersPrimaryColors[army._ownerId].color, army.isMoving(), army._size,false,  army, currentState, false);	
                        armyObjn.GetComponent<UpdateUnitTime>().army = army;
                        armyObjn.GetComponent<UpdateUnitTime>().isUpdateTime = army.isMoving();
                    }

                    if (armyObjn != null)
                    {
                       
                        // New moving armies also get a path line through WayArrow, which is told
                        // whether the army is the player's own.
                        armyObjs.Add(army._unitId, armyObjn);
                        armyObjn.GetComponent<UnitScale>().isMoveable = army.isMoving();
                        if (army.isMoving()) {
                            WayArrow way = armyObjn.GetComponent<WayArrow>();
                            way.SetArmy(army, (ownNationID == army._ownerId));
                            way.StartDrawLine();
                        }
                    }
                    
                }
                // Existing and newly created markers get the latest army object. A marker is
                // destroyed outside a fight when its moving army's remaining time on
                // UpdateUnitTime has reached 0, or when its size is 0 or less. If the army is
                // still in the state with a positive size, the next call creates a new marker.
                if (armyObjs.ContainsKey(army._unitId))
                {
                    armyObjs[army._unitId].GetComponent<UpdateUnitTime>().army = army;
                    armyObjs[army._unitId].GetComponent<WayArrow>().currentArmy = army;
                    if (army.isMoving() && armyObjs[army._unitId].GetComponent<UpdateUnitTime>().rest == 0 && !army.isFighting())
                    {
                        Destroy(armyObjs[army._unitId]);
                        armyObjs.Remove(army._unitId);
                    }

                    else if (army._size <= 0 && !army.isFighting())
                    {
                        Destroy(armyObjs[army._unitId]);
                        armyObjs.Remove(army._unitId);
                    }

                }
            }

			// Battles are drawn after every army's _drawPosition is updated, because DrawBattles
			// averages the positions of both sides.
			foreach(Army army in currentState.armyState._armies.Values){
				DrawBattles(army);
			}

            // Cleared only when the readiness checks above passed, so the first real pass gets the
            // start handling.
            isStart = false;
        }
    }


    /// <summary>
    /// DrawArmy starts this by name. It waits 0.1 seconds before starting the unit animation on the
    /// new marker. StopMapUpdate does not stop it, because it stops only MapUpdate.
    /// </summary>
    private IEnumerator SetAnimation(GameObject obj) 
    {
        yield return new WaitForSeconds(.1f);
        obj.GetComponent<PlayUnitAnimation>().StartAnimation();
        yield break;
    }

    /// <summary>
    /// Returns whole seconds since the Unix epoch in the same DateTimeKind as target.
    /// Convert.ToInt64 rounds fractional seconds to the nearest whole number, with ties going to
    /// even.
    /// </summary>
    public long ToUnixTimestamp(DateTime target)
    {
        var date = new System.DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
        var unixTimestamp = System.Convert.ToInt64((target - date).TotalSeconds);

        return unixTimestamp;
    }

    /// <summary>
    /// Creates a factory or fortress object the first time a province has that upgrade, and
    /// afterwards only sets the Animator level to the upgrade's _condition. If the ProvincesManager
    /// returns null, creation is retried on the next call. Objects for upgrades that disappear are
    /// not removed here.
    /// </summary>
    void DrawBuildings() {
        foreach (KeyValuePair<int, Province> item in currentState.map._provinces)
        {
            foreach (KeyValuePair<int, ProvinceUpgrade> upgrade in item.Value._provinceState._upgrades)
            {
                if (upgrade.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FACTORY())
                {
                    if (!factoryObjs.ContainsKey(item.Value._uid))
                    {
                        Vector2 prov2Pos = new Vector2(item.Value._position.x, item.Value._position.y);
                        GameObject buildingObj = provinceManager.AddFactory(upgrade.Value._condition, prov2Pos);

                        if (buildingObj != null)
                            factoryObjs.Add(item.Value._uid, buildingObj);
                    }
                    else
                    {
                        GameObject buildingObj = factoryObjs[item.Value._uid];
                        Transform buildingImage = buildingObj.transform.FindChild("Factory_Image");
                        Animator anim = buildingImage.GetComponent<Animator>();
                        anim.SetInteger("FactoryLevel", upgrade.Value._condition);
                    }
                    
                }
                else if (upgrade.Value._itemId == Province_upgrade_t.PROVINCE_UPGRADE_FORTRESS())
                {
                    if (!fortressObjs.ContainsKey(item.Value._uid))
                    {
                        Vector2 prov2Pos = new Vector2(item.Value._position.x, item.Value._position.y);
                        GameObject buildingObj = provinceManager.AddFortress(upgrade.Value._condition, prov2Pos);

                        if (buildingObj != null)
                            fortressObjs.Add(item.Value._uid, buildingObj);
                    }
                    else
                    {
                        GameObject buildingObj = fortressObjs[item.Value._uid];
                        Transform buildingImage = buildingObj.transform.FindChild("Fortress_Image");
                        Animator anim = buildingImage.GetComponent<Animator>();
                        anim.SetInteger("FortressLevel", upgrade.Value._condition);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Must be called before DrawGameState, which reaches the ProvincesManager through
    /// DrawConnections, DrawProvinces and DrawSea, and before the loop builds buildings.
    /// </summary>
    public void SetProvinceManager(ProvincesManager prov)
    {
        provinceManager = prov;
    }

    /// <summary>
    /// The ArmyManager is needed for new markers and battle fires. Until it is set, DrawArmy does
    /// nothing.
    /// </summary>
    public void SetArmyManager(ArmyManager am)
    {
        armyManager = am;
    }

    /// <summary>
    /// Stores the nation and the state, then builds the map in order. Colors come before provinces
    /// and armies because both look up materials, and map bounds come before the sea because the
    /// sea is sized from them. Nothing is drawn when the state has no map, though currentState is
    /// still replaced.
    /// </summary>
    public void DrawGameState(GameState state, int nationID)
    {
        ownNationID = nationID;
        currentState = state;

        if (currentState.map != null)
        {
            DrawConnections();
            CalculateColors();
            DrawProvinces();
            DrawArmy();
            DrawBuildings();
            // DIBUJAR EL AGUA !!
            CalculateMapSize();
            DrawSea();
        }
    }

    /// <summary>
    /// Sets each province's Area color by owner: the stronger provincePlayerColor for the player's
    /// own nation and the Low one for others. Provinces whose owner has no colors, such as id 0,
    /// are skipped. Renderer.material gives each renderer its own material instance, so provinces
    /// can differ in color.
    /// </summary>
    void UpdateProvincesColor() {
        foreach (KeyValuePair<int, Province> item in currentState.map._provinces)
        {
            if (provincesObjs.ContainsKey(item.Value._uid)  && 
                provincePlayerColor.ContainsKey(item.Value._provinceState._ownerId) &&
                provincePlayerColorLow.ContainsKey(item.Value._provinceState._ownerId)
                )
            {
                if (item.Value._provinceState._ownerId == ownNationID)
                {
                    provincesObjs[item.Value._uid].transform.FindChild("Area").GetComponent<Renderer>().material.color = provincePlayerColor[item.Value._provinceState._ownerId].color;
                }
                else {
                    provincesObjs[item.Value._uid].transform.FindChild("Area").GetComponent<Renderer>().material.color = provincePlayerColorLow[item.Value._provinceState._ownerId].color;
                }
            }
        }
    }

    /// <summary>
    /// Takes every new state, but only province or map changes trigger a recolor and move the arrow
    /// to the player's own province with the largest garrison. Unlike DrawProvinces, it neither
    /// moves the camera nor wakes or hides the arrow.
    /// </summary>
    void OnStateChanged(GameState state,GameStateType type)
    {
        currentState = state;

        if (type == GameStateType.STATE_TYPE_PROVINCE_STATE || type == GameStateType.STATE_TYPE_MAP)
        {
            UpdateProvincesColor();
            int maxGarr = 0;
            int idMain = -1;
            foreach (KeyValuePair<int, GameObject> item in provincesObjs)
            {
                if (currentState.map._provinces[item.Key]._provinceState._ownerId == ownNationID &&
                    currentState.map._provinces[item.Key]._provinceState._garrison != null &&
                    currentState.map._provinces[item.Key]._provinceState._garrison._size > maxGarr)
                {
                    maxGarr = currentState.map._provinces[item.Key]._provinceState._garrison._size;
                    idMain = item.Key;
                }
            }

            if (idMain > 0)
            {
                Transform selectedProvKey = GetSelectedProvinceObject(idMain).transform.FindChild("Area");
                SetupArrow(selectedProvKey.renderer.bounds.center);
            }
        }
    }

    void UpdateBuildings()
    {

    }

    /// <summary>
    /// Returns the province uid stored for obj, or -1 if none. If the same object sits under
    /// several keys, the last one enumerated is returned.
    /// </summary>
    public int GetSelectedProvinceID(GameObject obj) {
        int i = -1;
        if (provincesObjs.ContainsValue(obj))
        {
            foreach (KeyValuePair<int, GameObject> obj2 in provincesObjs)
            {
                if (obj2.Value == obj)
                {
                    i = obj2.Key;
                }
            }
        }
        return i;
    }

    /// <summary>
    /// Returns null for an unknown uid.
    /// </summary>
    public GameObject GetSelectedProvinceObject(int k) {
        if (provincesObjs.ContainsKey(k)) {
            return provincesObjs[k];
        }

        return null;
    }

    /// <summary>
    /// Groups objects whose scaled bounds overlap, directly or through a chain, into clusters and
    /// spreads every cluster of two or more. Lists with fewer than two objects, and objects without
    /// UnitScale, are left as they are.
    /// </summary>
    void Unclutter(List<GameObject> provinceSortedObjects, float scale) {
        if (provinceSortedObjects == null || provinceSortedObjects.Count < 2)
            return;

        ArrayList clusters = new ArrayList();
        foreach (GameObject currentObject in provinceSortedObjects) {
            if (currentObject.GetComponent<UnitScale>() == null)
                continue;
            int length = clusters.Count;
            int firstNonOverlapIndex = -1;

            // Clusters are scanned from last to first, and the object joins the first overlapping
            // cluster found. Each further overlapping cluster, at a lower index, absorbs the
            // cluster holding the object, which is then removed; removing the higher index leaves
            // index i valid. With clusters [A] and [B] and C overlapping both, [B] gets C, then
            // [A] absorbs [B, C], leaving [[A, B, C]].
            for (int i = length - 1; i >= 0; i--) {
                ArrayList provinceCluster = (ArrayList)clusters[i];
                bool overlaps = false;

                for (int j = 0; j < provinceCluster.Count; j++) {
                    GameObject provinceItem = (GameObject)provinceCluster[j];

                    if (Intersect(currentObject, provinceItem, scale)) {
                        overlaps = true;
                    }
                }

                if (overlaps) {
                    if (firstNonOverlapIndex > 0) {
                        provinceCluster.AddRange((ArrayList)clusters[firstNonOverlapIndex]);
                        clusters.RemoveAt(firstNonOverlapIndex);
                        firstNonOverlapIndex = i;
                    } else {
                        provinceCluster.Add(currentObject);
                        firstNonOverlapIndex = i;
                    }
                }
            }

            // An object that overlaps no cluster starts a new one.
            if (firstNonOverlapIndex < 0) {
                ArrayList newCluster = new ArrayList();

                newCluster.Add(currentObject);
                clusters.Add(newCluster);
            }
                
        }

        foreach (ArrayList cluster in clusters) {
            if (cluster.Count > 1) {
                CorrectPositions(cluster, scale);
            }
        }
    }

    /// <summary>
    /// Moves the moveable members of a cluster apart, first by fixed offsets and then by four
    /// rounds of repulsion. A cluster without a moveable member is left untouched.
    /// </summary>
    void CorrectPositions(ArrayList cluster, float scale) {
        // stackings as a circle
        bool draw = false;
        foreach (GameObject currentObject in cluster)
        {
            if (currentObject.GetComponent<UnitScale>().isMoveable)
            {
                draw = true;
                break;
            }
        }
        if (!draw)
        {
            return;
        }
        if (cluster.Count > 2) {
            for (int i = 0; i < cluster.Count; i++) {
                var currentObject = (GameObject)cluster[i];

                if (!currentObject.GetComponent<UnitScale>().isMoveable)
                    continue;

                // With three or more members, each moveable one is pushed by one of eight fixed
                // offsets in scale units, chosen by its index mod 8. Members at indices 0 and 8
                // therefore get the same offset.
                switch (i % 8) {
                case 0:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x + 0 * scale, currentObject.transform.position.y + 4 * scale, currentObject.transform.position.z);   
                    break;
                case 1:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x + 4 * scale, currentObject.transform.position.y + 5 * scale, currentObject.transform.position.z);   
                    break;
                case 2:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x + 6 * scale, currentObject.transform.position.y + 1 * scale, currentObject.transform.position.z);   
                    break;
                case 3:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x + 3 * scale, currentObject.transform.position.y - 6 * scale, currentObject.transform.position.z);   
                    break;
                case 4:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x - 1 * scale, currentObject.transform.position.y - 3 * scale, currentObject.transform.position.z);   
                    break;
                case 5:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x - 3 * scale, currentObject.transform.position.y - 7 * scale, currentObject.transform.position.z);   
                    break;
                case 6:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x - 3 * scale, currentObject.transform.position.y + 0 * scale, currentObject.transform.position.z);   
                    break;
                default:
                    currentObject.transform.position = new Vector3(currentObject.transform.position.x - 4 * scale, currentObject.transform.position.y + 5 * scale);   
                    break;
                }
            }
        } else if (cluster.Count == 2){
            var clusterOne = (GameObject)cluster[0];
            var clusterTwo = (GameObject)cluster[1];

            // With two members only one is moved: the first 5 × scale to the right if it is
            // moveable, otherwise the second 5 × scale to the left. If they still coincide, the
            // same object is moved once more. With scale 4 each push is 20 units.
            if (clusterOne.GetComponent<UnitScale>().isMoveable)
                clusterOne.transform.position = new Vector3(clusterOne.transform.position.x + 5 * scale, clusterOne.transform.position.y, clusterOne.transform.position.z);
            else if (clusterTwo.GetComponent<UnitScale>().isMoveable)
                clusterTwo.transform.position = new Vector3(clusterTwo.transform.position.x - 5 * scale, clusterTwo.transform.position.y, clusterTwo.transform.position.z);
            else return;

            if (Mathf.Approximately(clusterOne.transform.position.x, clusterTwo.transform.position.x) &&
                Mathf.Approximately(clusterOne.transform.position.y, clusterTwo.transform.position.y))
            {
                if (clusterOne.GetComponent<UnitScale>().isMoveable)
                {
                    clusterOne.transform.position = new Vector3(clusterOne.transform.position.x + 5 * scale, clusterOne.transform.position.y, clusterOne.transform.position.z);
                }
                else if (clusterTwo.GetComponent<UnitScale>().isMoveable)
                {
                    clusterTwo.transform.position = new Vector3(clusterTwo.transform.position.x - 5 * scale, clusterTwo.transform.position.y, clusterTwo.transform.position.z);
                }
                else return;
            }
        }

        // Each round k uses the limits min·scale·pow^k and max·scale·pow^k. With scale 4 and the
        // defaults 10, 50 and 0.7 these are 40..200, 28..140, 19.6..98 and 13.72..68.6.
        float pMin = min * scale, pMax = max * scale;
        for (int k = 0; k < 4; k++) {
            float minDistance = pMin * Mathf.Pow(pow, k);
            float maxDistance = pMax * Mathf.Pow(pow, k);

            foreach (GameObject currentObject in cluster) {
                if (!currentObject.GetComponent<UnitScale>().isMoveable)
                    continue;

                // offsetPos is reset for each object and round, then sums a push away from every
                // other member.
                currentObject.GetComponent<UnitScale>().offsetPos = Vector3.zero; // inicializar offset

                foreach (GameObject o in cluster) {
                    if (currentObject == o)
                        continue;
                    
                    bool intersects = Intersect(currentObject, o, scale);

                    Vector2 direction = new Vector2(currentObject.transform.position.x - o.transform.position.x, currentObject.transform.position.y - o.transform.position.y);
                    float distance = direction.magnitude;
                    direction = direction.normalized;
                    // The push strength is maxDistance / (distance × scale), halved when the two
                    // do not intersect: 200 / (20 × 4) = 2.5, or 1.25.
                    float value = maxDistance / (distance * scale);

                    if (!intersects)
                        value *= .5f;

                    currentObject.GetComponent<UnitScale>().offsetPos = new Vector3(currentObject.GetComponent<UnitScale>().offsetPos.x + direction.x * value, currentObject.GetComponent<UnitScale>().offsetPos.y + direction.y * value, currentObject.GetComponent<UnitScale>().offsetPos.z);
                }

                // Offsets larger than maxDistance or smaller than minDistance are scaled to that
                // limit. Offsets of 0.001 or less are left as they are.
                float vecMag = currentObject.GetComponent<UnitScale>().offsetPos.magnitude;
                // In round 0 with limits 40..200, an offset of magnitude 2.5 is lengthened to 40,
                // and one of 300 is shortened to 200.
                if (vecMag > maxDistance) {
                    currentObject.GetComponent<UnitScale>().offsetPos = new Vector3(currentObject.GetComponent<UnitScale>().offsetPos.x / vecMag * maxDistance, currentObject.GetComponent<UnitScale>().offsetPos.y / vecMag * maxDistance, currentObject.GetComponent<UnitScale>().offsetPos.z);
                } else if (vecMag > 0.001f && vecMag < minDistance) {
                    currentObject.GetComponent<UnitScale>().offsetPos = new Vector3(currentObject.GetComponent<UnitScale>().offsetPos.x / vecMag * minDistance, currentObject.GetComponent<UnitScale>().offsetPos.y / vecMag * minDistance, currentObject.GetComponent<UnitScale>().offsetPos.z);
                }


            }

            // Offsets are applied only after all of them are computed, so every push in a round
            // uses the same positions, and the next round measures from the moved positions.
            // Objects flagged isBuilding are never moved here.
            foreach (GameObject currentObject in cluster) {
                if (!currentObject.GetComponent<UnitScale>().isBuilding) {
                    currentObject.transform.position = new Vector3(
                        currentObject.transform.position.x + currentObject.GetComponent<UnitScale>().offsetPos.x, 
                        currentObject.transform.position.y + currentObject.GetComponent<UnitScale>().offsetPos.y, 
                        currentObject.transform.position.z);
                }
            }
        }
    }
		
    /// <summary>
    /// A 2D axis-aligned overlap test. Each box is centered at the object's x, y plus its colBounds
    /// center and sized by colBounds times factor; z is ignored.
    /// </summary>
    bool Intersect(GameObject obj1, GameObject obj2, float scale) {
        Bounds col1 = obj1.GetComponent<UnitScale>().colBounds;
        Bounds col2 = obj2.GetComponent<UnitScale>().colBounds;

        float factor1 = obj1.GetComponent<UnitScale>().factor;
        float factor2 = obj2.GetComponent<UnitScale>().factor;

        Bounds b1 = new Bounds(new Vector3(obj1.transform.position.x + col1.center.x, obj1.transform.position.y + col1.center.y, 0), new Vector3(col1.size.x*factor1, col1.size.y*factor1, 0));
        Bounds b2 = new Bounds(new Vector3(obj2.transform.position.x + col2.center.x, obj2.transform.position.y + col2.center.y, 0), new Vector3(col2.size.x*factor2, col2.size.y*factor2, 0));
        return b1.Intersects(b2);
    }


}
