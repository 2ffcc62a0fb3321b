using System.Collections;
using Xunit;

public class ActionTests
{
	[Fact]
	public void QueueEntryMakesOneUpdateActionPerStateAndHash ()
	{
		ArrayList states = new ArrayList { GameStateType.STATE_TYPE_PROVINCE_STATE, GameStateType.STATE_TYPE_INVENTORY };
		ArrayList hashes = new ArrayList { 12L, 34L };
		ActionQueueEntry entry = new ActionQueueEntry (ReadMessageAction.ActionWithMessage (5), "error", states, hashes);
		Assert.Equal (2, entry.updateActions.Count);
		for (int i = 0; i < 2; i++) {
			UpdateGameStateAction update = Assert.IsType<UpdateGameStateAction> (entry.updateActions [i]);
			Assert.Equal (new object[] { states [i] }, update.stateTypes.ToArray ());
			Assert.Equal (new object[] { hashes [i] }, update.stateHashes.ToArray ());
		}
	}
}
