using System;

namespace UnityEngine.UI
{
	// Handed in by the caller that saves and loads a UI's resources and properties.
	public interface IResourceOwner { }

	public interface IExtraResourceOwner { }

	public interface IPropertiesOwner { }

	public interface IResourceSaver
	{
		string TextureToId(Texture texture, bool is_manual);
		bool IsDoClear { get; }
	}

	public interface IResourceLoader
	{
		Texture TextureFromId(Component owner, string id);
	}

	public interface IDynTexture
	{
		void AddListener(Action on_load);
		void RemoveListener(Action on_load);
		bool IsDone { get; }
		Texture Texture { get; }
	}

	public delegate void LoadByRenderHandler(RawImage image, string texture_id);
}
