/*
 * Owns game audio as a singleton that survives scene loads and drives one AudioMixer. Scene,
 * pause, loading and speech states are expressed as snapshot transitions, and the sound and music
 * toggles override exposed mixer volumes. Awake registers the instance and builds a level-to-music
 * lookup. Start then subscribes to pause and loading events, applies the saved mute settings and
 * starts the level's music, and loading fades out until the new scene restores its snapshot.
 * Rally, game and tutorial voice clips each switch to the speech snapshot and start a coroutine
 * that polls the source every frame until it stops, then returns to the current scene's snapshot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour {

  [Header("RallySpeech")]
  public AudioSource RallySource;

  [Header("GameSpeech")]
  public AudioSource GameSource;

  [Header("GameSpeech")]
  public AudioSource TutorialSouce;

  public AudioSource Source;
  public AudioMixer Mixer;

  [Header("Misc")]
  public float LeftPan = -1.0f;
  public float RightPan = 1.0f;
  public float FadeOutDuration = 1.0f;
  public float FadeInDuration = 0.5f;
  public float GameFadeInDuration = 0.5f;

  [Header("Curb Sounds")]
  public List<AudioClip> CurbSounds;
  
  [Header("Game Music")]
  public List<AudioClip> Music;
  public AudioClip ClassicTune;

  [Serializable]
  private class ForceMusicPair {
    public AudioClip Music;
    public string LevelName = string.Empty;
  }

  [Header("Forced Music")]
  [SerializeField]
  private List<ForceMusicPair> m_forcedMusic;
  /// <summary>
  /// Built in Awake from m_forcedMusic. Entries with an empty LevelName are skipped.
  /// </summary>
  private Dictionary<string, AudioClip> m_forcedMusicDictionary;

  [Header("Mixer Groups")]
  public AudioMixerGroup MotorGroup;
  public AudioMixerGroup TerrainGroup;

  [Header("Mixer Snapshots")]
  public AudioMixerSnapshot TitleSnapshot;
  public AudioMixerSnapshot MapSnapshot;
  public AudioMixerSnapshot CreditsSnapshot;
  public AudioMixerSnapshot EasterEggSnapshot;
  public AudioMixerSnapshot CongratulationsSnapshot;
  public AudioMixerSnapshot RaceSnapshot;
  public AudioMixerSnapshot PauseSnapshot;
  public AudioMixerSnapshot SpeechSnapshot;
  public AudioMixerSnapshot ResultsSnapshot;
  public AudioMixerSnapshot FadeOutSnapshot;

  private const string MUSIC_VOLUME = "MusicVolume";
  private const string SFX_VOLUME = "SFXVolume";
  private const string MOTOR_VOLUME = "MotorVolume";
  private const string TERRAIN_VOLUME = "TerrainVolume";
  private const string UI_VOLUME = "UIVolume";
  private const string UISTINGS_VOLUME = "UIStingsVolume";
  private const string ENVIRONMENT_VOLUME = "EnvironmentVolume";
  private const string UICOUNTDOWN_VOLUME = "UICountdownVolume";

  /// <summary>
  /// Fired by PlayRallyClip and its coroutine; the game voice pair likewise fires around
  /// GameSource.
  /// </summary>
  public Action OnRallyVoiceStart;
  public Action OnRallyVoiceEnd;
  public Action OnGameVoiceStart;
  public Action OnGameVoiceEnd;

  public static AudioManager Instance
  {
    get;
    private set;
  }

  /// <summary>
  /// Static entry points ignore calls made before Awake registers the instance or after it is
  /// destroyed.
  /// </summary>
  public static void SetSFX(bool p_isOn)
  {
    if (Instance != null)
      Instance.InternalSetSfx(p_isOn);
  }

  public static void SetMusic(bool p_isOn)
  {
    if (Instance != null)
      Instance.InternalSetMusic(p_isOn);
  }

  public void SetResultsSnapshot()
  {
    ResultsSnapshot.TransitionTo(FadeInDuration);
  }

  /// <summary>
  /// A second AudioManager removes only its own component and leaves the first instance in charge.
  /// The object is detached from its parent because DontDestroyOnLoad only applies to root objects.
  /// </summary>
  private void Awake()
  {
    if (Instance != null)
    {
      Destroy(this);
      return;
    }

    Instance = this;
    transform.parent = null;
    DontDestroyOnLoad(transform);

    m_forcedMusicDictionary = new Dictionary<string, AudioClip>();

    for (int i = 0; i < m_forcedMusic.Count; ++i)
    {
      ForceMusicPair pair = m_forcedMusic[i];
      if (!string.IsNullOrEmpty(pair.LevelName))
        m_forcedMusicDictionary.Add(pair.LevelName, pair.Music);
    }
  }

  private void OnDestroy()
  {
    // Only the registered instance clears the static, so destroying a duplicate leaves the live
    // manager reachable.
    if (Instance == this)
      Instance = null;
  }

  private void Start()
  {
    TimeManager.AddPauseListener(OnPause);
    LoadingManager.AddListener(OnLoadStart, OnLoadFinish);

    //特殊渠道SETTING界面不提供静音选项，默认开启音乐和音效
    if (GameConfig.instance.channel == Channel.tencent_jp)
    {
      InternalSetSfx(true);
      InternalSetMusic(true);
    }
    else
    {
      InternalSetSfx(UserProfilePersistence.Instance.UserProfile.SFXOn);
      InternalSetMusic(UserProfilePersistence.Instance.UserProfile.MusicOn);
    }

    SetSnapshotFor(LoadingManager.LoadedScene);
    StartSceneMusic();
  }

  //1.8 修复/< watchAd_menu_bg加载时(走场景加载) 仍有声音的问题
  private void OnLoadStart()
  {
    FadeOutSnapshot.TransitionTo(FadeOutDuration);
  }
  /// <summary>
  /// While a tutorial clip is still playing the speech snapshot is kept. PlayTutorialSound restores
  /// the scene snapshot once that clip ends.
  /// </summary>
  private void OnLoadFinish()
  {
    if (!AudioManager.Instance.IsTutorialSoucePlaying())
    {
      SetSnapshotFor(LoadingManager.LoadedScene);
    }

    StartSceneMusic();
  }

  /// <summary>
  /// Congratulations and GameOver share one snapshot, Loading leaves the current snapshot
  /// untouched, and any scene not listed falls back to the map snapshot.
  /// </summary>
  private void SetSnapshotFor(EProjectScene p_scene)
  {
    float transitionDuration = FadeInDuration;

    switch (p_scene)
    {
      case EProjectScene.Title:
        TitleSnapshot.TransitionTo(transitionDuration);
        break;

      case EProjectScene.Map:
        MapSnapshot.TransitionTo(transitionDuration);
        break;

      case EProjectScene.Game:
        RaceSnapshot.TransitionTo(transitionDuration);
        break;

      case EProjectScene.Congratulations:
      case EProjectScene.GameOver:
        CongratulationsSnapshot.TransitionTo(transitionDuration);
        break;

      case EProjectScene.BarryEasterEgg:
        EasterEggSnapshot.TransitionTo(transitionDuration);
        break;

      case EProjectScene.Loading:
        break;

      default:
        MapSnapshot.TransitionTo(transitionDuration);
        break;
    }
  }

  /// <summary>
  /// Muting pins every effect group at -100 dB. Unmuting clears the overrides so the exposed
  /// parameters follow the mixer snapshots again.
  /// </summary>
  private void InternalSetSfx(bool p_isOn)
  {
    if (p_isOn)
    {
      Mixer.ClearFloat(SFX_VOLUME);
      Mixer.ClearFloat(MOTOR_VOLUME);
      Mixer.ClearFloat(TERRAIN_VOLUME);
      Mixer.ClearFloat(UI_VOLUME);
      Mixer.ClearFloat(UISTINGS_VOLUME);
      Mixer.ClearFloat(ENVIRONMENT_VOLUME);
      Mixer.ClearFloat(UICOUNTDOWN_VOLUME);
    }
    else
    {
      Mixer.SetFloat(SFX_VOLUME, -100.0f);
      Mixer.SetFloat(MOTOR_VOLUME, -100.0f);
      Mixer.SetFloat(TERRAIN_VOLUME, -100.0f);
      Mixer.SetFloat(UI_VOLUME, -100.0f);
      Mixer.SetFloat(UISTINGS_VOLUME, -100.0f);
      Mixer.SetFloat(ENVIRONMENT_VOLUME, -100.0f);
      Mixer.SetFloat(UICOUNTDOWN_VOLUME, -100.0f);
    }
  }

  private void InternalSetMusic(bool p_isOn)
  {
    if (p_isOn)
      Mixer.ClearFloat(MUSIC_VOLUME);
    else
      Mixer.SetFloat(MUSIC_VOLUME, -100.0f);
  }

  /// <summary>
  /// Resuming goes back to the loaded scene's snapshot, not to whatever snapshot was active before
  /// the pause.
  /// </summary>
  private void OnPause(bool p_paused)
  {
    if (p_paused)
    {
      PauseSnapshot.TransitionTo(FadeInDuration);
    }
    else
    {
      SetSnapshotFor(LoadingManager.LoadedScene);
    }
  }

  /// <summary>
  /// Picks music in priority order: a forced clip for the level name, then the classic tune if
  /// enabled, then the race data's own music, then a track chosen by race index. The title scene,
  /// or a LoadedScene of 0, is looked up under the key "title". Without RRApplication nothing but
  /// forced music can play.
  /// </summary>
  private void StartSceneMusic()
  {
    string levelName = Application.loadedLevelName;

    if (LoadingManager.LoadedScene == EProjectScene.Title || LoadingManager.LoadedScene == 0)
      levelName = "title";

    if (m_forcedMusicDictionary.ContainsKey(levelName))
    {
      PlayMusicClip(m_forcedMusicDictionary[levelName]);
    }
    else
    {
      if (RRApplication.Instance == null)
        return;

      UserProfile userProfile = UserProfilePersistence.Instance.UserProfile;

      if (userProfile.ClassicTuneOn)
      {
        PlayMusicClip(ClassicTune);
      }
      else if (RRApplication.Instance.RaceDataManager.Data.Music == null)
      {
        PlayMusicClip(GetMusicByRaceIndex());
      }
      else
      {
        PlayMusicClip(RRApplication.Instance.RaceDataManager.Data.Music);
      }
    }
  }

  /// <summary>
  /// Wraps the race's index around the music list. Example: race index 7 with 5 tracks plays
  /// Music[2]. No current race returns null, which stops the music.
  /// </summary>
  private AudioClip GetMusicByRaceIndex()
  {
    if (StaticData.Race == null) 
      return null;
    
    int raceId = GameItemContainer.Instance.GetIndexOfRace(StaticData.Race);
    
    return Music[raceId % Music.Count];
  }


  /// <summary>
  /// A null clip stops the current music instead of leaving it running.
  /// </summary>
  private void PlayMusicClip(AudioClip p_clip)
  {
    if (p_clip == null)
    {
      Source.Stop();
      return;
    }

    if (Source.isPlaying)
      Source.Stop();

    Source.clip = p_clip;
    Source.Play();
  }

  /// <summary>
  /// A new rally clip cuts off the previous one. With the microphone off it still plays at volume 0
  /// under the scene snapshot, so the end coroutine and OnRallyVoiceEnd fire after the clip's real
  /// length.
  /// </summary>
  public void PlayRallyClip(AudioClip p_clip)
  {
    if (p_clip == null)
      return;

    if (RallySource.isPlaying)
    {
      RallySource.Stop();
    }

    RallySource.clip = p_clip;
    RallySource.Play();

    if (RallySpeechManager.Instance.IsMicrophoneOn)
    {
      RallySource.volume = 1.0f;
      SpeechSnapshot.TransitionTo(FadeInDuration);
      StartCoroutine(PlayRallySound());
    }
    else
    {
      RallySource.volume = 0.0f;
      SetSnapshotFor(LoadingManager.LoadedScene);
      StartCoroutine(PlayRallySound());
    }

    OnRallyVoiceStart.SafeCall();
  }

  private IEnumerator PlayRallySound()
  {
    while (RallySource.isPlaying)
    {
      yield return null;
    }

    SetSnapshotFor(LoadingManager.LoadedScene);

    OnRallyVoiceEnd.SafeCall();
  }

  public bool IsRallySourcePlaying()
  {
    return RallySource.isPlaying;
  }

  /// <summary>
  /// Unlike rally clips, a game clip is dropped while another one is still playing instead of
  /// interrupting it.
  /// </summary>
  public void PlayGameClip(AudioClip p_clip)
  {
    if (p_clip == null)
      return;

    if (GameSource.isPlaying)
    {
      return;
    }

    GameSource.clip = p_clip;
    GameSource.Play();
    GameSource.volume = 1.0f;

    SpeechSnapshot.TransitionTo(GameFadeInDuration);
    StartCoroutine(PlayGameSound());

    OnGameVoiceStart.SafeCall();
  }

  public bool IsGameSourcePlaying(){
    return GameSource.isPlaying;
  }

  private IEnumerator PlayGameSound()
  {
    while (GameSource.isPlaying)
    {
      yield return null;
    }

    SetSnapshotFor(LoadingManager.LoadedScene);

    OnGameVoiceEnd.SafeCall();
  }

  /// <summary>
  /// Does nothing when the player has speech turned off. Otherwise the new clip replaces any
  /// playing tutorial clip.
  /// </summary>
  public void PlayTutorialClip(AudioClip p_clip)
  {
    if (p_clip == null || !UserProfilePersistence.Instance.UserProfile.SpeechOn)
      return;

    if (TutorialSouce.isPlaying)
    {
      TutorialSouce.Stop();
      StopCoroutine(PlayTutorialSound());
    }

    TutorialSouce.clip = p_clip;
    TutorialSouce.Play();
    TutorialSouce.volume = 1.0f;

    SpeechSnapshot.TransitionTo(GameFadeInDuration);
    StartCoroutine(PlayTutorialSound());
  }

  private IEnumerator PlayTutorialSound()
  {
    while (TutorialSouce.isPlaying)
    {
      yield return null;
    }

    SetSnapshotFor(LoadingManager.LoadedScene);
  }

  public bool IsTutorialSoucePlaying()
  {
    return TutorialSouce.isPlaying;
  }
}
