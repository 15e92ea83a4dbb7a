/*
 * Stores byte arrays by name; adding a name again replaces its bytes, and an unknown name reads as
 * null.
 */
using System.Collections.Generic;

// 按名字保存的一组数据
public class DataFile
{
	Dictionary<string, byte[]> _datas = new Dictionary<string, byte[]> ();

	public void AddData (string name, byte[] bytes)
	{
		_datas [name] = bytes;
	}

	// 没有时返回 null
	public byte[] GetData2 (string name)
	{
		byte[] bytes;
		_datas.TryGetValue (name, out bytes);
		return bytes;
	}
}
