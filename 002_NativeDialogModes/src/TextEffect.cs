/*
 * Shows short one- or two-line messages one at a time, using an animation clip on a lazily created
 * object. The message can have an optional player face and can be fitted to the board width. Every
 * Play overload adds an ETextStruct to a static queue. When no animation is playing, EndAnimation
 * takes the head of the queue, lays out the labels and face, removes that entry and restarts the
 * clip. StopAll clears everything, and Update can recolour the current text to the background
 * colour each frame.
 */
using UnityEngine;

public class TextEffect : MonoBehaviour
{
    /// <summary>
    /// This is the x offset StopAll gives the label when clearing.
    /// </summary>
    private const float SIDE_POSITION = 20.0f;
    private const float ANIMATION_TIME = 0.7f;
    private const float TEXT_SPACING = 1.0f;

    /// <summary>
    /// Created by the first Play call. IsStringsActive and the layout code depend on it existing.
    /// </summary>
    public static TextEffect textEffect = null;
	private static Label label = null;
    private static Label label_II = null;
	/// <summary>
	/// Copied from the message on screen. While true, Update overrides the text colour.
	/// </summary>
	private static bool is_useBackColor = false;

    /// <summary>
    /// One queued message, with its font choice, orientation, colour mode and an optional delegate
    /// that supplies the face texture.
    /// </summary>
    public struct ETextStruct
    {
        public string text;
        public string text_2;
        public Color color;
        public bool is_colored;
        public bool is_upSideDown;
        public bool is_unicode;
        /// <summary>
        /// A single face sprite shared by all messages and created on first construction. It is
        /// parented to the label, so the label must exist before any ETextStruct is built, and Play
        /// ensures that.
        /// </summary>
        public static Sprite sp_face;
        public static Shader smileShader = Shader.Find("Added/ColoredAlpha");
        public static Shader photoShader = Shader.Find("Added/VertexAlpha");
        public PlayerInfo.getFace playerFace;        
        public bool manageTextSize;

        public ETextStruct(string _text, string _text_2, Color _color, bool _is_colored, bool _is_upSideDown, PlayerInfo.getFace _Photo, bool _manageTextSize)
        {
            text = _text;
            text_2 = _text_2;
            color = _color;
            is_colored = _is_colored;
            is_upSideDown = _is_upSideDown;
            is_unicode = false;            
            playerFace = _Photo;            
            manageTextSize = _manageTextSize;

            if (sp_face == null)
            {
                sp_face = Sprite.Create(TextEffect.label.transform, Vector3.zero, Vector2.one * 1.2f, "Textures/anonimus", "Added/ColoredAlpha", "sp_face");
                sp_face.is_soft_circle = true;
                sp_face.visible = false;
            }
        }
    };
	private static System.Collections.Generic.List<ETextStruct> queue = new System.Collections.Generic.List<ETextStruct>();

    public static void Play(string newText)
    {        
        Play(newText, Color.white, true);
    }

    /// <summary>
    /// Note the argument order: line2 becomes the main label text and line1 becomes the second
    /// line.
    /// </summary>
    public static void Play(string line1, string line2, Color textColor, bool manageTextSize = false)
    {
        bool _talkEffect = manageTextSize;
        Play(line2, line1, textColor, null, false, false, false, _talkEffect);
    }

    public static void Play(string newText, Color newColor, bool useBackGroundColor = false, bool usd = false, bool _is_unicode = false, bool manageTextSize = false)
    {
        Play(newText, string.Empty, newColor, null, useBackGroundColor, usd, _is_unicode, manageTextSize);
    }

    public static void Play(string newText, Color newColor, PlayerInfo.getFace playerFace, bool useBackGroundColor = false, bool usd = false, bool _is_unicode = false, bool manageTextSize = false)
    {        
        Play(newText, string.Empty, newColor, playerFace, useBackGroundColor, usd, _is_unicode, manageTextSize);
    }

    /// <summary>
    /// All the overloads end here. On first use this creates the holder object, both labels
    /// (label_II is a child of label, one unit up) and the animation clip. It then queues the
    /// message and starts it straight away only when nothing is playing.
    /// </summary>
    public static void Play(string newText, string newText2, Color newColor, PlayerInfo.getFace playerFace, bool useBackGroundColor = false, bool usd = false, bool _is_unicode = false, bool manageTextSize = false)
    {
        
        if (textEffect == null)
        {
            textEffect = Utils.Create<TextEffect>(null, "textEffect");
            label = Label.Create(textEffect.transform, new Vector3(0.0f, 10.0f, -2.0f), " ", 0.2f, "label");
            label.SetColor(Color.red);
            label.gameObject.layer = 8;

            label_II = Label.Create(label.transform, new Vector3(0.0f, 1.0f, 0.0f), " ", 0.2f, "label_II");
            label_II.SetColor(Color.red);
            label_II.gameObject.layer = 8;

            textEffect.gameObject.AddComponent<Animation>();
            textEffect.animation.AddClip(Resources.Load("Animations/textEffectAnimation") as AnimationClip, "textEffectAnimation");
        }


        UpdateAspect();

        ETextStruct _textStruct = new ETextStruct(newText, newText2, newColor, useBackGroundColor, usd, playerFace, manageTextSize);
        _textStruct.is_unicode = _is_unicode;        
        queue.Add(_textStruct);

        if (!textEffect.animation.isPlaying)
        {
            textEffect.EndAnimation();
        }
    }

