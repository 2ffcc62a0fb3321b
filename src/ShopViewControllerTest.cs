/*
 * On the first Update only, adds one header child named "00000" and count cell children under this
 * object, and asks the UITable to lay them out.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopViewControllerTest : MonoBehaviour {
	private	UITable table;

    private int count = 3;
    private bool isAdded = false;
    public GameObject cellPrefab;
    public GameObject headerPrefab;
    private List<GameObject> provinceObjs;

    // Use this for initialization
    void Awake()
    {
        provinceObjs = new List<GameObject>();
        table = GetComponent<UITable>();
    }

    void Update()
    {
        if(!isAdded)
        {
        isAdded = true;
        provinceObjs.Add(NGUITools.AddChild(this.gameObject, headerPrefab));
        provinceObjs[0].name = "00000";
        // Only the header is stored in provinceObjs; the cells are not kept, and repositionNow is
        // set again on each pass.
        for (int i = 0; i < count; i++)
        {
            NGUITools.AddChild(this.gameObject, cellPrefab);
            table.repositionNow = true;
        }
    }
    }
}
