/*
 * RawImage draws one texture as a single colored quad, cropped by a UV rectangle, with no
 * sprite-style features. The texture can be set directly, through a resource saver and loader
 * keyed by a texture id, or through an IDynTexture that pushes its texture whenever it fires. The
 * load type selects how loading starts: Auto loads in LoadResource, and ByRender defers to a
 * static handler called from Update a few frames after enable. Changing the texture or UV rect
 * marks the graphic dirty so OnFillVBO rebuilds the quad.
 */
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
	/// <summary>
	/// Displays texture without UI properties.
	/// </summary>
	[AddComponentMenu("UI/Raw Image", 12)]
	public class RawImage : MaskableGraphic, IResourceOwner, IExtraResourceOwner, IPropertiesOwner
	{
		public enum LoadType {
			Auto,
			Manual,
			ByRender,
		}
		
		[SerializeField][FormerlySerializedAs("m_Tex")]
		Texture	m_Texture;

		[SerializeField]
		LoadType m_LoadType;
		
		[SerializeField]
		string m_Texture_id;

		/// <summary>
		/// Holds a listener registration, so it must be replaced through DynTexture so the old
		/// source stops calling OnLoadTexture.
		/// </summary>
		IDynTexture _dyn_texture;
		public static LoadByRenderHandler load_by_render_handler;

		/// <summary>
		/// Never reset in OnEnable, so the ByRender handler fires once per instance.
		/// </summary>
		bool _has_load;
		int _update_count;

		[SerializeField]
		Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage()
		{}

		[SerializeField] RaycastType m_raycastType;
		public override RaycastType raycastType
		{
			get
			{
				return m_raycastType;
			}
			set
			{
				m_raycastType = value;
			}
		}

		protected override void OnEnable ()
		{
			base.OnEnable ();
			_update_count = 0;
		}
	
		protected override void Update ()
		{
			base.Update ();
			// The handler fires on the sixth Update after the most recent enable, because the
			// counter must exceed 5.
			if(!_has_load && m_LoadType == LoadType.ByRender)
			{
				_update_count++;
				if(_update_count > 5)
				{
					_has_load = true;
					if(load_by_render_handler != null)
						load_by_render_handler(this, m_Texture_id);
				}
			}
		}
		public override Texture mainTexture {
			get {
				return m_Texture ?? GraphicAssets.emptyTexture;
			}
		}

		public override float GetBestSize (int axis)
		{
			if (m_Texture == null)
				return 0;
			return axis == 0 ? m_Texture.width : m_Texture.height;
		}

		/// <summary>
		/// Returns or sets the texture used to draw this Image.
		/// </summary>
		public virtual Texture texture {
			get {
				return m_Texture;
			}
			set {
				if (m_Texture == value)
					return;

				m_Texture = value;
				SetAllDirty();
			}
		}

		public Rect uvRect
		{
			get
			{
				return m_UVRect;
			}
			set
			{
				if (m_UVRect == value)
					return;
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		public override void SetNativeSize()
		{
			// Sizes to the texture's pixels times the UV fraction; collapsing the anchors makes
			// sizeDelta the actual rect size.
			Texture tex = mainTexture;
			if (tex != null)
			{
				int w = Mathf.RoundToInt(tex.width * uvRect.width);
				int h = Mathf.RoundToInt(tex.height * uvRect.height);
				rectTransform.anchorMax = rectTransform.anchorMin;
				rectTransform.sizeDelta = new Vector2(w, h);
				SetLayoutDirty();
			}
		}

		protected override void OnFillVBO(VertexBuff vbo)
		{
			Texture tex = mainTexture;
			if (tex != null)
			{
				Vector4 dims = Vector4.zero;

				int r = Mathf.RoundToInt(tex.width * uvRect.width);
				int t = Mathf.RoundToInt(tex.height * uvRect.height);

				// An odd pixel count is rounded up to even and the quad's far edge is pulled in by
				// r/even; r=101 gives 101/102, about 0.990 of the rect width.
				float evenWidth = (r & 1) == 0 ? r : r + 1;
				float evenHeight = (t & 1) == 0 ? t : t + 1;

				dims.x = 0;
				dims.y = 0;
				dims.z = r / evenWidth;
				dims.w = t / evenHeight;

				// Shifting by the pivot places the corners relative to the rect's pivot in local
				// space.
				dims.x -= rectTransform.pivot.x;
				dims.y -= rectTransform.pivot.y;
				dims.z -= rectTransform.pivot.x;
				dims.w -= rectTransform.pivot.y;

				dims.x *= rectTransform.rect.width;
				dims.y *= rectTransform.rect.height;
				dims.z *= rectTransform.rect.width;
				dims.w *= rectTransform.rect.height;

				vbo.Clear();
				// Corners go bottom-left, top-left, top-right, bottom-right, each with the
				// matching UV corner.
				UIVertex vert = UIVertex.simpleVert;
				vert.position = new Vector2(dims.x, dims.y);
				vert.uv0 = new Vector2(m_UVRect.xMin, m_UVRect.yMin);
				vert.color = color;
				vbo.Add(ref vert);
			
				vert.position = new Vector2(dims.x, dims.w);
				vert.uv0 = new Vector2(m_UVRect.xMin, m_UVRect.yMax);
				vert.color = color;
				vbo.Add(ref vert);
			
				vert.position = new Vector2(dims.z, dims.w);
				vert.uv0 = new Vector2(m_UVRect.xMax, m_UVRect.yMax);
				vert.color = color;
				vbo.Add(ref vert);

				vert.position = new Vector2(dims.z, dims.y);
				vert.uv0 = new Vector2(m_UVRect.xMax, m_UVRect.yMin);
				vert.color = color;
				vbo.Add(ref vert);
			}
		}

		public virtual void ClearResource(IResourceSaver saver)
		{
			// Passes true to the saver only for Auto loading.
			bool is_manual = m_LoadType == LoadType.Auto;
			m_Texture_id = saver.TextureToId(texture, is_manual);
			if(saver.IsDoClear)
			{
				texture = null;
			}
		}
	
		public void LoadResource(IResourceLoader loader)
		{
			if(m_LoadType == LoadType.Auto)
			{
				texture = loader.TextureFromId(this, m_Texture_id);
			}
		}
		public IDynTexture DynTexture {
			get {
				return _dyn_texture;
			}
			// The old source is unhooked first; a source that is already done applies its texture
			// at once, and null clears the texture.
			set {
				if(_dyn_texture != null)
				{
					_dyn_texture.RemoveListener(OnLoadTexture);
				}
				_dyn_texture = value;
				if(_dyn_texture != null)
				{
					_dyn_texture.AddListener(OnLoadTexture);
					if(_dyn_texture.IsDone)
					{
						OnLoadTexture();
					}
				}
				else
				{
					texture = null;
				}
			}
		}

		void OnLoadTexture()
		{
			texture = _dyn_texture.Texture;
		}

		protected override void OnDestroy ()
		{
			// Detaching here removes the listener so the source no longer calls back into a
			// destroyed component.
			DynTexture = null;
			base.OnDestroy ();
		}

		public Vector2 GetScreenSize()
		{
			// Returns zero when inactive or outside a canvas; otherwise the rect size times the
			// canvas scale factor.
			if(!IsActive() || canvas == null)
				return Vector2.zero;
			Rect rect = rectTransform.rect;
			float scale = canvas.scaleFactor;
			return new Vector2(rect.width * scale, rect.height * scale);
		}

		public void SaveProperties (Dictionary<string, object> ht)
		{
			// Add throws if the key is already present.
			ht.Add("m_raycastType", m_raycastType);
		}

		public void LoadProperties (Dictionary<string, object> ht)
		{
			// The indexer throws if the key is absent.
			m_raycastType = (RaycastType)(int)ht["m_raycastType"];
		}

		public void CollectExtraResources(List<object> list)
		{
			if(_dyn_texture != null)
				list.Add(_dyn_texture);
		}
	}
}
