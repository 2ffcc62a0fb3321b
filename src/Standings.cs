using System.Collections;

/// <summary>
/// The newspaper's ranking: RankingInfo items, the first place first.
/// </summary>
public class Standings {
	public ArrayList _ranking;

	public Standings() {
		_ranking = new ArrayList();
	}
}
