// Stand-in for UnityEngine.Resources and TextAsset (the Unity engine): assets are read from the Resources folder beside
// the program. path.json, path.txt and path.bytes give a TextAsset; path.prefab a GameObject template (Prefab.cs).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; }
	}

	public static class Resources
	{
		static readonly string[] TEXT_EXTENSIONS = { ".json", ".txt", ".bytes" };
		static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path)
		{
			if (_loaded.TryGetValue(path, out Object found) && found != null)
				return found;
			Object asset = null;
			foreach (string ext in TEXT_EXTENSIONS)
			{
				string file = Path.Combine(Folder, path + ext);
				if (File.Exists(file))
				{
					asset = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
					break;
				}
			}
			string prefab = Path.Combine(Folder, path + ".prefab");
			if (asset == null && File.Exists(prefab))
				asset = Prefab.Load(prefab, Path.GetFileName(path));
			_loaded[path] = asset;
			return asset;
		}

		// Textures are blank placeholders named after their path.
		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			if (asset == null && typeof(Texture).IsAssignableFrom(systemTypeInstance))
				asset = _loaded[path] = new Texture2D { name = Path.GetFileName(path) };
			return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}
	}
}
