/// <summary>
/// Holds per-seat game state. WinSequence starts at LudoManager.PlayerCount, so a player who never
/// finishes keeps the last place when the models are sorted.
/// </summary>
public class PlayerModel
{
	public PlayerController PlayerController;
	public string Name;
	public int Score;
	public LudoManager.Color Color;
	public bool Active;
	public int WinCount;
	public int WinSequence;

	public PlayerModel(PlayerController playerController, string name, bool active, LudoManager.Color color)
	{
		this.PlayerController = playerController;
		Name = name;
		Color = color;
		Active = active;
		WinSequence = LudoManager.PlayerCount;
	}
}
