/// <summary>
/// One place of the newspaper's ranking.
/// </summary>
public class RankingInfo {
	public int _playerId;
}
