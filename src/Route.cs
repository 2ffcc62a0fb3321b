using System.Collections;

/// <summary>
/// A path of nodes from a start node, as Province.RecalcNeighbours walks the map: it counts the
/// provinces and sea points on it and expands into one route per adjacent node not yet on it.
/// </summary>
public class Route {
	public ArrayList _nodes;
	public int _numProvinces;

	public Route(Node start) {
		_nodes = new ArrayList();
		Add(start);
	}

	private Route(Route route, Node next) {
		_nodes = new ArrayList(route._nodes);
		_numProvinces = route._numProvinces;
		Add(next);
	}

	private void Add(Node node) {
		_nodes.Add(node);
		if (node is Province)
			_numProvinces++;
	}

	public int NumNodes() {
		return _nodes.Count;
	}

	public Node End() {
		return (Node)_nodes[_nodes.Count - 1];
	}

	public int NumSeaPoints() {
		int count = 0;
		foreach (Node node in _nodes)
			if (node is SeaPoint)
				count++;
		return count;
	}

	/// <summary>
	/// One longer route for each node next to the end that the route does not hold yet.
	/// </summary>
	public ArrayList Expand() {
		ArrayList routes = new ArrayList();
		foreach (Node next in End().Expand())
			if (!_nodes.Contains(next))
				routes.Add(new Route(this, next));
		return routes;
	}
}
