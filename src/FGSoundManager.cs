using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name: music (one track at a time), effects and voices, each group
/// with its own volume (0 mutes it), kept in the prefs. The engine plays no audio, so a sound
/// playing is a record of its clip, volume and fade: music and loops play until stopped or faded
/// out, a timed loop for its duration, and a one-shot ends at the next update (clip lengths are
/// not known here).
/// </summary>
public class FGSoundManager : Singleton<FGSoundManager>
{
	const string SoundResourcePath = "Sound/";
	const string SoundBundlePrefix = "AssetDirSnd";
	const string PrefsKeySoundVolume = "SoundVolume";

	enum SoundGroup { BGM, Effect, Voice }

	class PlayingSound
	{
		public int id;
		public string name;
		public SoundGroup group;
		public AudioClip clip;
		public float volume;
		public float endTime;
		public bool fading;
		public float fadeFrom;
		public float fadeTo;
		public float fadeStart;
		public float fadeTime;
	}

	Dictionary<string, string> soundPaths = new Dictionary<string, string>();
	Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
	List<PlayingSound> playing = new List<PlayingSound>();
	int lastID;

	public float SoundBGMVolume { get; set; }
	public float SoundEffectVolume { get; set; }
	public float SoundVoiceVolume { get; set; }

	public override void Init()
	{
		SoundBGMVolume = SoundEffectVolume = SoundVoiceVolume = 1f;
		string saved = AppManager.GetPublicPrefsCrypt(PrefsKeySoundVolume);
		if(!string.IsNullOrEmpty(saved))
		{
			float[] volumes = JsonHelper.DeserializeObject<float[]>(saved);
			SoundBGMVolume = volumes[0];
			SoundEffectVolume = volumes[1];
			SoundVoiceVolume = volumes[2];
		}
	}

	public void SaveSounddVolume()
	{
		float[] volumes = new float[] { SoundBGMVolume, SoundEffectVolume, SoundVoiceVolume };
		AppManager.SetPublicPrefsCrypt(PrefsKeySoundVolume, JsonHelper.SerializeObject<float[]>(volumes));
	}

	#region Sound list
	public void ClearSoundData()
	{
		soundPaths.Clear();
		clips.Clear();
	}

	/// <summary>
	/// Registers where each named sound's clip is; a name not registered is loaded from
	/// Resources at Sound/[name].
	/// </summary>
	public void AddSoundData(List<ExportSoundData> list)
	{
		if(list == null)
			return;
		for(int i = 0; i < list.Count; ++i)
		{
			soundPaths[list[i].name] = list[i].path;
			clips.Remove(list[i].name);
		}
	}

	/// <summary>
	/// Takes the clips of the downloaded sound bundles (AssetDirSnd..., except the start sounds)
	/// by their file names, then frees those bundles when unload_asset is set.
	/// </summary>
	public void LoadSound(bool unload_asset)
	{
		AssetBundleManager assetManager = Singleton<AssetBundleManager>.Instance;
		List<ApiResourceVersion> resourceList = AppManager.Instance.gameVersion.resourceList;
		for(int i = 0; i < resourceList.Count; ++i)
		{
			string bundleName = AssetBundleManager.GetBundleName(resourceList[i].url);
			if(!bundleName.StartsWith(SoundBundlePrefix) || bundleName == "AssetDirSndStart")
				continue;
			AssetBundle bundle = assetManager.GetAssetBundle(bundleName);
			if(bundle == null)
				continue;
			string[] assetNames = bundle.GetAllAssetNames();
			for(int n = 0; n < assetNames.Length; ++n)
			{
				AudioClip clip = bundle.LoadAsset<AudioClip>(assetNames[n]);
				if(clip != null)
					clips[Path.GetFileNameWithoutExtension(assetNames[n])] = clip;
			}
			if(unload_asset)
				assetManager.FreeAsset(bundleName);
		}
	}

	AudioClip GetClip(string name)
	{
		AudioClip clip;
		if(clips.TryGetValue(name, out clip))
			return clip;
		string path;
		if(!soundPaths.TryGetValue(name, out path))
			path = SoundResourcePath + name;
		clip = Resources.Load<AudioClip>(path);
		clips[name] = clip;
		return clip;
	}
	#endregion

