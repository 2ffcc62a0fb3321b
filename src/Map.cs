/*
 * Models the map as a graph: Province and SeaPoint nodes joined by MapConnection edges, with Map
 * holding provinces by id and all connections. Creating a MapConnection registers it on both end
 * nodes, and Node.Expand and the neighbour search in Province.RecalcNeighbours walk those
 * registrations. Provinces also carry a border polygon for point hit-tests, which need
 * InitVertices to set the bounding box first.
 */
using UnityEngine;
using System;
using System.Collections;

public class Node : object{
	public int _uid;
	public Vector2 _position;
	public ArrayList _connections; // contains MapConnections
	
	public Node() {
		
		this._connections = new ArrayList();
	}
	
	public Node(int uid, Vector2 point){
		this._position = point;
		this._uid = uid;
 		this._connections = new ArrayList();
	}
	
	/** 
	 * \brief create a list of neighbouring nodes
	 * expand the receiver node by connecting it to all adjacent nodes and
	 * return new nodes in a list
	 */
	public ArrayList Expand () {
    	// One entry per connection, so a node joined by two connections is listed twice.
    	ArrayList list = new ArrayList ();

    	foreach(MapConnection connection in _connections) {
	    	list.Add (connection.OtherNode(this));
    	}

    	return list;
	}
	
	public override string ToString () {
		return String.Format ("< {0} with uid {1} at position ({2}, {3}) >", GetType (), _uid,_position.x, _position.y);
	}

}

public class SeaPoint : Node {
	public SeaPoint(int uid, Vector2 point):base(uid, point)
		{}
	public SeaPoint() {}
}

public class Province : Node{
	
	public string _name;
  	public string _countryName;
	public int _productionType;
  	public int _baseProduction;
  	public int _population;
  	public Polygon _border;
  	public ArrayList _extraBorders;
  	public Polygon _triangleVertices;
  	public Rect _boundingBox;
	public ArrayList _neighbouringProvinces;
  	public ArrayList _neighbouringSeapoints;
  	public ProvinceState _provinceState;
  	public System.Object _provinceTriangles;
  	public System.Object _provinceBorderTriangles;
	
	public Province(int uid):base(uid, new Vector2(0, 0)){
		_border = null;
	    _extraBorders = null;
	    _triangleVertices = null;
	    _provinceTriangles = null;
	    _provinceBorderTriangles = null;
	}
	
	public Province(int uid, Vector2 point, string name, string countryName):base(uid, point){
		_name = name;
		_countryName = countryName;
	    _triangleVertices = null;
	    _provinceTriangles = null;
	    _provinceBorderTriangles = null;
	}
	
	
  	/// <summary>
  	/// Only computes _boundingBox from the border points; does nothing when _triangleVertices is
  	/// already set or the border is empty.
  	/// </summary>
  	public void InitVertices () {
    	if (_triangleVertices != null)
      		return;

    	if ((_border == null) || (_border.NumPoints <= 0))
      		return;
	    _boundingBox = CalcBoundingBoxFromVertices (_border.Coords, _border.NumPoints);
	}
	
	
	/// <summary>
	/// Even-odd ray test: a ray from the point toward +x toggles enter at each border edge it
	/// crosses, and an odd number of crossings means inside.
	/// </summary>
	public bool IsInsidePoint (Vector2 point) {
		// Points outside the bounding box are rejected before the exact test.
		Rect box = _boundingBox;
    	if (!box.Contains(point))
      		return false;

    	bool enter = false;
    	// The ring starts with the edge from vertex NumPoints-2 to vertex 0, then runs 0→1 up to
    	// (NumPoints-3)→(NumPoints-2); vertex NumPoints-1 is never read.
    	float x0 = _border.Coords[(_border.NumPoints - 2)*2];
    	float y0 = _border.Coords[(_border.NumPoints - 2)*2+1];
    	float x1 = _border.Coords[0];
    	float y1 = _border.Coords[1];
    	bool olda = (y0 >= point.y) ? true : false;
    	for (int i=1; i<_border.NumPoints; i++) {
      		bool a = (y1 >= point.y) ? true : false;
      		if (olda != a)
      		{
        		// The edge spans point.y; this is the x where it meets y = point.y, and a crossing
        		// at or right of the point counts. Example: edge (0,0)-(0,10) and point (-1,5)
        		// give x 0 ≥ -1, one toggle.
        		if ((((point.y * (x1 - x0)) - (y0 * x1) + (y1 * x0)) / (y1 - y0)) >= point.x)
          			enter = !enter;
      		}
      	olda = a;
	    x0 = x1;
	    y0 = y1;
	    x1 = _border.Coords[2*i];
	    y1 = _border.Coords[2*i+1];
    }
    return enter;
	}
	
