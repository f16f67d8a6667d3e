using System;
using UnityEngine;

/// <summary>
/// The game's textured quad: a MeshRenderer with the sprite's material on an object of its own
/// under the parent, on the parent's layer. The quad is size wide and high in the object's own
/// units and is placed around its pivot (the centre unless SetPivot says otherwise); the object's
/// localScale stays free for the callers' animations. "scale" is the quad's size, not localScale.
/// This type shadows UnityEngine.Sprite in the game's files.
/// </summary>
public class Sprite : MonoBehaviour
{
	private MeshRenderer meshRenderer;
	private Vector2 size = Vector2.one;
	private Vector2 pivot = new Vector2(0.5f, 0.5f);

	/// <summary>
	/// The shape to draw: a soft circle is a disc of soft_circle_scnt segments inscribed in the
	/// quad, its edge fading out over soft_circle_bsize (faces and boards are round). The engine
	/// stand-in draws nothing, so the shape is only recorded; the bounds are the quad's either way.
	/// </summary>
	public bool is_soft_circle = false;
	public int soft_circle_scnt = 32;
	public float soft_circle_bsize = 0.01f;

	/// <summary>
	/// True from SetAsyncTexture until its picture has arrived.
	/// </summary>
	public bool is_async_loading = false;
	private int async_ticket = 0;

	public static Sprite Create(Transform parent, Vector2 size, Material material, string name = "sprite")
	{
		return Create(parent, Vector3.zero, size, material, name);
	}

	/// <summary>
	/// A Vector3 size converts to its x and y.
	/// </summary>
	public static Sprite Create(Transform parent, Vector3 localPos, Vector2 size, Material material, string name = "sprite")
	{
		Sprite sp = Utils.Create<Sprite>(parent, localPos, name);
		if (sp.meshRenderer == null) sp.Awake(); // under an inactive parent Unity defers Awake
		sp.meshRenderer.material = material;
		sp.SetScale(size);
		return sp;
	}

	/// <summary>
	/// The material is new, with the named shader and the texture loaded from Resources.
	/// </summary>
	public static Sprite Create(Transform parent, Vector3 localPos, Vector2 size, string texturePath, string shaderName, string name = "sprite")
	{
		Material material = new Material(Shader.Find(shaderName));
		material.mainTexture = Resources.Load(texturePath) as Texture2D;
		return Create(parent, localPos, size, material, name);
	}

	void Awake()
	{
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		if (meshRenderer == null)
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		UpdateBounds();
	}

	public bool visible
	{
		get { return meshRenderer.enabled; }
		set { meshRenderer.enabled = value; }
	}

	public Vector2 scale
	{
		get { return size; }
	}

	/// <summary>
	/// Sets the quad's size (a Vector3 converts to its x and y).
	/// </summary>
	public void SetScale(Vector2 _size)
	{
		size = _size;
		UpdateBounds();
	}

	/// <summary>
	/// The point of the quad that sits at the object's position, from (0,0) bottom left to (1,1)
	/// top right; e.g. (0.5,0) stands the quad on its bottom edge.
	/// </summary>
	public void SetPivot(float x, float y)
	{
		pivot = new Vector2(x, y);
		UpdateBounds();
	}

	public void SetPivot(Vector2 _pivot)
	{
		SetPivot(_pivot.x, _pivot.y);
	}

	public void SetColor(Color color)
	{
		meshRenderer.material.color = color;
	}

	public Material SpriteMaterial
	{
		get { return meshRenderer.material; }
		set { meshRenderer.material = value; }
	}

	public Texture2D spTexture
	{
		get { return meshRenderer.material.mainTexture as Texture2D; }
		set { meshRenderer.material.mainTexture = value; }
	}

	public void setTexture(Texture2D texture)
	{
		spTexture = texture;
	}

	public void setShader(Shader shader)
	{
		meshRenderer.material.shader = shader;
	}

	/// <summary>
	/// Shows the picture at the URL once TextureCache has it (the placeholder face if it cannot be
	/// loaded) and then calls onLoaded with the texture's name. Only the latest request of a
	/// sprite is applied: a picture asked for earlier that arrives later is dropped.
	/// </summary>
	public void SetAsyncTexture(string url, Action<string> onLoaded, bool use_cache)
	{
		async_ticket++;
		int ticket = async_ticket;
		is_async_loading = true;

		TextureCache.AsyncLoad(url, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int _num) {
			if (this == null || ticket != async_ticket) return;
			is_async_loading = false;
			if (_tex != null) setTexture(_tex);
			if (onLoaded != null) onLoaded(_tex != null ? _tex.name : string.Empty);
		}, use_cache);
	}

	/// <summary>
	/// Writes the quad into the object's own mesh, which the renderer's bounds come from: size wide
	/// and high, shifted off centre by the pivot.
	/// </summary>
	void UpdateBounds()
	{
		if (meshRenderer == null) return;
		MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
		if (meshFilter == null)
		{
			meshFilter = gameObject.AddComponent<MeshFilter>();
		}
		Vector2 min = new Vector2(-pivot.x * size.x, -pivot.y * size.y);
		Vector2 max = min + size;
		meshFilter.mesh.vertices = new Vector3[] { min, new Vector3(max.x, min.y, 0), max, new Vector3(min.x, max.y, 0) };
	}
}
