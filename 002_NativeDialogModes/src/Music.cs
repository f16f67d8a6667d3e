/*
 * Plays one music clip on its own GameObject and fades its volume toward a target each frame. When
 * the clip ends on its own, it calls a stored callback. Create builds the object and its
 * AudioSource, and Play starts it at full or zero volume depending on the music setting. Update
 * watches for playback ending and moves volume toward needVolume. Init makes the game track
 * restart itself through that callback. The static currentSource holds the last source started on
 * the main thread, so SetVolume can change its volume.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Music : MonoBehaviour 
{
	public const float MAXIMUM_VOLUME					= 1f;
	
	/// <summary>
	/// Set by Play when inMainThread is true; SetVolume writes its volume if it is not null.
	/// </summary>
	public static AudioSource currentSource;
	
	public AudioSource source				= null;
	private Receiver action 				= null;

    public static Music menu = null;
    public static Music game = null;
	
	public float loopStart					= 0;
	private bool playing					= false;
	
	private float volume					= 0.0f;
	/// <summary>
	/// Target volume that Update fades toward; setting it to 0 fades the track out, and the track
	/// stops once the volume reaches 0.
	/// </summary>
	public float needVolume					= 0.0f;
	private static float currentSound = 1;
	
	public delegate void Receiver();
	
		/// <summary>
		/// Creates a GameObject under parent, named after the clip path, and loads the clip from
		/// Resources; playOnAwake is off, so nothing sounds until Play is called.
		/// </summary>
		public static Music Create(Transform parent, string clipName, bool loop = false)
		{
			GameObject gameObject = Utils.CreateGameObject(parent, new Vector3(0,0,0), clipName);
			AudioSource source = gameObject.AddComponent<AudioSource>();
			source.clip	= Resources.Load(clipName) as AudioClip;
			source.loop	= loop;
			source.playOnAwake = false;
			
			Music music = ((Component)source).gameObject.AddComponent<Music>();
			music.source = source;
			return music;
		}

        public static void Init(Transform parent)
        {
            game = Music.Create(parent, "Music/main_loop", true);
            game.SetAction(delegate()
            {
                game.Play(true);
            }
                        );
        }
	
		public static void SetVolume(float volume)
		{
			currentSound = volume;
			if (currentSource != null)
			{
				currentSource.volume = currentSound;
			}
		}
	
		public AudioSource Play(bool inMainThread = true, float volume = -1)
		{
			// A negative volume means the music setting decides: 1 when enabled, 0 when disabled,
			// so the track still runs silently.
			if (volume < 0)
			{
				if (Settings.MusicEnabled) volume = 1f;
				else volume = 0;
			}
		
			if (audio != null)
			{
				if (!audio.isPlaying)
				{
					audio.Play();
					this.playing				= true;
					audio.volume				= volume;
					this.volume					= volume;
					this.needVolume				= volume;
					
					if (inMainThread)
					{
						currentSource			= audio;
						currentSource.volume	= volume;
					}
				}
				
				return audio;
			}
			
			return null;
		}

		public void Stop()
		{
			if (audio != null)
            {
				if (audio.isPlaying)
				{
					audio.Stop();
					playing						= false;
				}
			}
		}
		
		public void SetAction(Receiver newAction)
		{
			action = newAction;
		}
		
		void Update()
		{
			// Stop clears playing, so only a clip that ends by itself fires action; Init's action
			// plays the game track again.
			if (!audio.isPlaying && playing)
			{
				playing						= false;
				
				if (action != null)
				{
					action();
				}
			}

            if (volume != needVolume)
            {
                if (audio != null)
                {
                    if (volume > needVolume)
                    {
                        // Volume changes by 0.3 per second, so fading from 1 to 0 takes about 3.3
                        // seconds.
                        volume -= Time.deltaTime * 0.3f;
                        if (volume <= needVolume)
                        {
                            volume = needVolume;
                            if (volume <= .0f)
                            {
                                Stop();
                            }
                        }

                        audio.volume = volume;
                    }
                    else
                    {
                        volume += Time.deltaTime * 0.3f;
                        if (volume >= needVolume)
                        {
                            volume = needVolume;
                        }

                        audio.volume = volume;
                    }
                }
            }
		}
}