  	/// <summary>
  	/// vertices holds interleaved x,y pairs. Example: (0,0), (4,1), (2,3) give Rect(0, 0, 4, 3).
  	/// The else-if suffices because both bounds start at the first point, so no value can be below
  	/// the minimum and above the maximum at once.
  	/// </summary>
  	public Rect CalcBoundingBoxFromVertices (float[] vertices, int numVertices) {
		float x0,x1;
		x0=x1 = vertices[0];
		float y0,y1;
		y0=y1 = vertices[1];
    	for (int i=1; i<numVertices; i++)
    	{
			if (vertices[2 * i] < x0)
				x0 = vertices[2 * i];
			else if(vertices[2*i] > x1)
				x1 = vertices[2 *i];
			if(vertices[2 *i + 1] < y0)
				y0 = vertices[2 * i + 1];
			else if(vertices[2*i +1] > y1)
				y1 = vertices[2 * i + 1];
      	}
		return new Rect(x0, y0, x1-x0, y1-y0);
	}
	
	/// <summary>
	/// Depth-first search over Routes from this province, using a list as a stack. A route is
	/// dropped once it has more than one sea point or more than two provinces. A route ending in
	/// another Province records it and stops; one ending in a SeaPoint records it and is extended.
	/// So each recorded province is reached with at most one sea point on the way.
	/// </summary>
	public void RecalcNeighbours () {
    	if (_neighbouringProvinces != null)
      		_neighbouringProvinces = null;

    	if (_neighbouringSeapoints != null)
      		_neighbouringSeapoints = null;

    	ArrayList neighProvs = new ArrayList();
    	ArrayList neighSeap = new ArrayList();
    	ArrayList routes = new ArrayList();
    
    	Route route = new Route(this);
    	routes.Add(route);

    	int routeCheck = 0;
    	while ((routes.Count > 0) && ((route = (Route)routes[routes.Count - 1])!= null)){
			routeCheck++;
      		routes.RemoveAt(routes.Count - 1);

      		if (route.NumSeaPoints () > 1) continue;
      		if (route._numProvinces > 2) continue;

      		// Exact types are compared, and the single-node starting route is never recorded, so
      		// the search always expands from this province.
      		if ((route.NumNodes () > 1) && (route.End().GetType() == typeof(Province))) {
        		neighProvs.Add (route.End ());
      		} else { 
        		if ((route.NumNodes () > 1) && (route.End().GetType() == typeof(SeaPoint)))
          			neighSeap.Add (route.End ());
				ArrayList expanded = route.Expand();
				foreach(Route r in expanded){
					routes.Add(r);
				}
      		}
    	}
    	_neighbouringProvinces = neighProvs;
    	_neighbouringSeapoints = neighSeap;
	}
	
	/// <summary>
	/// Computed on first call and cached; later graph changes show only after RecalcNeighbours runs
	/// again.
	/// </summary>
	public ArrayList NeighbouringProvinces () {
    if (_neighbouringProvinces == null)
      RecalcNeighbours ();
    return _neighbouringProvinces;
  }
	
	public ArrayList NeighbouringSeapoints () {
    if (_neighbouringSeapoints == null)
      RecalcNeighbours ();
    return _neighbouringSeapoints;
  }
	
	public override string ToString () {
		return String.Format ("< {0}: {1}, {2}, id: {3}, pos: {4}, {5} >", GetType (), _name, _countryName, _uid, _position.x, _position.y);
	}
	
}

public class MapConnection : object
{
	
	public int _uid;
	public double _length;
	public Node _nodeA;
	public Node _nodeB;
	/// <summary>
	/// Registers itself in both nodes' _connections, so constructing a connection links the graph.
	/// _length is the straight-line distance: from (0,0) to (3,4) it is 5.
	/// </summary>
	public MapConnection(int uid, Node from, Node to){
		_uid = uid;
		_nodeA = from;
		_nodeB = to;
		from._connections.Add(this);
		to._connections.Add(this);
 
		float  xdif = to._position.x - from._position.x;
	    float  ydif = to._position.y - from._position.y;
 
	    _length =  Math.Sqrt(xdif * xdif + ydif * ydif);
	}
	
	public bool ConnectsNode(Node node) {
	    return (_nodeA == node || _nodeB == node);
	}
	
	/// <summary>
	/// Any node other than _nodeA gets _nodeA, even a node this connection does not touch.
	/// </summary>
	public Node OtherNode(Node node){
		if (_nodeA == node) 
			return _nodeB;
		else
			return _nodeA;
	}

}

public class SeaConnection : MapConnection{
	
	public SeaConnection(int uid, Node from, Node to):base(uid, from, to){}
	
	public override string ToString () {
		return String.Format ("< {0}: from {1} to {2}>", GetType (), _nodeA, _nodeB);
	}

}

public class LandConnection : MapConnection{
	
	public Province _province;/// which province this connection is in
	
	public LandConnection(int uid, Node from, Node to, Province province):base(uid, from, to){
		_province = province;
	}
	
	public override string ToString () {
		return String.Format ("< {0}: from {1} to {2} in province {3}>", GetType (), _nodeA, _nodeB, _province);
	}

}

/// <summary>
/// The map: its provinces by id, and the connections (MapConnection items) between provinces and
/// sea points.
/// </summary>
public class Map {
	public System.Collections.Generic.Dictionary<int, Province> _provinces;
	public ArrayList _connections;

	public Map() {
		_provinces = new System.Collections.Generic.Dictionary<int, Province>();
		_connections = new ArrayList();
	}

	/// <summary>
	/// null for an id that is no province.
	/// </summary>
	public Province ProvinceWithId(int id) {
		Province province;
		_provinces.TryGetValue(id, out province);
		return province;
	}
}
