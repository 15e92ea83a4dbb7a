// The host's part: serves a platform list and the packed GameBase, starts App and runs frames,
// clicking the labels given as arguments as each appears; then plays the caller of the UI parts.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

// The folder under the temp path becomes the server's root, with the packed GameBase.dll in
// share_data/plugins.
string root = Path.Combine (Path.GetTempPath (), "platform_server");
Directory.CreateDirectory (Path.Combine (root, "share_data/plugins"));
byte[] dll = File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "GameBase.dll"));
File.WriteAllBytes (Path.Combine (root, "share_data/plugins/GameBase.dll.gz"), PlatformServer.Pack (dll));
using PlatformServer server = new PlatformServer (root);
// One platform entry as a string.Format template, hence the doubled braces; config_str holds
// newline-separated key:value lines.
string platform = "{{\"name\":\"{0}\",\"res_url\":\"" + server.Url + "\",\"config_str\":\"oldest_version:1.0\\ndefault_version:1.0.1\\ndll_ver:1\"}}";
File.WriteAllText (Path.Combine (root, "platforms.txt"), "[" + string.Format (platform, "Official") + "," + string.Format (platform, "Test Server") + "]");
Environment.SetEnvironmentVariable ("GAME_PLATFORM_URL", server.Url + "platforms.txt");

// AddComponent runs App's Awake at once, setting App.main; Start, and with it the loader, runs in
// the first Engine.Frame.
new GameObject ("App", typeof (App));
Queue<string> clicks = new Queue<string> (args);
string screen = null;
// Stops after 1000 frames, on Application.Quit, or once the loader shows its starting-the-game
// text in the current language.
for (int frame = 0; frame < 1000 && !Application.hasQuit && App.DefaultLoadingMessage != LocalLang.GetLang ("stat_run_gamebase"); frame++) {
	Engine.Frame ();
	if (string.Join (" | ", GUI.drawn) != screen) {
		screen = string.Join (" | ", GUI.drawn);
		Console.WriteLine ("== screen: " + screen);
	}
	// A click is set only after the last one was consumed, since a matching Button resets
	// GUI.click, and only once its label is drawn, so arguments are clicked in order.
	if (GUI.click == null && clicks.Count > 0 && GUI.drawn.Contains (clicks.Peek ())) {
		GUI.click = clicks.Dequeue ();
		Console.WriteLine ("== click: " + GUI.click);
	}
}

GameObject canvas = new GameObject ("Canvas", typeof (Canvas));
RawImage image = new GameObject ("image", typeof (RawImage)).GetComponent<RawImage> ();
image.transform.SetParent (canvas.transform, false);
image.texture = new Texture2D (5, 4);
image.rectTransform.sizeDelta = new Vector2 (60, 40);
Text text = new GameObject ("text", typeof (Text)).GetComponent<Text> ();
text.transform.SetParent (canvas.transform, false);
RichTextRender.manager = new Anims ();
RichTextRender render = RichTextRender.Create (text.rectTransform);
render.Parse ("Go <link=shop>to shop</link> now <anim=star>");
text.text = render.DisplayText;
RotateAnim spin = new GameObject ("spin", typeof (RotateAnim)).GetComponent<RotateAnim> ();
spin.speed = 90;
// Engine.Frame rebuilds dirty graphics, so the text's vertices exist before they are read.
Engine.Frame ();
render.BuildRichInfo (text, text.canvasRenderer.vertices.ToArray ());
// Kept to compare with the animation frame shown seven frames later.
Vector2 uv = render.canvasRenderer.vertices [0].uv0;
for (int i = 0; i < 7; i++) {
	Engine.Frame ();
}
Console.WriteLine ("== RawImage of a 5x4 texture in 60x40: " + string.Join (" ", image.canvasRenderer.vertices.ConvertAll (v => "(" + v.position.x + ", " + v.position.y + ")")));
Console.WriteLine ("== rich text \"" + render.DisplayText + "\": link at (40, 10): " + render.TestHit (new Vector2 (40, 10), 10) + ", at (40, 300): " + (render.TestHit (new Vector2 (40, 300), 10) ?? "none"));
Console.WriteLine ("== animation frame uv.x: " + uv.x + " -> " + render.canvasRenderer.vertices [0].uv0.x);
Console.WriteLine ("== RotateAnim at 90/s after 8 frames: " + spin.transform.localEulerAngles.z + " degrees");

/// <summary>
/// Gives star three quarter-width uv frames side by side; any other name gets null, which leaves
/// that tag as plain text.
/// </summary>
class Anims : IRichTextManager
{
	public Rect[] GetAnimFrames (string name)
	{
		return name == "star" ? new Rect[] { new Rect (0f, 0f, 0.25f, 1f), new Rect (0.25f, 0f, 0.25f, 1f), new Rect (0.5f, 0f, 0.25f, 1f) } : null;
	}
}
