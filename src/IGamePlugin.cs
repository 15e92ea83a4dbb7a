// GameBase 的入口
public interface IGamePlugin
{
	void Start ();
}