    /// <summary>
    /// True while a message is animating or others are still waiting. It needs a prior Play call,
    /// because textEffect is dereferenced.
    /// </summary>
    public static bool IsStringsActive()
    {
        return textEffect.animation.isPlaying || queue.Count > 0;
    }

    /// <summary>
    /// In landscape the label keeps unit scale. In portrait it shrinks by the aspect ratio, so
    /// 720x1280 gives 0.5625.
    /// </summary>
    public static void UpdateAspect()
    {
        float aspect = (float)Screen.width / (float)Screen.height;
        if (label != null)
        {
            if ((float)Screen.width > (float)Screen.height)
            {
                label.transform.localScale = Vector3.one;
            }
            else
            {
                label.transform.localScale = Vector3.one * aspect;
            }
        }
    }

	/// <summary>
	/// Hides both labels, stops the clip and drops every queued message. It does nothing before the
	/// first Play call.
	/// </summary>
	public static void StopAll()
	{
		if(textEffect != null)
		{
			label.transform.localPosition = new Vector3(SIDE_POSITION, 0.0f, 0.0f);
			
			label.visible = false;
            label_II.visible = false;

			textEffect.animation.Stop();
			queue.Clear();
		}
	}

	/// <summary>
	/// Shows the queued message at the head and removes it. With nothing queued, it leaves the
	/// current state alone.
	/// </summary>
	private void EndAnimation()
	{
		if(queue.Count > 0)
		{
            textEffect.transform.localEulerAngles = new Vector3(0, 0, queue[0].is_upSideDown ? 180 : 0);

            // Unicode text uses its own font at size 0.35 instead of 0.2.
            string f_face = queue[0].is_unicode ? "helvetica_uni" : "helvetica_light";
            float textSize = queue[0].is_unicode ? 0.35f : 0.2f;            
            label.SetFont(f_face);            
            label.SetSize(textSize);
			label.Text = queue[0].text;            
			label.SetSharedColor(queue[0].color);
			label.visible = true;


            float textLabel_fullWidth = label.renderer.bounds.size.x;

            float fontLabel_II_up = 0f;
            float textLabel_II_fullWidth = 0f;

            float textLabel_maxWidth = label.renderer.bounds.extents.x / label.transform.localScale.x;
            float textLabel_II_maxWidth = 0f;

            if (queue[0].text_2.Length > 0)
            {
                label_II.SetFont(f_face);
                label_II.SetSize(textSize);
                label_II.Text = queue[0].text_2;                
                label_II.SetSharedColor(queue[0].color);
                label_II.visible = true;

                textLabel_II_fullWidth = label_II.renderer.bounds.size.x;
                
                // A second line moves the whole group by half a unit. The sign follows the
                // 180-degree flip, so the pair stays centred when upside down.
                fontLabel_II_up = 0.5f * (queue[0].is_upSideDown ? 1.0f : -1.0f);
                textLabel_II_maxWidth = label_II.renderer.bounds.extents.x / label_II.transform.localScale.x;                    
            }
            else
            {
                label_II.visible = false;
            }

            
            // The face delegate is called here and again on the next line. The face branch runs
            // only when a delegate exists and returns a texture.
            if (queue[0].playerFace != null && queue[0].playerFace() != null)
            {
                TextEffect.ETextStruct.sp_face.setTexture(queue[0].playerFace());
                // The placeholder texture is drawn with the coloured shader and tinted in the text
                // colour. Real photos use the vertex-alpha shader untinted.
                if (TextEffect.ETextStruct.sp_face.spTexture.name.Equals("anonimus"))
                {
                    TextEffect.ETextStruct.sp_face.setShader(TextEffect.ETextStruct.smileShader);
                    TextEffect.ETextStruct.sp_face.SetColor(queue[0].color);
                }
                else
                {
                    TextEffect.ETextStruct.sp_face.setShader(TextEffect.ETextStruct.photoShader);
                }
                TextEffect.ETextStruct.sp_face.visible = true;
              
                float sp_face_width = TextEffect.ETextStruct.sp_face.GetComponent<Sprite>().scale.x;                

                textEffect.transform.localPosition = new Vector3(sp_face_width / 2, fontLabel_II_up * label.transform.localScale.x, 0);
                    
                // Converts the board's world width into label units, using the ratio of the two
                // cameras' orthographic sizes, so it can be compared with the text width.
                float boardWidth = GmMaster.ins.board.renderer.bounds.size.x / label.transform.localScale.x * InterfaceCamera.instance.camera.orthographicSize / MainCamera.instance.camera.orthographicSize;                

                // Text that does not fit beside the face on both sides is cut to its first 7
                // characters plus "..." when it is over 12 characters. Single-line messages also
                // get the localised enemy-turn text with "@" removed. The text is then scaled by
                // the ratio of the free width to its width. Example: size 0.2, board 10, face 1
                // and text 12 give 0.2*8/12 ≈ 0.133.
                if ((label.renderer.bounds.size.x / label.transform.localScale.x + sp_face_width * 2) > boardWidth)
                {                
                    if (label.Text.Length > 12)
                    {                        
                        label.SetText(label.Text.Substring(0, 7) + "..." + (queue[0].text_2.Length > 0 ? string.Empty : Localization.GetString("_ENEMY_TURN").Replace("@", string.Empty)));
                    }
                    float size =  textSize * (boardWidth - sp_face_width * 2) / (label.renderer.bounds.size.x / label.transform.localScale.x);                    
                    label.SetSize(size);
                }

                if ((label_II.renderer.bounds.size.x / label.transform.localScale.x + sp_face_width * 2) > boardWidth)
                {
                    if (label_II.Text.Length > 12)
                    {
                        
                        // The enemy-turn suffix is added to the second line only when the first
                        // line does not already contain it.
                        label_II.SetText(label_II.Text.Substring(0, 7) + "..." + (label.Text.Contains(Localization.GetString("_ENEMY_TURN").Replace("@", string.Empty)) ? string.Empty : Localization.GetString("_ENEMY_TURN").Replace("@", string.Empty)));
                    }
                    float size = textSize * (boardWidth - sp_face_width * 2) / (label_II.renderer.bounds.size.x / label.transform.localScale.x);
                    label_II.SetSize(size);
                }



                textLabel_maxWidth = label.renderer.bounds.extents.x / label.transform.localScale.x;
                textLabel_II_maxWidth = label_II.visible ? (label_II.renderer.bounds.extents.x / label.transform.localScale.x) : 0;

                // The face sits left of the wider line, offset by its own width plus 0.1, and is
                // raised by 0.4 when a second line is shown.
                TextEffect.ETextStruct.sp_face.transform.localPosition = new Vector3(-Mathf.Max(textLabel_maxWidth, textLabel_II_maxWidth) - sp_face_width + 0.1f, 0.17f - fontLabel_II_up * 0.5f + (label_II.visible ? 0.4f : 0f), 0);
			}
			else
            {
                TextEffect.ETextStruct.sp_face.visible = false;
                // Without a face, the text is fitted only when requested, using Interface.whk as
                // the scale. A second line over 16 characters is cut to 14 plus "...".
                if (queue[0].manageTextSize)
                {
                    float boardWidth = GmMaster.ins.board.renderer.bounds.size.x / Interface.whk * InterfaceCamera.instance.camera.orthographicSize / MainCamera.instance.camera.orthographicSize;
                    if (label.renderer.bounds.size.x / Interface.whk > boardWidth)
                    {                        
                        label.SetSize(textSize * boardWidth / (label.renderer.bounds.size.x / Interface.whk));                        
                    }

                    if (label_II.renderer.bounds.size.x / Interface.whk > boardWidth)
                    {
                        if (label_II.Text.Length > 16)
                        {
                            label_II.SetText(label_II.Text.Substring(0, 14) + "...");
                        }                        
                        label_II.SetSize(textSize * boardWidth / (label_II.renderer.bounds.size.x / Interface.whk));                        
                    }
                }
                textEffect.transform.localPosition = new Vector3(0, fontLabel_II_up * Interface.whk, 0);
            }
        

            is_useBackColor = queue[0].is_colored;

			// The entry is removed only after all its fields have been read. The clip is stopped
			// before Play so that it restarts from the beginning.
			queue.RemoveAt(0);
			textEffect.animation.Stop();
			textEffect.animation.Play("textEffectAnimation");
		}
	}

	private void OnStop()
	{
		label.visible = false;
        label_II.visible = false;
	}
	
	private void Update()
	{
		// For messages that follow the background, both labels take the background's current
		// colour every frame.
		if(is_useBackColor)
		{
            Color currentColor = ColoredBackground.GetCurrentColor();

            label.SetSharedColor(currentColor);
            label_II.SetSharedColor(currentColor);
		}
	}
}
