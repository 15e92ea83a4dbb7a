/*
 * UI helpers: a vertex list that also accepts ref adds, a raycast mode and one shared 2x2 empty
 * texture.
 */
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class VertexBuff : List<UIVertex>
	{
		public void Add(ref UIVertex vert)
		{
			Add(vert);
		}
	}

	public enum RaycastType
	{
		Default,
		Ignore,
	}

	public static class GraphicAssets
	{
		public static readonly Texture2D emptyTexture = new Texture2D(2, 2);
	}
}
