/*
 * Loads every sound effect clip from Resources when the component starts. Each clip is wrapped in
 * a SoundClip held in a static field, so any code can play it. All the wrappers play through this
 * object's AudioSource, and both play paths do nothing audible when Settings.SoundEnabled is
 * false. The static fields stay null until Start has run. instance points to the last SoundEffects
 * that started.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundEffects : MonoBehaviour
{
    public class SoundClip
	{
        AudioClip clip;        
        /// <summary>
        /// Static, so it is shared by every SoundClip: each constructor overwrites it, and all
        /// clips play on the AudioSource passed last. In Start, every clip passes the same
        /// base.audio.
        /// </summary>
        static AudioSource source;

        public SoundClip(AudioClip audioClip, AudioSource audioSource)
        {
            this.clip = audioClip;
            source = audioSource;
        }

        public AudioSource audioSource
        {
            get { return source; }
        }

        /// <summary>
        /// Swaps the clip and volume on the shared source and then plays it, cutting off whatever
        /// that source was playing. The clip and volume change even when sound is disabled.
        /// </summary>
        public void PlayThread(float scale = 1f)
		{                        
            source.clip = this.clip;
            source.volume = scale;
            
			if (Settings.SoundEnabled)
			{
			    source.Play();
			}   
		}

        /// <summary>
        /// PlayOneShot lets effects overlap without replacing the source's clip; scale multiplies
        /// the volume.
        /// </summary>
        public void Play(float scale = 1f)
        {
            if (Settings.SoundEnabled)
            {
                source.PlayOneShot(clip, scale);
            }
        }
    }

    public static SoundEffects instance;

    public static SoundClip win;
    public static SoundClip lose;
    public static SoundClip menuButton;
    public static SoundClip big;
    public static SoundClip medium;
    public static SoundClip small;
    public static SoundClip bigOut;
    public static SoundClip mediumOut;
    public static SoundClip smallOut;
    public static SoundClip touchStart;
    public static SoundClip touchEnd;
    public static SoundClip chips_recounting;
	
	//smiles	
	public static SoundClip amaze;
	public static SoundClip anger;
	public static SoundClip crying;
	public static SoundClip fear;
	public static SoundClip language;
	public static SoundClip laughter;
	public static SoundClip love;
	public static SoundClip offense;
	public static SoundClip smile;
	public static SoundClip wink;

    private static AudioSource source;

    public const float BUTTON_VOLUME = 0.3f;

	void Start()
	{
        instance = this;
        // base.audio is the AudioSource that the RequireComponent attribute guarantees on this
        // GameObject.
        win = new SoundClip((AudioClip)Resources.Load("Sounds/win"), base.audio);
        lose = new SoundClip((AudioClip)Resources.Load("Sounds/lose"), base.audio);
        menuButton = new SoundClip((AudioClip)Resources.Load("Sounds/menu_button"), base.audio);
        big = new SoundClip((AudioClip) Resources.Load("Sounds/big"), base.audio);
        medium = new SoundClip((AudioClip) Resources.Load("Sounds/medium"), base.audio);
        small = new SoundClip((AudioClip) Resources.Load("Sounds/small"), base.audio);
        touchStart = new SoundClip((AudioClip)Resources.Load("Sounds/beater/start_touch"), base.audio);
        touchEnd = new SoundClip((AudioClip)Resources.Load("Sounds/beater/end_touch"), base.audio);
        bigOut = new SoundClip((AudioClip)Resources.Load("Sounds/big_out"), base.audio);
        mediumOut = new SoundClip((AudioClip)Resources.Load("Sounds/medium_out"), base.audio);
        smallOut = new SoundClip((AudioClip)Resources.Load("Sounds/small_out"), base.audio);
		chips_recounting = new SoundClip(Resources.Load<AudioClip>("Sounds/chips_recount"), base.audio);
		
		//smiles
		amaze		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/amaze"), base.audio);
		anger		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/anger"), base.audio);
		crying		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/crying"), base.audio);
		fear		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/fear"), base.audio);
		language	= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/language"), base.audio);
		laughter	= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/laughter"), base.audio);
		love		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/love"), base.audio);
		offense		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/offense"), base.audio);
		smile		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/smile"), base.audio);
		wink		= new SoundClip(Resources.Load<AudioClip>("smiles/Sounds/wink"), base.audio);
    }
}
