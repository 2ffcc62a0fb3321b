/*
 * Creates army markers on the map from prefabs loaded in Awake and keeps the per-army battle fire
 * objects. AddArmy picks a mixed, tank or infantry prefab from the army's unit composition and
 * parents it under map. It plays a move sound for the player's own moving armies, tints the marker
 * with a per-player shared material, fills in the count text and sets its animation. Each AddArmy
 * call lowers a shared depth counter, so markers created later sit at different z values.
 */
using UnityEngine;
using System.Collections.Generic;


public class ArmyManager : MonoBehaviour
{
    /// <summary>
    /// Parent for every created marker; must be assigned before AddTank or AddArmy.
    /// </summary>
    public GameObject map;
    /// <summary>
    /// Battle fire objects keyed by army id; RemoveBattleFire destroys an object and drops its
    /// entry.
    /// </summary>
    public Dictionary<int, GameObject> battleFires;
    /// <summary>
    /// One material per player id, shared by all of that player's markers.
    /// </summary>
    private Dictionary<int, Material> unitColors;
    private GameObject unitPrefab;
    private GameObject unitTankPrefab;
    private GameObject unitMixPrefab;
    /// <summary>
    /// Public, but Awake overwrites any assigned value with the loaded Map_battlefire prefab.
    /// </summary>
    public GameObject mapBattleFire;

    /// <summary>
    /// z for the next army marker. It starts at -10 and drops by 5 per AddArmy call, so the first
    /// marker sits at -15 and the next at -20.
    /// </summary>
    float currentDepth = -10;

    private void Awake()
    {
        battleFires = new Dictionary<int, GameObject>();
        unitColors = new Dictionary<int, Material>();
        unitPrefab = Resources.Load<GameObject>("Prefabs/Game/Unit");
        unitTankPrefab = Resources.Load<GameObject>("Prefabs/Game/UnitTank");
        unitMixPrefab = Resources.Load<GameObject>("Prefabs/Game/UnitMix");
        mapBattleFire = Resources.Load<GameObject>("Prefabs/Game/Map_battlefire");
    }


    public GameObject AddTank(Vector2 pos, int playerID, Color color)
    {
        // Map y is negated for world space. z is fixed at -10 instead of taken from currentDepth.
        Vector3 unitPosition = new Vector3(pos.x, pos.y * -1, -10);
        GameObject unit = (GameObject)Instantiate(unitTankPrefab, unitPosition, Quaternion.identity);

        unit.transform.parent = map.transform;

        return unit;
    }

