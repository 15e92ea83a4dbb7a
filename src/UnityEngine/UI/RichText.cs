using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine.UI
{
	public enum RT_TagType
	{
		Link,
		Anim,
	}

	public class RT_TagInfo
	{
		public RT_TagType type;
		// Index of the tag's first character in DisplayText.
		public int index;
		public string display_text;
		public string link_id;
		// The uv rects of the animation's frames.
		public Rect[] anim;
	}

	// Handed in by the caller: the uv rects of a named animation, null when unknown.
	public interface IRichTextManager
	{
		Rect[] GetAnimFrames(string name);
	}

	/// <summary>
	/// Turns <link=ID>words</link> into a Link tag and <anim=NAME> into an Anim tag holding one
	/// placeholder character; other text stays.
	/// </summary>
	public class RT_Parser
	{
		static readonly Regex _tag = new Regex("<link=([^>]*)>(.*?)</link>|<anim=([^>]*)>");

		public string DisplayText { get; private set; } = "";
		public List<RT_TagInfo> TagList { get; } = new List<RT_TagInfo>();
		public bool HasLink { get; private set; }
		// Only an animation of more than one frame needs redrawing.
		public bool HasAnim { get; private set; }

		public void Parse(IRichTextManager manager, string text)
		{
			Clear();
			StringBuilder builder = new StringBuilder();
			int last = 0;
			foreach (Match m in _tag.Matches(text))
			{
				builder.Append(text, last, m.Index - last);
				last = m.Index + m.Length;
				RT_TagInfo info = new RT_TagInfo { index = builder.Length };
				if (m.Groups[1].Success)
				{
					info.type = RT_TagType.Link;
					info.link_id = m.Groups[1].Value;
					info.display_text = m.Groups[2].Value;
					HasLink = true;
				}
				else
				{
					info.anim = manager == null ? null : manager.GetAnimFrames(m.Groups[3].Value);
					if (info.anim == null)
					{
						builder.Append(m.Value);
						continue;
					}
					info.type = RT_TagType.Anim;
					info.display_text = " ";
					HasAnim |= info.anim.Length > 1;
				}
				builder.Append(info.display_text);
				TagList.Add(info);
			}
			builder.Append(text, last, text.Length - last);
			DisplayText = builder.ToString();
		}

		public void Clear()
		{
			DisplayText = "";
			TagList.Clear();
			HasLink = HasAnim = false;
		}
	}

	/// <summary>
	/// Keeps the text's vertex positions in the render's space and draws an animated quad over
	/// each Anim tag's placeholder.
	/// </summary>
	public class RT_Builder
	{
		const float FramesPerSecond = 10f;

		public List<Vector3> PosList { get; } = new List<Vector3>();
		List<RT_TagInfo> _anims = new List<RT_TagInfo>();

		public bool Valid
		{
			get { return _anims.Count > 0; }
		}

		public void Build(Text text, IRichTextManager manager, Vector3 to_local, RT_Parser parser, UIVertex[] vbo)
		{
			Clear();
			foreach (UIVertex vert in vbo)
				PosList.Add(vert.position + to_local);
			_anims.AddRange(parser.TagList.FindAll(x => x.type == RT_TagType.Anim));
		}

		public void UpdateRender(CanvasRenderer renderer, Material material)
		{
			List<UIVertex> verts = new List<UIVertex>();
			foreach (RT_TagInfo info in _anims)
			{
				Rect uv = info.anim[(int)(Time.time * FramesPerSecond) % info.anim.Length];
				for (int k = 0; k < 4; k++)
				{
					UIVertex vert = UIVertex.simpleVert;
					vert.position = PosList[info.index * 4 + k];
					vert.uv0 = new Vector2(k < 2 ? uv.xMin : uv.xMax, k == 1 || k == 2 ? uv.yMax : uv.yMin);
					verts.Add(vert);
				}
			}
			renderer.SetVertices(verts);
			renderer.SetMaterial(material, null);
		}

		public void Clear()
		{
			PosList.Clear();
			_anims.Clear();
		}
	}
}
