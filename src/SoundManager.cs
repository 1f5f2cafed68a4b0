/*
 * Plays, stops and fades the game's sound effects, jingles and background music through
 * CriAtomSource components, behind static calls that forward to one singleton component. Awake
 * gathers the sources under the "sources" parts, binds each one to a SoundID by matching its cue
 * name against the patterns in sid2fn, and adds one self-made source per BGM id. Each source is
 * wrapped in an AudioSourceEx that scales its volume by a master level and runs a fade one step
 * per frame. Update advances those fades, starts a queued BGM once the old one has faded out,
 * plays a queued SE after looping 3D sounds finish fading, and pushes master volume changes.
 * Cloned 3D sound objects are tracked separately through InstantiateObj and remove3D.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class SoundManager : MonoBehaviour
{

    /// <summary>
    /// Numeric ranges carry meaning: values below JNGTOP (100) are SEs, 100 to 199 are jingles and
    /// 200 and up are BGM, and GetSoundType, isJINGLE and isBGM read only the number. The SE ids
    /// run NONE=0 up to SE_DRIFT_SKID_1P=26.
    /// </summary>
    public enum SoundID
    {
        NONE,

        //SE
        SE_DECIDE,
        SE_CANCEL,
        SE_SELL,
        SE_GARAGE_SET_ENGINE,
        SE_GARAGE_SET_TRANSMIT,
        SE_GARAGE_SET_TIRE,
        SE_NITRO_ON_2D,
        SE_GARAGE_SET_PARTS_ECU,
        SE_GARAGE_SET_PARTS_FREE,
		SE_MENU_OPEN,
		SE_USE_ITEM,
        SE_IGNITION_START_ENGINE,
        SE_ITEM_GET_NORMAL,
        SE_ITEM_GET_RARE,
        SE_ITEM_GET_SPECIAL_RAREL,
        SE_ENGINE_1P,
        SE_ENGINE_2P,
        SE_ROCKET_START,
        SE_SIGNAl_COUNTDOWN,
        SE_SIGNAL_START,
        SE_SLOW_MODE,
        SE_DRIFT_GOOD,
        SE_DRIFT_EXCELENT,
        SE_DRIFT_ULTIMATE,
        SE_COUNT_UP_LOOP,
        SE_DRIFT_SKID_1P,
        /// <summary>
        /// SE_DRIFT_SKID_1P is 26, so this is 60, outside the run that the next entry restarts at
        /// 27.
        /// </summary>
        SE_DRIFT_SKID_2P=SE_DRIFT_SKID_1P+34,
        

        /// <summary>
        /// Restarts counting at 27, so SE_SCROLL_MOVE_CLICK through SE_GOAL_PASS take 27 to 35 and
        /// collide with neither 60 nor the fixed 50 below.
        /// </summary>
        SE_SCROLL_MOVE_CLICK=SE_DRIFT_SKID_1P+1,
        SE_NEXT,
        SE_ITEM_GET,
        SE_CHECK,
        SE_TOUCH,

        SE_NITRO_LOOP,
        SE_INFORMATION,
        SE_TRUCK_DELIVERY,
        SE_GOAL_PASS,
		SE_NITRO_ON_3D=50,


        //JNG
        JNG_RESULT_ITEM_GET = JNGTOP,
        JNG_LEVELUP,
        JNG_GOAL_WIN,
        JNG_GOAL_LOSE,

        //BGM
        BGM_RACE_BOSS = BGMTOP,
        BGM_MENU01,
        BGM_MENU02,
        BGM_RACE_STORY,
        BGM_RACE_VS,
        BGM_EX1,
        BGM_EX2,
        BGM_EX3,
        BGM_EX4,
        BGM_EX5,
        BGM_EX6,
        BGM_EX7,
        BGM_EX8,
        BGM_EX9,

        /// <summary>
        /// Equals 214 = BGMTOP + N_BGM and has no sid2fn entry. isBGM counts it as BGM, but Play on
        /// it finds no wrapper and does nothing.
        /// </summary>
        BGM_END_,
    }

    public enum SoundType
    {
        NONE,
        SE,
        JNG,
        BGM,

    }
    public const int JNGTOP = 100;
    public const int BGMTOP = 200;
    public const float DEFAULT_FADE_TIME = 0.5f;
    public const float BGM_FADE_TIME = 1f;
    public const float ENGINE_FADE_TIME = 2f;


    /// <summary>
    /// A 3D clone whose cue name contains one of these substrings, e.g. "_ENGINE_", is treated as a
    /// looping sound that MuteLoopSe fades.
    /// </summary>
    private const string LOOP_PAT = "_SKID_|_ENGINE_|_NITRO_LOOP";



    /// <summary>
    /// Wraps a single playable sound plus its fade state. SEs, jingles and 3D clones wrap a scene
    /// CriAtomSource (isSrc true). BGM wrappers get a null src and instead build their own source
    /// nso on the manager object, playing cue fn from the "BGM" cue sheet.
    /// </summary>
    public class AudioSourceEx
    {
        /// <summary>
        /// The cue name of the wrapped source, or for BGM the sid2fn value used as the cue name.
        /// </summary>
        public readonly string fn;
        public readonly CriAtomSource src;
        /// <summary>
        /// Decides which master volume applies: SE master when a source was passed in, BGM master
        /// otherwise.
        /// </summary>
        public readonly bool isSrc;
        public CriAtomSource nso;
        public readonly SoundID sid;
        /// <summary>
        /// The source's own volume, read once at construction so that later writes to src.volume do
        /// not compound with it.
        /// </summary>
        public float prefabVolume;
        /// <summary>
        /// Fade level from 0 to 1, before the prefab and master factors are applied.
        /// </summary>
        public float nowVolume;
        public float startVolume;
        public float targetVolume;
        public float time, maxTime;
        public bool fading;
        /// <summary>
        /// When set, a fade that ends at volume 0 also stops the sound. Without it the sound keeps
        /// playing silently, as MuteBGM relies on.
        /// </summary>
        public bool toStop;

        public AudioSourceEx(string fn_, CriAtomSource src_, SoundID sid_, GameObject parent)
        {
            fn = fn_;
            src = src_;
            isSrc = src_ != null;
            prefabVolume = isSrc ? src_.volume : 1f;
            this.sid = sid_;
            // For a BGM wrapper nso is still null here, so its volume is first applied at the next
            // setVolume call, such as the one inside fadeIn.
            setVolume(1f);
            if(isBGM(sid_))
            {
                nso = parent.AddComponent<CriAtomSource>();
                nso.cueSheet = "BGM";
                nso.cueName = fn;
            }

        }

        public void setVolume(float vol)
        {
            this.nowVolume = vol;
            setVolume();
        }

        /// <summary>
        /// Final volume = clamp01(nowVolume × prefabVolume × master). For example, fade level 1,
        /// prefab 0.8 and SE master 0.5 give 0.4.
        /// </summary>
        public void setVolume()
        {
            float volume = isSrc ? SEMasterVolume : BGMMasterVolume;
            float vol = Mathf.Clamp01(nowVolume * prefabVolume * volume);
            if(isSrc)
            {
                src.volume = vol;
            }
            else
            {
                if (nso != null) nso.volume = vol;
            }
        }

        public bool isPlaying()
        {
            if (isSrc)
            {
                // Prep counts as playing, so a sound that has just been started is not started a
                // second time.
                return src.status == CriAtomSource.Status.Playing || src.status == CriAtomSource.Status.Prep;
            }else
            {
                if (nso != null)
                {
                    return nso.status == CriAtomSource.Status.Playing || nso.status == CriAtomSource.Status.Prep;
                }
            }
            return false;
        }

        private void Play()
        {
            if (isSrc)
            {
                src.Play();
            }else
            {
                if (nso != null)
                {
                    nso.Play();
                }
            }
        }
        public void Stop()
        {
            if (isSrc && src!=null)
            {
                src.Stop();                
            }
            else
            {
                if (nso != null)
                {
                    nso.Stop();
                }
            }
        }

        /// <summary>
        /// With toPlay the volume drops to 0 and the sound starts; a BGM already playing is not
        /// restarted, while an SE is always retriggered. Without toPlay a sound that is not playing
        /// is left alone. The fade always starts from 0, even when the level was already higher.
        /// </summary>
        public void fadeIn(float fadeTime_, bool toPlay = false)
        {
            if (toPlay)
            {
                setVolume(0);
                if (isBGM(sid))
                {
                    if (!isPlaying())
                    {
                        Play();
                    }
                }
                else
                {
                    Play();
                }
            }
            else
            {
                if (!isPlaying())
                {
                    return;
                }
            }
            fade_InOut(0, 1, fadeTime_);
        }

        /// <summary>
        /// Always fades from level 1 and does nothing for a sound that is not playing.
        /// </summary>
        public void fadeOut(float fadeTime_, bool toStop_ = false)
        {
            if (!isPlaying())
            {
                return;
            }
            fade_InOut(1, 0, fadeTime_, toStop_);
        }

        /// <summary>
        /// A fade time of 0 or less, or a target already reached, is applied at once. In that case
        /// a target of 0 stops the sound even when toStop_ is false. Otherwise the level jumps to
        /// startVolume_ and Update moves it from there.
        /// </summary>
        public void fade_InOut(float startVolume_, float targetVolume_, float fadeTime_, bool toStop_ = false)
        {
            if (fadeTime_ <= 0f || nowVolume == targetVolume_)
            {
                setVolume(targetVolume_);
                if (targetVolume_ <= 0) Stop();
                fading = false;
                return;
            }

            nowVolume = startVolume = startVolume_;
            targetVolume = targetVolume_;
            setVolume();
            time = 0;
            maxTime = fadeTime_;
            fading = true;
            toStop = toStop_;
        }

        public bool fadeUpdate()
        {
            if (!isPlaying())
            {
                fading = false;
                return false;
            }
            // Advances a fixed 1/30 s per call whatever the real frame time, so a fade lasts
            // maxTime × 30 Update calls. BGM_FADE_TIME of 1 is 30 frames, which is half a second
            // at 60 fps.
            time += 1f / 30f;
            if (time >= maxTime)
            {
                nowVolume = targetVolume;
                fading = false;
                if (targetVolume <= 0f && toStop)
                {
                    Stop();
                }
            }
            else
            {
                float rate = Mathf.Clamp01(time / maxTime);
                // The linear progress is reshaped by UtilValsarel.CubicBezier2 over the manager's
                // bezierPoints, and the resulting y is clamped to 0..1.
                rate = Mathf.Clamp01(UtilValsarel.CubicBezier2(instance.bezierPoints, rate).y);
                nowVolume = Mathf.Lerp(startVolume, targetVolume, rate);
            }
            setVolume();
            // Returns false once the fade has ended or the sound has stopped, and Update reacts to
            // that.
            return fading;
        }
    }

    /// <summary>
    /// Control points for the fade curve. Being a public field, Unity can override them from the
    /// inspector. The defaults lie evenly on the diagonal from (0,0) to (1,1).
    /// </summary>
    public Vector2[] bezierPoints = new Vector2[]
    {
        new Vector2(0f,0f)
        , new Vector2(0.333f,0.333f)
        , new Vector2(0.667f,0.667f)
        , new Vector2(1f,1f)
    };

    /// <summary>
    /// The single active manager, set in Awake and cleared in OnDestroy. Every static call does
    /// nothing while it is null.
    /// </summary>
    public static SoundManager instance = null;

    private static float BGMMasterVolume_ = 1f;
    private static float SEMasterVolume_ = 1f;
    public static float BGMMasterVolume
    {
        get { return BGMMasterVolume_; }
        // Only a real change raises the flag. The new level reaches the sources on the next
        // Update, not during this setter.
        set { if (BGMMasterVolume_ != value) { BGMMasterVolume_ = value; toSetBGMVolume = true; } }
    }
    public static float SEMasterVolume
    {
        get { return SEMasterVolume_; }
        set { if (SEMasterVolume_ != value) { SEMasterVolume_ = value; toSetSEVolume = true; } }
    }

    private static bool toSetBGMVolume = false, toSetSEVolume = false;

    /// <summary>
    /// Awake builds exactly this many BGM wrappers, for ids BGMTOP to BGMTOP+13. A larger value
    /// makes sid2fn throw in Awake, and a BGM id added beyond it gets no wrapper.
    /// </summary>
    public static readonly int N_BGM = 14;
    /// <summary>
    /// Set only at the end of a complete Awake. Every instance entry point returns early until
    /// then.
    /// </summary>
    private bool ready = false;
    private int nSound = 0;
    private AudioSourceEx[] srcxs;
    private GameObject audioListener = null;
    private SoundID _playingBGM;
    public SoundID playingBGM { get { return _playingBGM; } private set { _playingBGM = value; } }
    /// <summary>
    /// pendingBGM is the BGM to start once the current one has faded out. pendingSE is the SE to
    /// play once looping 3D sounds finish fading.
    /// </summary>
    private SoundID pendingBGM, pendingSE;

    /// <summary>
    /// Cloned 3D sound objects and their wrappers. They are kept apart from srcxs, so StopAll and
    /// the BGM/SE fade loop in Update never touch them.
    /// </summary>
    List<GameObject> obj3ds=new List<GameObject>();
    List<AudioSourceEx> obj3dSrcxs=new List<AudioSourceEx>();
    List<AudioSourceEx> obj3dLoopSrcxs=new List<AudioSourceEx>();
    Dictionary<GameObject, AudioSourceEx> obj3d2srcx=new Dictionary<GameObject, AudioSourceEx>();
    Dictionary<SoundID, AudioSourceEx> sid2srcx = new Dictionary<SoundID, AudioSourceEx>();
    /// <summary>
    /// Holds two kinds of values. Most are regexes matched against cue names in Awake, e.g.
    /// "^SE\\d\\d_DECIDE$" matches a cue named SE followed by two digits and "_DECIDE". Values
    /// starting with "SE_" are skipped there and serve as object names for InstantiateObj instead.
    /// BGM values are both patterns and BGM cue names.
    /// </summary>
    private Dictionary<SoundID, string> sid2fn=new Dictionary<SoundID, string> {
        //SE
        {SoundID.NONE, null },
        {SoundID.SE_DECIDE, "^SE\\d\\d_DECIDE$" },
        {SoundID.SE_CANCEL, "^SE\\d\\d_CANCEL$" },
        {SoundID.SE_SELL, "^SE\\d\\d_SELL$" },
        {SoundID.SE_GARAGE_SET_ENGINE, "^SE\\d\\d_GARAGE_SET_ENGINE$" },
        {SoundID.SE_GARAGE_SET_TRANSMIT, "^SE\\d\\d_GARAGE_SET_TRANSMIT$" },
        {SoundID.SE_GARAGE_SET_TIRE, "^SE\\d\\d_GARAGE_SET_TIRE$" },
        {SoundID.SE_NITRO_ON_2D, "^SE\\d\\d_.*NITRO_ON.*2D" },
        {SoundID.SE_GARAGE_SET_PARTS_ECU, "^SE\\d\\d_GARAGE_SET_PARTS_ECU$" },
        {SoundID.SE_GARAGE_SET_PARTS_FREE, "^SE\\d\\d_GARAGE_SET_PARTS_FREE$" },
		{SoundID.SE_MENU_OPEN, "^SE\\d\\d_MENU_OPEN$" },
		{SoundID.SE_USE_ITEM, "^SE\\d\\d_USE_ITEM$" },
        {SoundID.SE_IGNITION_START_ENGINE, "^SE\\d\\d_IGNITION_START_ENGINE$"},
        {SoundID.SE_ITEM_GET_NORMAL, "^SE\\d\\d_ITEM_GET_NORMAL$"},
        {SoundID.SE_ITEM_GET_RARE, "^SE\\d\\d_ITEM_GET_RARE$"},
        {SoundID.SE_ITEM_GET_SPECIAL_RAREL, "^SE\\d\\d_ITEM_GET_SPECIAL_RAREL$"},
        {SoundID.SE_ENGINE_1P, "SE_ENGINE_1P"},
        {SoundID.SE_ENGINE_2P, "SE_ENGINE_2P"},
        {SoundID.SE_ROCKET_START, "SE_ROCKET_START"},
        {SoundID.SE_SIGNAl_COUNTDOWN, "^SE\\d\\d_SIGNAl_COUNTDOWN$"},
        {SoundID.SE_SIGNAL_START, "^SE\\d\\d_SIGNAL_START$"},
        {SoundID.SE_SLOW_MODE, "^SE\\d\\d_SLOW_MODE$"},
        {SoundID.SE_DRIFT_GOOD, "^SE\\d\\d_DRIFT_GOOD$"},
        {SoundID.SE_DRIFT_EXCELENT, "^SE\\d\\d_DRIFT_EXCELENT$"},
        {SoundID.SE_DRIFT_ULTIMATE, "^SE\\d\\d_DRIFT_ULTIMATE$"},
        {SoundID.SE_COUNT_UP_LOOP, "^SE\\d\\d_COUNT_UP_LOOP$"},
        {SoundID.SE_DRIFT_SKID_1P, "SE_DRIFT_SKID_1P"},
        {SoundID.SE_DRIFT_SKID_2P, "SE_DRIFT_SKID_2P"},

        {SoundID.SE_SCROLL_MOVE_CLICK, "^SE\\d\\d_SCROLL_MOVE_CLICK$" },
        {SoundID.SE_NEXT, "^SE\\d\\d_NEXT$" },
        {SoundID.SE_ITEM_GET, "^SE\\d\\d_ITEM_GET$" },
        {SoundID.SE_CHECK, "^SE\\d\\d_CHECKBOX$" },
        {SoundID.SE_TOUCH, "^SE\\d\\d_TOUCH$" },

        {SoundID.SE_NITRO_LOOP, "SE_NITRO_LOOP"},
        {SoundID.SE_INFORMATION, "^SE\\d\\d_INFORMATION$"},
        {SoundID.SE_TRUCK_DELIVERY, "^SE\\d\\d_TRUCK_DELIVERY$"},
        {SoundID.SE_GOAL_PASS, "^SE\\d\\d_GOAL_PASS$"},

		{SoundID.SE_NITRO_ON_3D, "SE_NITRO_ON_3D"},


        //JNG
        {SoundID.JNG_RESULT_ITEM_GET, "^JNG\\d\\d_RESULT_ITEM_GET$" },
        {SoundID.JNG_LEVELUP, "^JNG\\d\\d_LEVELUP$" },
        {SoundID.JNG_GOAL_WIN, "^JNG\\d\\d_GOAL_WIN$" },
        {SoundID.JNG_GOAL_LOSE, "^JNG\\d\\d_GOAL_LOSE$" },

        //BGM
        {SoundID.BGM_RACE_BOSS, "BGM_BOSS" },
        {SoundID.BGM_MENU01, "BGM_MENU01" },
        {SoundID.BGM_MENU02, "BGM_MENU02" },
        {SoundID.BGM_RACE_STORY, "BGM_RACE1" },
        {SoundID.BGM_RACE_VS, "BGM_RACE2" },
        {SoundID.BGM_EX1, "BGM_EX1" },
        {SoundID.BGM_EX2, "BGM_EX2" },
        {SoundID.BGM_EX3, "BGM_EX3" },
        {SoundID.BGM_EX4, "BGM_EX4" },
        {SoundID.BGM_EX5, "BGM_EX5" },
        {SoundID.BGM_EX6, "BGM_EX6" },
        {SoundID.BGM_EX7, "BGM_EX7" },
        {SoundID.BGM_EX8, "BGM_EX8" },
        {SoundID.BGM_EX9, "BGM_EX9" },
    };

    // Use this for initialization
    void Awake()
    {
        // A second manager removes only its own component and returns before touching instance.
        // OnDestroy then leaves the first manager registered.
        if (instance != null)
        {
            DestroyImmediate(this);
            return;
        }
        instance = this;
        //AudioListenerの取得
        foreach (Transform tf in transform)
        {
            // Only direct children are searched. If none is named "Listener",
            // audioListnerTransform does nothing.
            if (tf.name == "Listener")
            {
                audioListener = tf.gameObject; break;
            }
        }

        GameObject[] objs = UtilValsarel.FindPartsByName(this.gameObject, "sources", true);
        List<CriAtomSource> SrcList = new List<CriAtomSource>();
        foreach (GameObject o in objs)
        {
            SrcList.AddRange(o.GetComponents<CriAtomSource>());
        }
        CriAtomSource[] srcs = SrcList.ToArray();

        List<AudioSourceEx> srcx = new List<AudioSourceEx>();
        foreach (CriAtomSource src in srcs)
        {
            // A source is bound to the first sid2fn pattern it matches, and later matches for the
            // same id overwrite sid2srcx. Sources matching no pattern are dropped.
            if (src == null || src.cueName == null) continue;
            foreach (SoundID sid in sid2fn.Keys)
            {
                
                string pat=sid2fn[sid];
                if (pat == null) continue;
                // Entries starting with "SE_" name 3D prefab objects rather than cue patterns, so
                // they are never bound here. Play and Stop on them, such as SE_ENGINE_1P, find no
                // wrapper.
                if (!pat.StartsWith("SE_") && Regex.IsMatch(src.cueName, pat))
                {
                    AudioSourceEx aex = new AudioSourceEx(src.cueName, src, sid, gameObject);
                    srcx.Add(aex);
                    sid2srcx[sid] = aex;
                    break;
                }
            }
        }

        for (int i = 0; i < N_BGM; ++i)
        {
            SoundID sid = (SoundID)(BGMTOP + i);
            string pat = sid2fn[sid];
            // BGM wrappers need no scene source: each one creates its own CriAtomSource on this
            // object for cue pat.
            AudioSourceEx aex = new AudioSourceEx(pat, null, sid, gameObject);
            srcx.Add(aex);
            sid2srcx[sid] = aex;
        }
        srcxs = srcx.ToArray();
        nSound = srcxs.Length;
        if(nSound==0)
        {
            return;
        }
        ready = true;
    }

    void Start()
    {
    }

    /// <summary>
    /// Ids without a wrapper, such as NONE or the 3D-only ids, raise KeyNotFoundException inside
    /// Play_. That exception is swallowed here, so the call does nothing.
    /// </summary>
    public static void Play(SoundID sid)
    {
        try
        {
            if (instance != null)
            {
                instance.Play_(sid);
            }
        }
        catch (KeyNotFoundException)
        {
        }
    }

    private void Play_(SoundID sid)
    {
        if (!ready) return;
        try
        {
            bool isFading = false;
            bool isBGM_ = isBGM(sid);
            AudioSourceEx src = sid2srcx[sid];

            // Requesting the BGM that is already current cancels any queued switch. If that BGM
            // was fading, it is snapped back to full volume without restarting, and it is left
            // untouched if still playing. A different BGM is not started now: the current one
            // fades out over BGM_FADE_TIME and Update starts the new one afterwards.
            if(isBGM_ && playingBGM != SoundID.NONE)
            {
                //fadeIn
                if (playingBGM == sid)
                {
                    pendingBGM = SoundID.NONE;
                    if (src.fading)
                    {
                        src.fadeIn(0, true);
                    }
                    if (src.isPlaying()) return;
                }
                else
                {
                    isFading = true;
                    StopBGM_(sid);
                }
            }

            if (!isFading)
            {
                if (isBGM_)
                {
                    // A BGM starting fresh is stopped first, so it begins again from the start at
                    // full volume.
                    playingBGM = sid;
                    src.Stop();
                }
                // A fade time of 0 sets the level straight to 1, so SEs and jingles always restart
                // at full volume.
                src.fadeIn(0, true);
            }
        }
        catch (KeyNotFoundException)
        {
            throw;
        }
    }

    public static void Stop(SoundID sid, float fadeTime=0)
    {
        try
        {
            if (instance != null)
            {
                instance.Stop_(sid, fadeTime);
            }
        }
        catch (KeyNotFoundException)
        {
        }
    }

    private void Stop_(SoundID sid, float fadeTime = 0)
    {
        if (!ready) return;
        try
        {
            AudioSourceEx src = sid2srcx[sid];
            Stop_(src, fadeTime);
        }
        catch (KeyNotFoundException)
        {
            throw;
        }
    }

    private void Stop_(AudioSourceEx src, float fadeTime = 0)
    {
        // A sound already fading toward 0 keeps its fade rather than jumping back to level 1 and
        // starting over.
        if (src.fading && src.targetVolume == 0) return;
        // With the default fade time of 0 the sound is silenced and stopped at once.
        src.fadeOut(fadeTime, true);
    }

    public static void StopBGM()
    {
        try
        {
            if (instance != null)
            {
                instance.StopBGM_(SoundID.NONE);
            }
        }
        catch (KeyNotFoundException)
        {
        }
    }

    /// <summary>
    /// The argument becomes the queued BGM, so StopBGM passes NONE and cancels any queued switch.
    /// Update clears playingBGM when the 1-second fade-out finishes.
    /// </summary>
    private void StopBGM_(SoundID pendingBGM_)
    {
        if (playingBGM != SoundID.NONE)
        {
            pendingBGM = pendingBGM_;
            Stop_(playingBGM, BGM_FADE_TIME);
        }
    }

    public static void StopAll()
    {
        try
        {
            if (instance != null)
            {
                instance.StopAll_();
            }
        }
        catch (KeyNotFoundException)
        {
        }
    }

    /// <summary>
    /// Stops every SE, jingle and BGM wrapper immediately, except those already fading to 0. Cloned
    /// 3D sounds are not included.
    /// </summary>
    private void StopAll_()
    {
        if (!ready) return;
        foreach (AudioSourceEx src in srcxs)
        {
            Stop_(src);
        }
    }

    public static void MuteBGM(bool mute)
    {
        try
        {
            if (instance != null)
            {
                instance.MuteBGM_(mute);
            }
        }
        catch (KeyNotFoundException)
        {
        }
    }

    /// <summary>
    /// Ignored while the current BGM is silent or mid-fade. Muting fades to 0 over BGM_FADE_TIME
    /// but keeps the BGM playing, and unmuting fades back in from 0 over DEFAULT_FADE_TIME.
    /// </summary>
    private void MuteBGM_(bool mute)
    {
        SoundID sid = playingBGM;
        if (!ready || sid==SoundID.NONE)
        {
            return;
        }
        try
        {
            AudioSourceEx src = sid2srcx[sid];
            if (!src.isPlaying() || src.fading) return;
            if (mute)
            {
                src.fadeOut( BGM_FADE_TIME, false);
            }
            else
            {
                src.fadeIn(DEFAULT_FADE_TIME, false);
            }

        }
        catch (KeyNotFoundException)
        {
            throw;
        }
    }

    /// <summary>
    /// Returns false when there is no manager or the id has no wrapper.
    /// </summary>
    public static bool isPlaying(SoundID sid)
    {
        try
        {
            if (instance != null)
            {
                AudioSourceEx src = instance.sid2srcx[sid];
                return src.isPlaying();
            }
        }
        catch (KeyNotFoundException)
        {
        }
        return false;
    }

    public static bool isPlayingAny()
    {
        if (instance != null)
        {
            return instance.isPlayingAny_();
        }
        return false;
    }

    private bool isPlayingAny_()
    {
        if (!ready) return false;
        foreach (AudioSourceEx src in srcxs)
        {
            if (src.isPlaying())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The default 0 is SoundID.NONE, meaning nothing is queued.
    /// </summary>
    public static void MuteLoopSe(bool mute, SoundID pendingSE_=0)
    {
        if (instance != null)
        {
            instance.MuteLoopSe_(mute, pendingSE_);
        }
    }

    /// <summary>
    /// Engine loops fade out over ENGINE_FADE_TIME (2 s) and other loops over 0.5 s. pendingSE is
    /// overwritten even when no loop is playing, and then it waits, because Update plays it only
    /// after seeing a loop fade end.
    /// </summary>
    private void MuteLoopSe_(bool mute, SoundID pendingSE_)
    {
        pendingSE = pendingSE_;
        foreach (AudioSourceEx src in obj3dLoopSrcxs)
        {
            if (mute)
            {
                float time = src.sid == SoundID.SE_ENGINE_1P || src.sid == SoundID.SE_ENGINE_2P ? ENGINE_FADE_TIME : DEFAULT_FADE_TIME;
                    src.fadeOut(time, false);
            }
            else
            {
                src.fadeIn(DEFAULT_FADE_TIME, false);
            }
        }
    }

    public static GameObject InstantiateObj(SoundID sid)
    {
        GameObject obj = null;
        try
        {
            if (instance != null)
            {
                obj = instance.InstantiateObj_(sid);
            }
        }
        catch (KeyNotFoundException)
        {
        }
        return obj;
    }

    /// <summary>
    /// The sid2fn value is used as an object name under the manager and the match is cloned. The
    /// clone belongs to the caller, and remove3D unregisters and destroys it.
    /// </summary>
    private GameObject InstantiateObj_(SoundID sid)
    {
        if (!ready) return null;
        GameObject obj = null;
        try
        {
            GameObject obj_ = UtilValsarel.FindPartByName(this.gameObject, sid2fn[sid], false);

            if (obj_ == null) return null;
            obj = Instantiate(obj_) as GameObject;
        }
        catch (KeyNotFoundException)
        {
            throw;
        }
        if (obj != null)
        {
            obj3ds.Add(obj);
            CriAtomSource src=obj.GetComponent<CriAtomSource>();
            if (src != null && src.cueName != null)
            {
                // 3D wrappers use SoundID.NONE and no parent. Since NONE is not BGM, no extra
                // source is created, and the SE master volume applies.
                AudioSourceEx srcx = new AudioSourceEx(src.cueName, src, SoundID.NONE, null);
                obj3dSrcxs.Add(srcx);
                obj3d2srcx.Add(obj, srcx);

                if (Regex.IsMatch(src.cueName, LOOP_PAT))
                {
                    obj3dLoopSrcxs.Add(srcx);
                }
            }
        }
        return obj;
    }

    /// <summary>
    /// Destroys the object even when no manager exists. Objects that were never registered are
    /// skipped without error.
    /// </summary>
    public static void remove3D(GameObject obj)
    {
        if (instance != null)
        {
            instance.obj3ds.Remove(obj);
            try
            {
                AudioSourceEx srcx = instance.obj3d2srcx[obj];
                if (srcx != null)
                {
                    instance.obj3dSrcxs.Remove(srcx);
                    instance.obj3dLoopSrcxs.Remove(srcx);
                }
            }
            catch (KeyNotFoundException)
            {
            }
        }
        Destroy(obj);
    }

    // Update is called once per frame
    void Update()
    {
        // The order matters. Fades advance first, so a BGM whose fade-out ends this frame clears
        // playingBGM and the queued BGM can start in the same frame.
        if (!ready) return;
        foreach (AudioSourceEx src in srcxs)
        {
            if (src.fading)
            {
                // A BGM fade that ends with toStop set means that BGM has been stopped, so it is
                // no longer current.
                if (!src.fadeUpdate() && isBGM(src.sid) && src.toStop)
                {
                    playingBGM = SoundID.NONE;
                }
            }
        }

        if (pendingBGM != SoundID.NONE)
        {
            if (playingBGM != SoundID.NONE)
            {
                AudioSourceEx srcx_ = sid2srcx[playingBGM];
                // Covers a BGM that reached 0 without the fade loop clearing it, such as an
                // immediate stop. It is stopped here so the queued BGM can take over.
                if (srcx_.nowVolume == 0)
                {
                    srcx_.Stop();
                    playingBGM = SoundID.NONE;
                }
            }
            if (playingBGM == SoundID.NONE)
            {
                SoundID tmp = pendingBGM;
                pendingBGM = SoundID.NONE;
                // Example: switching from BGM_MENU01 to BGM_RACE_STORY fades the menu music for 30
                // updates, then this line starts the race music at full volume.
                Play_(tmp);
            }
        }

        bool sFade = false;
        bool sFadeUpdated = false;
        foreach (AudioSourceEx srcx in obj3dLoopSrcxs)
        {
            bool f = srcx.fading;
            sFade |= f;
            if (f)
            {
                bool fu = srcx.fadeUpdate();
                sFadeUpdated |= fu;
            }
        }
        // The queued SE plays in the frame where at least one loop was fading and none remains
        // fading. A loop that has stopped also ends its fade.
        if (sFade && !sFadeUpdated && pendingSE != SoundID.NONE)
        {
            Play_(pendingSE);
            pendingSE = SoundID.NONE;
        }

        // Fading wrappers already picked up the new master level in fadeUpdate. This pass updates
        // the rest: wrapped sources follow the SE master and BGM wrappers the BGM master. 3D
        // clones change only with the SE master.
        if (toSetBGMVolume || toSetSEVolume)
        {
            foreach (AudioSourceEx srcx in srcxs)
            {
                if (srcx == null) continue;
                if (srcx.isSrc)
                {
                    if (toSetSEVolume)
                    {
                        srcx.setVolume();
                    }
                }
                else
                {
                    if (toSetBGMVolume)
                    {
                        srcx.setVolume();
                    }
                }
            }
            if (toSetSEVolume)
            {
                foreach (AudioSourceEx srcx in obj3dSrcxs)
                {
                    if (srcx == null) continue;
                    srcx.setVolume();
                }
            }
            toSetBGMVolume =
            toSetSEVolume = false;
        }
    }

    void OnApplicationPause(bool pause)
    {
    }

    /// <summary>
    /// srcxs is null on a duplicate removed in Awake. Only the registered manager clears instance.
    /// Cloned 3D sounds are not stopped here.
    /// </summary>
    void OnDestroy()
    {
        if (srcxs != null)
        {
            foreach (AudioSourceEx src in srcxs)
            {
                if (src != null)
                {
                    src.Stop();
                }
            }
        }
        if (instance == this) instance = null;
    }

    /// <summary>
    /// Example: SE_NITRO_ON_3D (50) gives SE, JNG_LEVELUP (101) gives JNG, BGM_END_ (214) gives BGM
    /// and 0 gives NONE. Negative values fall through to SE.
    /// </summary>
    public static SoundType GetSoundType(SoundID sid_)
    {
        SoundType stype = SoundType.SE;
        int sid = (int)sid_;
        if (sid >= BGMTOP)
        {
            stype = SoundType.BGM;
        }
        else if (sid >= JNGTOP)
        {
            stype = SoundType.JNG;
        }
        else if (sid == (int)SoundID.NONE)
        {
            stype = SoundType.NONE;
        }
        return stype;
    }

    public static bool isJINGLE(SoundID sid_)
    {
        int sid = (int)sid_;
        return JNGTOP <= sid && sid < BGMTOP;
    }

    public static bool isBGM(SoundID sid_)
    {
        int sid = (int)sid_;
        return BGMTOP <= sid;
    }

    /// <summary>
    /// The setter copies position and rotation once, without parenting, so it must be set again to
    /// follow a moving transform. value must not be null while a listener exists. The getter
    /// returns the listener's own transform, so moving that transform moves the listener.
    /// </summary>
    public static Transform audioListnerTransform
    {
        set
        {
            if (instance != null && instance.audioListener != null)
            {
                instance.audioListener.transform.position = value.position;
                instance.audioListener.transform.rotation = value.rotation;
            }
        }
        get
        {
            if (instance != null && instance.audioListener != null)
            {
                return instance.audioListener.transform;
            }
            return null;
        }
    }
}
