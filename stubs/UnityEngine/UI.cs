// Stand-in for the Unity engine's UI base classes that the fork's files derive from; the
// fork's own additions to them are GetBestSize, raycastType, OnFillVBO, state and Update.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnEnable() { }
		protected virtual void Update() { }
		protected virtual void OnDestroy() { }
		/// <summary>
		/// Checks only enabled and is not virtual here, unlike Unity, whose virtual IsActive
		/// returns isActiveAndEnabled and so is also false on an inactive GameObject.
		/// </summary>
		public bool IsActive() => enabled;
	}

	public class EventSystem { }

	public class BaseEventData
	{
		/// <summary>
		/// The event system argument is dropped and Reset does nothing in this stub, whereas Unity
		/// keeps the event system and Reset clears the used flag.
		/// </summary>
		public BaseEventData(EventSystem eventSystem) { }
		public virtual void Reset() { }
	}

	public class PointerEventData { }

	public enum MoveDirection { None, Left, Up, Right, Down }
}

namespace UnityEngine.UI
{
	public struct UIVertex
	{
		public Vector3 position;
		public Color color;
		public Vector2 uv0;
		public static UIVertex simpleVert => new UIVertex { color = Color.white };
	}

	public class CanvasRenderer
	{
		public List<UIVertex> vertices = new List<UIVertex>();
		public Material material;
		public Texture texture;

		public void SetVertices(List<UIVertex> list) => vertices = new List<UIVertex>(list);

		public void SetMaterial(Material material, Texture texture)
		{
			this.material = material;
			this.texture = texture;
		}

		public void Clear() => vertices.Clear();
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
	}

	public class Graphic : UIBehaviour
	{
		internal bool dirty = true;
		public Color color = Color.white;
		public Material material;
		public CanvasRenderer canvasRenderer = new CanvasRenderer();
		public RectTransform rectTransform => (RectTransform)transform;
		public virtual Texture mainTexture => null;
		public virtual RaycastType raycastType { get; set; }
		protected Component state => this;

		public Canvas canvas
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.GetComponent<Canvas>() is Canvas c)
						return c;
				return null;
			}
		}

		public virtual float GetBestSize(int axis) => 0;
		public void SetAllDirty() => dirty = true;
		public void SetVerticesDirty() => dirty = true;
		public void SetLayoutDirty() => dirty = true;
		public virtual void SetNativeSize() { }
		protected virtual void OnFillVBO(VertexBuff vbo) { }

		internal void Rebuild()
		{
			dirty = false;
			UpdateGeometry();
			UpdateMaterial();
		}

		protected virtual void UpdateGeometry()
		{
			VertexBuff vbo = new VertexBuff();
			OnFillVBO(vbo);
			canvasRenderer.SetVertices(vbo);
		}

		protected virtual void UpdateMaterial() => canvasRenderer.SetMaterial(material, mainTexture);
	}

	public class MaskableGraphic : Graphic { }

	// The font renderer's stand-in: one quad a character, left to right, fontSize / 2 wide.
	public class Text : MaskableGraphic
	{
		string _text = "";
		public string text { get => _text; set { _text = value; SetVerticesDirty(); } }
		public int fontSize = 20;

		protected override void OnFillVBO(VertexBuff vbo)
		{
			float w = fontSize / 2f;
			for (int i = 0; i < _text.Length; i++)
			{
				UIVertex v = UIVertex.simpleVert;
				foreach (Vector2 corner in new[] { new Vector2(i, 0), new Vector2(i, 1), new Vector2(i + 1, 1), new Vector2(i + 1, 0) })
				{
					v.position = new Vector2(corner.x * w, corner.y * fontSize);
					vbo.Add(ref v);
				}
			}
		}
	}
}
