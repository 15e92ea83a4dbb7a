/*
 * Runs nested coroutines on App.main: Run keeps a stack, descends into any yielded IEnumerator and
 * passes everything else to the engine. With stop_previous, each Start replaces the token, so an
 * older Run ends at its next step.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 在 App.main 上运行协程; yield return Task.Call (e) 会先把 e 运行完
/// </summary>
public class Task
{
	bool _stop_previous;
	object _token = new object ();

	public Task (bool stop_previous)
	{
		_stop_previous = stop_previous;
	}

	public void Start (IEnumerator routine)
	{
		if (_stop_previous) {
			_token = new object ();
		}
		App.main.StartCoroutine (Run (routine, _token));
	}

	public static object Call (IEnumerator routine)
	{
		return routine;
	}

	IEnumerator Run (IEnumerator routine, object token)
	{
		Stack<IEnumerator> stack = new Stack<IEnumerator> ();
		stack.Push (routine);
		while (stack.Count > 0 && token == _token) {
			IEnumerator top = stack.Peek ();
			if (!top.MoveNext ()) {
				stack.Pop ();
			}
			else if (top.Current is IEnumerator) {
				stack.Push ((IEnumerator)top.Current);
			}
			else {
				yield return top.Current;
			}
		}
	}
}
