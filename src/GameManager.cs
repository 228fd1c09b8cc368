/// <summary>
/// Returns the player's team, or -1 when no player is set.
/// </summary>
public class GameManager
{
	public static int PlayerTeam()
	{
		Actor player = ActorManager.instance.player;
		return player != null ? player.team : -1;
	}
}
