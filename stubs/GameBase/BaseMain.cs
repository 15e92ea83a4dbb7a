// Stand-in for the game body that the loader downloads and starts.
public class BaseMain : IGamePlugin
{
	public void Start ()
	{
		Log.LogGameState ("GameBase started");
	}
}