    public GameObject AddArmy(Vector2 pos, int playerID, Color color, bool isMoving, int count, bool isPlayerArmy, Army army, GameState state, bool isGameStart)
    {
        Animator anim = null;
        // Depth is lowered before the null check, so calls that return null still use up a depth
        // step.
        this.currentDepth = this.currentDepth - 5;

        GameObject unit = null;

        // A null or empty army produces no marker and the method returns null.
        if(army == null || army._size == 0)
        {
            return null;
        }

        Unit infantryPart = null;
        Unit tankPart = null;
        // If the army holds several entries of the same type, the last one seen wins.
        foreach(KeyValuePair<int, Unit> u in army._units)
        {
            if(u.Value._unitType == Unit_t.UNIT_INFANTRY())
            {
                infantryPart = u.Value;
            } else if (u.Value._unitType == Unit_t.UNIT_ARMOR())
            {
                tankPart = u.Value;
            }
        }

        // When both types have a positive size, the mixed prefab is used with animator Unit 1.
        // Tanks only use Unit 2, and infantry only uses Unit 0.
        if (infantryPart != null && infantryPart._size > 0 && tankPart != null && tankPart._size > 0)
        {
            // mix part

            Vector3 unitPosition = new Vector3(pos.x, pos.y * -1, currentDepth);
            unit = (GameObject)Instantiate(unitMixPrefab, unitPosition, Quaternion.identity);

            unit.transform.parent = map.transform;

            Transform unitAni = unit.transform.FindChild("UnitAnimation");
            anim = unitAni.GetComponent<Animator>();
            anim.SetInteger("Unit", 1);

            // Move sounds play only for the player's own armies that are moving outside game
            // start. A non-zero _forcedMarch selects the forced variant.
            if (army.isMoving() && army._forcedMarch != 0 && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayInfantryTankMove(true);
            }
            else if (army.isMoving() && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayInfantryTankMove(false);
            }

        }
        else if (tankPart != null && tankPart._size > 0)
        {
            // only Tanks
            
            Vector3 unitPosition = new Vector3(pos.x, pos.y * -1, currentDepth);
            unit = (GameObject)Instantiate(unitTankPrefab, unitPosition, Quaternion.identity);

            unit.transform.parent = map.transform;

            Transform unitAni = unit.transform.FindChild("UnitAnimation");
            anim = unitAni.GetComponent<Animator>();
            anim.SetInteger("Unit", 2);

            if (army.isMoving() && army._forcedMarch != 0 && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayTankMove(true);
            }
            else if (army.isMoving() && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayTankMove(false);
            }

        } else if(infantryPart != null && infantryPart._size > 0) 
        {
            // only Infantry

            Vector3 unitPosition = new Vector3(pos.x, pos.y * -1, currentDepth);
            unit = (GameObject)Instantiate(unitPrefab, unitPosition, Quaternion.identity);

            unit.transform.parent = map.transform;

            Transform unitAni = unit.transform.FindChild("UnitAnimation");
            anim = unitAni.GetComponent<Animator>();
            anim.SetInteger("Unit", 0);

            if (army.isMoving() && army._forcedMarch != 0 && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayInfantryMove(true);
            }
            else if (army.isMoving() && isPlayerArmy && !isGameStart)
            {
                SoundManager.Instance.PlayInfantryMove(false);
            }
        }


        // set unit color
        Renderer mesh = unit.transform.Find("unit_barrel").GetComponent<Renderer>();

        // The first marker for a player copies the barrel's material and tints it with color.
        // Later markers for that player reuse it, so a different color passed later is ignored.
        if (!unitColors.ContainsKey(playerID))
        {
            Material m = new Material(mesh.material);
            m.color = color;
            unitColors.Add(playerID, m);
        }
        mesh.sharedMaterial = unitColors[playerID];

        Renderer textCount = unit.transform.Find("Count").GetComponent<Renderer>();
        // The count and time texts go on the MapObjects sorting layer at order 1.
        textCount.sortingLayerName = "MapObjects";
        textCount.sortingOrder = 1;
        TextMesh textMesh = textCount.GetComponent<TextMesh>();
        textMesh.text = count.ToString();

        Renderer textTime = unit.transform.Find("Time").GetComponent<Renderer>();
        textTime.sortingLayerName = "MapObjects";
        textTime.sortingOrder = 1;

        // Player armies switch the red ring off and the yellow ring on. Other armies keep the
        // prefab's ring settings.
        if (isPlayerArmy)
        {
            unit.transform.Find("unit_ring_red").GetComponent<SpriteRenderer>().enabled = false;
            unit.transform.Find("unit_ring_yellow").GetComponent<SpriteRenderer>().enabled = true;
        }

        // The isMoving argument, not army.isMoving(), decides animation. A moving army that is
        // fighting is shown still, and when isMoving is false the animator is left as the prefab
        // set it.
        if(isMoving)
        {
            if (!army.isFighting())
            {
                anim.SetBool("isAnimated", true);
            }
            else
            {
                anim.SetBool("isAnimated", false);
            }
        }

        return unit;
    }

    /// <summary>
    /// An army id with no stored fire is ignored.
    /// </summary>
    public void RemoveBattleFire(int armyID)
    {
        if (battleFires.ContainsKey(armyID))
        {
            Destroy(battleFires[armyID]);
            battleFires.Remove(armyID);
        }
    }
}
