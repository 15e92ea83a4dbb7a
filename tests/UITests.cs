/*
 * Exercises UI parts on fresh GameObjects that also carry a Canvas, stepping Engine.Frame and then
 * reading the vertices the stub CanvasRenderer was given; the version, ini and rich-text parser
 * helpers are called directly. Anims and Res answer anim-frame and texture-resource calls with
 * fixed values. RichTextRender.manager and RawImage.load_by_render_handler are static and stay set
 * after the tests that assign them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The UI parts driven by frames as a caller would, and the rules they rest on.
public class UITests
{
	class Anims : IRichTextManager
	{
		public Rect[] GetAnimFrames (string name)
		{
			Rect frame = new Rect (0f, 0f, 0.25f, 1f);
			// "star" gives three quarter-wide frames at x 0, 0.25 and 0.5, "one" a single frame,
			// and any other name null, which is why the parser keeps <anim=nope> as plain text.
			return name == "star" ? new[] { frame, frame with { x = 0.25f }, frame with { x = 0.5f } } : name == "one" ? new[] { frame } : null;
		}
	}

	class Res : IResourceSaver, IResourceLoader, IDynTexture
	{
		public Action listeners;
		public Texture Texture { get; } = new Texture2D (1, 1);
		public bool IsDone { get; set; }
		public bool IsDoClear => true;
		/// <summary>
		/// TextureFromId accepts only "tex:True", so the texture comes back in the save/load test
		/// only if RawImage stored its id with is_manual true; listeners turns null once every
		/// handler is removed.
		/// </summary>
		public string TextureToId (Texture texture, bool is_manual) => texture == Texture ? "tex:" + is_manual : null;
		public Texture TextureFromId (Component owner, string id) => id == "tex:True" ? Texture : null;
		public void AddListener (Action on_load) => listeners += on_load;
		public void RemoveListener (Action on_load) => listeners -= on_load;
	}

	static T Make<T> ()
	{
		return new GameObject ("ui", typeof (Canvas), typeof (T)).GetComponent<T> ();
	}

	[Fact]
	public void RawImageDrawsItsTexture ()
	{
		RawImage image = Make<RawImage> ();
		image.texture = new Texture2D (3, 4);
		image.rectTransform.sizeDelta = new Vector2 (60, 40);
		Engine.Frame ();
		Assert.Equal (new Vector3[] { new (-30, -20, 0), new (-30, 20, 0), new (15, 20, 0), new (15, -20, 0) }, image.canvasRenderer.vertices.ConvertAll (v => v.position));
		Assert.Equal (new Vector2 (1, 1), image.canvasRenderer.vertices [2].uv0);
		image.SetNativeSize ();
		Assert.Equal (new Vector2 (3, 4), image.rectTransform.sizeDelta);
		Assert.Equal (4, image.GetBestSize (1));
		image.GetComponent<Canvas> ().scaleFactor = 2;
		Assert.Equal (new Vector2 (6, 8), image.GetScreenSize ());
	}

	[Fact]
	public void RawImageSavesAndLoadsItsResourcesAndProperties ()
	{
		Res res = new Res ();
		RawImage image = Make<RawImage> ();
		image.texture = res.Texture;
		image.ClearResource (res);
		Assert.Null (image.texture);
		image.LoadResource (res);
		Assert.Same (res.Texture, image.texture);
		Dictionary<string, object> props = new Dictionary<string, object> ();
		image.raycastType = RaycastType.Ignore;
		image.SaveProperties (props);
		image.raycastType = RaycastType.Default;
		image.LoadProperties (props);
		Assert.Equal (RaycastType.Ignore, image.raycastType);
	}

	[Fact]
	public void ByRenderLoadsOnceOnTheSixthUpdate ()
	{
		List<string> loads = new List<string> ();
		RawImage.load_by_render_handler = (image, id) => loads.Add (id);
		RawImage image = Make<RawImage> ();
		// The load type and texture id are private, so reflection sets them; none after five
		// frames and exactly one after ten means a single load within frames six to ten.
		typeof (RawImage).GetField ("m_LoadType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (image, RawImage.LoadType.ByRender);
		typeof (RawImage).GetField ("m_Texture_id", BindingFlags.Instance | BindingFlags.NonPublic).SetValue (image, "bg");
		for (int i = 0; i < 5; i++)
			Engine.Frame ();
		Assert.Empty (loads);
		for (int i = 0; i < 5; i++)
			Engine.Frame ();
		Assert.Equal (new[] { "bg" }, loads);
	}

	[Fact]
	public void DynTextureAppliesSwapsAndDetaches ()
	{
		Res a = new Res { IsDone = true }, b = new Res ();
		RawImage image = Make<RawImage> ();
		// a is done, so its texture shows at once; b is not, so its texture arrives only when its
		// listener fires. Swapping detaches from a, and destroying the image detaches from b and
		// clears the texture.
		image.DynTexture = a;
		Assert.Same (a.Texture, image.texture);
		image.DynTexture = b;
		Assert.Null (a.listeners);
		b.listeners ();
		Assert.Same (b.Texture, image.texture);
		List<object> extra = new List<object> ();
		image.CollectExtraResources (extra);
		Assert.Equal (new object[] { b }, extra);
		UnityEngine.Object.Destroy (image);
		Assert.Null (b.listeners);
		Assert.Null (image.texture);
	}

	[Fact]
	public void RichTextRenderHitsTheNearestLinkAndAnimates ()
	{
		RichTextRender.manager = new Anims ();
		Text text = Make<Text> ();
		RichTextRender render = RichTextRender.Create (text.rectTransform);
		Assert.Same (render, RichTextRender.Create (text.rectTransform));
		render.Parse ("Go <link=shop>to shop</link><link=bag>bag</link> <anim=star>");
		text.text = render.DisplayText;
		Engine.Frame ();
		render.BuildRichInfo (text, text.canvasRenderer.vertices.ToArray ());
		// With the stub's 10-wide, 20-high glyphs, "to shop" spans x 30 to 100 and "bag" 100 to
		// 130, so x 99 hits shop and 101 bag; (40, 40) lies 20 above the glyph tops, more than the
		// 10 passed.
		Assert.Equal ("shop", render.TestHit (new Vector2 (99, 10), 10));
		Assert.Equal ("bag", render.TestHit (new Vector2 (101, 10), 10));
		Assert.Null (render.TestHit (new Vector2 (40, 40), 10));
		Vector2 uv = render.canvasRenderer.vertices [0].uv0;
		for (int i = 0; i < 7; i++)
			Engine.Frame ();
		Assert.NotEqual (uv, render.canvasRenderer.vertices [0].uv0);
		render.HideOrDestroy ();
		Assert.Empty (render.canvasRenderer.vertices);
		Assert.Equal ("", render.DisplayText);
	}

	[Fact]
	public void RotateAnimTurnsBySpeedTimesUnscaledTime ()
	{
		RotateAnim anim = Make<RotateAnim> ();
		anim.speed = 90;
		Engine.Frame ();
		Engine.Frame ();
		Assert.Equal (90 * 2 * Time.unscaledDeltaTime, anim.transform.localEulerAngles.z, 3);
	}

	[Fact]
	public void EventDataRatesAndResets ()
	{
		DragEventData drag = new DragEventData { size = new Vector2 (100, 50), start_pos = new Vector2 (10, 10), cur_pos = new Vector2 (60, 35), delta = new Vector2 (-25, 5) };
		// The expected rates are offset over half the size: (60,35)-(10,10) = (50,25) over (50,25)
		// gives (1,1), and delta (-25,5) over (50,25) gives (-0.5,0.2); a zero height zeroes the
		// whole total rate.
		Assert.Equal (new Vector2 (1, 1), drag.GetTotalDragRate ());
		Assert.Equal (new Vector2 (-0.5f, 0.2f), drag.GetDeltaDragRate ());
		drag.size = new Vector2 (100, 0);
		Assert.Equal (Vector2.zero, drag.GetTotalDragRate ());
		UIEventData data = new UIEventData { canceled = true, str1 = "x", pointerEventData = new PointerEventData () };
		data.Reset ();
		Assert.False (data.canceled);
		Assert.Null (data.str1 ?? (object)data.pointerEventData);
		AxisEventData axis = new AxisEventData (null);
		Assert.Equal (MoveDirection.None, axis.moveDir);
		Assert.Equal (Vector2.zero, axis.moveVector);
	}

	[Fact]
	public void VersionsCompareByMajorAndMinor ()
	{
		Assert.Equal ("1.2.0", VersionConfigUtils.ConvertPlatformVersion ("1.2"));
		Assert.Equal ("1.2.3", VersionConfigUtils.ConvertPlatformVersion ("1.2.3"));
		Assert.True (new VersionNum ("1.9.9").IsMajorMinorLess (new VersionNum ("2.0")));
		Assert.True (new VersionNum ("1.2.9").IsMajorMinorLess (new VersionNum ("1.3.0")));
		Assert.False (new VersionNum ("1.2.0").IsMajorMinorLess (new VersionNum ("1.2.9")));
		Assert.False (new VersionNum ("2.0").IsMajorMinorLess (new VersionNum ("1.9")));
		Assert.Equal ("0.0.0", new VersionNum (null).ToString ());
	}

	[Fact]
	public void IniTextAndLocalVersionFile ()
	{
		Dictionary<string, string> dict = TextParser.ParseIni ("a:1\nres_url: http://x:80/ \nnoise\na:2", null, ':', false);
		// Lines split at the first separator and values are trimmed, so res_url keeps its port
		// colon; the line without one is dropped, with false the first a:1 wins, and true lets a:2
		// replace it.
		Assert.Equal (new Dictionary<string, string> { ["a"] = "1", ["res_url"] = "http://x:80/" }, dict);
		Assert.Equal ("2", TextParser.ParseIni ("a:2", dict, ':', true) ["a"]);
		string fname = Path.Combine (Directory.CreateTempSubdirectory ().FullName, "version.txt");
		LocalIniFile ini = new LocalIniFile ();
		ini.Load (fname);
		Assert.Null (ini.GetDllVer ());
		ini.SetDllVer ("7");
		ini = new LocalIniFile ();
		ini.Load (fname);
		Assert.Equal ("7", ini.GetDllVer ());
	}

	[Fact]
	public void RichTextParserTurnsTagsIntoDisplayText ()
	{
		RT_Parser parser = new RT_Parser ();
		parser.Parse (new Anims (), "a<link=7>bc</link>d<anim=star><anim=one><anim=nope>");
		// Links become their inner text and each known anim one space, so tag indexes point into
		// the display text: bc at 1, star at 4, one at 5; the unknown anim stays as written,
		// untagged.
		Assert.Equal ("abcd  <anim=nope>", parser.DisplayText);
		Assert.Equal (new[] { "Link 1 bc 7 ", "Anim 4    3", "Anim 5    1" }, parser.TagList.ConvertAll (t => t.type + " " + t.index + " " + t.display_text + " " + t.link_id + " " + t.anim?.Length));
		Assert.True (parser.HasLink && parser.HasAnim);
		parser.Parse (new Anims (), "x<anim=one>");
		// A single-frame anim alone does not set HasAnim, and the flags from the last parse do not
		// carry over.
		Assert.False (parser.HasLink || parser.HasAnim);
	}
}
