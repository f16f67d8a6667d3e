/*
 * Wraps a TextMesh on its own GameObject, using a font loaded from Resources and a MeshRenderer
 * drawing with that font's material. Create builds the object under a parent, takes the parent's
 * layer, then sets size and text; AddComponent runs Awake first, so labelMesh exists by then.
 * Text, size and visibility are kept in fields so they can be read back.
 */
using UnityEngine;

public class Label : MonoBehaviour
{
	
	private Font font;
	public TextMesh labelMesh;
	private MeshRenderer meshRenderer;

	private string text = string.Empty;
	private Color color = new Color(0f, 0f, 0f, 1f);
	private float size = 0.5f;
	private bool visibility = true;
	
	public bool visible
	{
		get { return visibility; }
		set
		{
			// Hiding only disables the renderer; the object and its text stay in place.
			if ( visibility != value )
				SetVisible(value);
		}
	}
	
	public string Text
	{
		get { return text; }
		set
		{
			SetText(value);
		}
	}
	
	void SetVisible( bool val)
	{
		if ( visibility != val )
		{
			visibility = val;
			meshRenderer.enabled = val;
		}
	}
	
	public static Label Create( Transform parent, Vector3 position, string text, float size = 0.5f, string name = "label")
    {
        GameObject obj;
        Label lab;

        obj = new GameObject();

        obj.name                = name;
        obj.transform.parent    = parent;
		
		if ( parent != null )
		{
			obj.layer = parent.gameObject.layer;
		}
		
		obj.transform.localPosition	= position;
        lab = obj.AddComponent<Label> ();
		
		lab.SetSize(size);
		lab.SetText(text);
    	
        return lab;
    }
	
	void Awake ()
	{
		// Loads the font from a Resources/Font/ path; SetFont uses the same folder.
		font = Resources.Load("Font/helvetica_light") as Font;
		
		labelMesh = gameObject.AddComponent<TextMesh>();
	
		labelMesh.font = font;
		labelMesh.text = text;
		labelMesh.anchor = TextAnchor.MiddleCenter;
		labelMesh.characterSize = size*0.64f;
		
		meshRenderer = gameObject.GetComponent<MeshRenderer>();
		
		if ( meshRenderer == null )
		{
			meshRenderer = gameObject.AddComponent<MeshRenderer>();
		}
		
		// The renderer draws with the font's own material, so a font change must also replace this
		// material, as SetFont does.
		meshRenderer.material = labelMesh.font.material;
		
		meshRenderer.material.color = color;
	}
	
	
	public void SetFont (string _fname) 
	{
		font = Resources.Load("Font/"+_fname) as Font;
		labelMesh.font = font;
		meshRenderer.material = labelMesh.font.material;
		labelMesh.text = text;
	}
	
	public void SetSize(float labelSize)
	{
		size = labelSize;
		// Character size is the requested size times 0.64, for example 0.5 becomes 0.32.
		labelMesh.characterSize = size*0.64f;
	}
	
	public void SetAnchor(TextAnchor anchor)
	{
		labelMesh.anchor = anchor;
	}
	
	public void SetText(string txt)
	{
		text = txt;
		labelMesh.text = text;
	}
	
	public void SetColor(Color color)
	{
		// In Unity, renderer.material gives this renderer its own material instance, while
		// SetSharedColor changes the shared material and so every renderer using it. Neither
		// updates the color field.
		labelMesh.renderer.material.color = color;
	}
	public void SetSharedColor(Color color)
	{
		labelMesh.renderer.sharedMaterial.color = color;
	}
}