	#region Play
	/// <summary>
	/// Starts a music track in place of the one playing (a track that does not loop ends once its
	/// delay has passed); returns its audio id, or -1 when there is no such sound.
	/// </summary>
	public int PlayBGM(string name, bool loop = true, float volume = 1f, float delay = 0f)
	{
		StopBGM();
		return Play(SoundGroup.BGM, name, null, volume, loop ? float.MaxValue : Time.unscaledTime + delay);
	}

	public void PlayEFT(string name, float volume = 1f)
	{
		Play(SoundGroup.Effect, name, null, volume, Time.unscaledTime);
	}

	/// <summary>
	/// Repeats an effect for duration seconds.
	/// </summary>
	public void PlayLoopEFT(string name, float duration, float volume = 1f)
	{
		Play(SoundGroup.Effect, name, null, volume, Time.unscaledTime + duration);
	}

	/// <summary>
	/// Plays a voice on the one voice channel, cutting off the voice playing.
	/// </summary>
	public void PlayOneChanel(string name, float volume = 1f)
	{
		Stop(SoundGroup.Voice);
		Play(SoundGroup.Voice, name, null, volume, Time.unscaledTime);
	}

	public void PlayVoice(string name)
	{
		Play(SoundGroup.Voice, name, null, 1f, Time.unscaledTime);
	}

	public void PlayVoice(AudioClip clip)
	{
		Play(SoundGroup.Voice, null, clip, 1f, Time.unscaledTime);
	}

	int Play(SoundGroup group, string name, AudioClip clip, float volume, float endTime)
	{
		if(clip == null && name != null)
			clip = GetClip(name);
		if(clip == null)
			return -1;
		PlayingSound sound = new PlayingSound();
		sound.id = ++lastID;
		sound.name = name != null ? name : clip.name;
		sound.group = group;
		sound.clip = clip;
		sound.volume = volume;
		sound.endTime = endTime;
		playing.Add(sound);
		return sound.id;
	}
	#endregion

	#region State
	public bool IsPlaying(string name)
	{
		return GetPlayingID(name) != -1;
	}

	/// <summary>
	/// The audio id of the named sound playing, or -1.
	/// </summary>
	public int GetPlayingID(string name)
	{
		for(int i = 0; i < playing.Count; ++i)
		{
			if(playing[i].name == name)
				return playing[i].id;
		}
		return -1;
	}

	/// <summary>
	/// After delay seconds, takes the sound's volume to toVolume over time seconds; a sound faded
	/// to 0 stops.
	/// </summary>
	public void FadeToVolume(int audioID, float time, float toVolume, float delay)
	{
		for(int i = 0; i < playing.Count; ++i)
		{
			if(playing[i].id == audioID)
				StartFade(playing[i], time, toVolume, delay);
		}
	}

	public void FadeToVolume(string name, float time, float toVolume)
	{
		for(int i = 0; i < playing.Count; ++i)
		{
			if(playing[i].name == name)
				StartFade(playing[i], time, toVolume, 0f);
		}
	}

	void StartFade(PlayingSound sound, float time, float toVolume, float delay)
	{
		sound.fading = true;
		sound.fadeFrom = sound.volume;
		sound.fadeTo = toVolume;
		sound.fadeStart = Time.unscaledTime + delay;
		sound.fadeTime = time;
	}

	public void StopAll()
	{
		playing.Clear();
	}

	public void StopBGM()
	{
		Stop(SoundGroup.BGM);
	}

	void Stop(SoundGroup group)
	{
		playing.RemoveAll(s => s.group == group);
	}

	void Update()
	{
		float now = Time.unscaledTime;
		for(int i = playing.Count - 1; i >= 0; --i)
		{
			PlayingSound sound = playing[i];
			if(sound.fading && now >= sound.fadeStart)
			{
				float t = sound.fadeTime > 0f ? Mathf.Clamp01((now - sound.fadeStart) / sound.fadeTime) : 1f;
				sound.volume = sound.fadeFrom + (sound.fadeTo - sound.fadeFrom) * t;
				if(t >= 1f)
				{
					sound.fading = false;
					if(sound.volume <= 0f)
						sound.endTime = now;
				}
			}
			if(now >= sound.endTime)
				playing.RemoveAt(i);
		}
	}
	#endregion
}
