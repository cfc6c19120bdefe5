using System.IO;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's downloaded art: pet bundles kept once loaded (until unloaded), and the skill effect
/// prefabs. Other screens add their loaders to this partial class.
/// </summary>
public static partial class AssetsManager
{
	/// <summary>The pet bundles loaded, by pet id (or prefab name).</summary>
	static readonly Dictionary<string, AssetBundle> pets = new Dictionary<string, AssetBundle>();

	/// <summary>The pet's bundle (Assets/pets/NAME under the data folder), loaded once; null when it was not downloaded.</summary>
	public static AssetBundle LoadPet(string name)
	{
		AssetBundle bundle;
		if (pets.TryGetValue(name, out bundle) && bundle != null) return bundle;
		bundle = AssetBundle.LoadFromFile(Config.PersistentAssetsDirectory + "/pets/" + name);
		if (bundle != null) pets[name] = bundle;
		return bundle;
	}

	/// <summary>Lets the pet's bundle go (an enemy's, when its battle wave is over).</summary>
	public static void UnloadPet(string name)
	{
		AssetBundle bundle;
		if (!pets.TryGetValue(name, out bundle)) return;
		pets.Remove(name);
		if (bundle != null) bundle.Unload(true);
	}

	/// <summary>The prefab of a skill effect by its name (Prefabs/SkillEffect/NAME).</summary>
	public static GameObject LoadLSkillEffectAssetWithName(string name)
	{
		return Resources.Load<GameObject>("Prefabs/SkillEffect/" + name);
	}

	/// <summary>
	/// A texture from a downloaded image (path under Config.PersistentAssetsDirectory, as a banner
	/// url names it), with the wrap and filter modes given; null when the image is not there.
	/// </summary>
	public static Texture2D CreateTextureFromDocumentPath(string path, TextureWrapMode wrapMode, FilterMode filterMode)
	{
		if (string.IsNullOrEmpty(path)) return null;
		string full = Path.Combine(Config.PersistentAssetsDirectory, path.TrimStart('/'));
		if (!File.Exists(full)) return null;
		Texture2D tex = new Texture2D(2, 2);
		tex.LoadImage(File.ReadAllBytes(full));
		tex.wrapMode = wrapMode;
		tex.filterMode = filterMode;
		return tex;
	}

	/// <summary>The other downloaded bundles loaded, by kind ("gods", "bigicon", "spine", ...) then name.</summary>
	static readonly Dictionary<string, Dictionary<string, AssetBundle>> bundles = new Dictionary<string, Dictionary<string, AssetBundle>>();

	static AssetBundle LoadBundle(string kind, string name)
	{
		Dictionary<string, AssetBundle> loaded;
		if (!bundles.TryGetValue(kind, out loaded)) bundles[kind] = loaded = new Dictionary<string, AssetBundle>();
		AssetBundle bundle;
		if (loaded.TryGetValue(name, out bundle) && bundle != null) return bundle;
		bundle = AssetBundle.LoadFromFile(Config.PersistentAssetsDirectory + "/" + kind + "/" + name);
		if (bundle != null) loaded[name] = bundle;
		return bundle;
	}

	// lets the bundles of a kind go (all of them, or the one of that name)
	static void UnloadBundles(string kind, string name = null)
	{
		Dictionary<string, AssetBundle> loaded;
		if (!bundles.TryGetValue(kind, out loaded)) return;
		foreach (string key in new List<string>(loaded.Keys))
		{
			if (name != null && key != name) continue;
			if (loaded[key] != null) loaded[key].Unload(true);
			loaded.Remove(key);
		}
	}

	/// <summary>Lets every pet bundle go.</summary>
	public static void UnloadPets()
	{
		foreach (string name in new List<string>(pets.Keys)) UnloadPet(name);
	}

	public static void UnloadGods() { UnloadBundles("gods"); }
	public static void UnloadTeamIcon() { UnloadBundles("teamicon"); }
	public static void UnloadSmallIcon() { UnloadBundles("smallicon"); }
	public static void UnloadMap() { UnloadBundles("map"); }
	/// <summary>Lets the big icons go (all, or the pet's).</summary>
	public static void UnloadBigIcon(string petId = null) { UnloadBundles("bigicon", petId); }
	/// <summary>Lets the pet's Spine animation bundle go.</summary>
	public static void UnloadSpine(string petId = null) { UnloadBundles("spine", petId); }

	/// <summary>The clock tower's map bundle (map/clocktower under the data folder); null when it was not downloaded.</summary>
	public static AssetBundle LoadMapClockTower()
	{
		return LoadBundle("map", "clocktower");
	}

	/// <summary>A sprite of a whole downloaded image (see CreateTextureFromDocumentPath); null when it is not there. cache keeps it for the next call.</summary>
	public static Sprite CreateSpriteFromDocumentPath(string path, bool cache = false)
	{
		Sprite sprite;
		if (path != null && sprites.TryGetValue(path, out sprite)) return sprite;
		Texture2D tex = CreateTextureFromDocumentPath(path, TextureWrapMode.Clamp, FilterMode.Bilinear);
		if (tex == null) return null;
		sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
		if (cache) sprites[path] = sprite;
		return sprite;
	}
	static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	/// <summary>The font of that name (Fonts/NAME in the resources), loaded once.</summary>
	public static Font GetFontFromCache(string name)
	{
		Font font;
		if (!fonts.TryGetValue(name, out font) || font == null) fonts[name] = font = Resources.Load<Font>("Fonts/" + name);
		return font;
	}
	static readonly Dictionary<string, Font> fonts = new Dictionary<string, Font>();

	/// <summary>
	/// Puts the pet's model (its bundle's prefab "petID.prefab", or a blank model when it was not
	/// downloaded) in a new panel under the parent, and hands the panel to done at once.
	/// </summary>
	public static void CreatePetPanelObject(GameEngine_Pet.PetSerializedData_v2 data, GameObject parent, System.Action<PetPanel> done)
	{
		GameObject holder = new GameObject("PetPanel");
		holder.transform.SetParent(parent.transform, false);
		GameObject model = null;
		AssetBundle bundle = LoadPet(data.pet_id);
		if (bundle != null)
		{
			Object prefab = bundle.LoadAsset("pet" + data.pet_id.ToLower() + ".prefab", typeof(GameObject));
			if (prefab != null) model = (GameObject)Object.Instantiate(prefab);
		}
		if (model == null) model = new GameObject("pet" + data.pet_id);
		model.transform.SetParent(holder.transform, false);
		PetPanel panel = holder.AddComponent<PetPanel>();
		panel._petObject = model;
		Pet pet = model.GetComponent<Pet>() ?? model.AddComponent<Pet>();
		if (pet.SkeletonAnim == null) pet.SkeletonAnim = model.GetComponentInChildren<SkeletonAnimation>();
		if (done != null) done(panel);
	}
}
