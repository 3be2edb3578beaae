/*
 * Plays background music and pooled sound effects for the whole game through one persistent
 * component. Awake keeps the first instance as the static singleton and adds one music AudioSource
 * plus a fixed pool of effect sources to its own GameObject. It also loads every clip under
 * Resources/audio into a dictionary keyed by clip name. Each Play method takes a source from
 * getSourceFromPool, assigns a clip by name, optionally sets pitch or volume, then plays it.
 * Pausing music only sets a flag that Update applies, so a pause or resume takes effect on the
 * next frame. Awake must have run on the kept instance before any Play call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run, and null until then; other components reach the manager
    /// through this field.
    /// </summary>
    public static AudioManager instance = null;

    AudioSource mMusicAudioSource;

    /// <summary>
    /// Fixed size of the effect pool. It also bounds the loops in getSourceFromPool and
    /// SetSoundMute, so the list must hold at least this many sources.
    /// </summary>
    int sfxPoolSize = 30; //最大声音池个数
    List<AudioSource> mSfxAudioSourcePool = new List<AudioSource>(); //声音池链表
    /// <summary>
    /// Keys are clip asset names such as "button". A name missing here makes the dictionary indexer
    /// in a Play method throw KeyNotFoundException.
    /// </summary>
    Dictionary<string, AudioClip> mAudioClipDict = new Dictionary<string, AudioClip>(); //递声音资源文件字典。键存放声音文件的文件名，值存放声音资源
    /// <summary>
    /// Round-robin counter, used only when every pool source is busy; the stolen slot is
    /// mSoundIndex % sfxPoolSize.
    /// </summary>
    int mSoundIndex = 0; //新建声音播放时存储一个声音源的正真位置
    bool mNeedPause = false; //是否需要暂停背景音乐

    /// <summary>
    /// Records whether Pause has actually been applied, so Update calls Pause or UnPause once per
    /// change of mNeedPause rather than every frame.
    /// </summary>
    bool mHasPaused = false;

    void Awake()
    {
        // The first Awake wins. Any later copy reaches the else branch and destroys its whole
        // GameObject, so only one set of sources ever exists.
        if (instance == null)
        {
            instance = this;//创建一个AudioManager实体，确保AudioManager在游戏运行中只有一个实体
            DontDestroyOnLoad(gameObject); //确保实体在进入不同的场景激活是不会被删除掉
            mMusicAudioSource = gameObject.AddComponent<AudioSource>();//背景音乐
            // Starting music volume; PlayMapMusic and PlayInGameMusic overwrite it with 0.8.
            mMusicAudioSource.volume = 0.6f;

            for (int i = 0; i < sfxPoolSize; ++i)
            {
                mSfxAudioSourcePool.Add(gameObject.AddComponent<AudioSource>());//在池子里加入指定数量的声音源会让声音源组件都放在\GameObjects\AudioManager下面（Hierarchy视图）
            }

            //从Resources文件夹下的audio子文件夹下动态加载所有的声音资源
            AudioClip[] audios = Resources.LoadAll<AudioClip>("audio");
            for (int i = 0; i < audios.Length; ++i)
            {
                // Assigning through the indexer means that for two clips with the same name, the
                // one loaded last is kept, where Add would throw instead.
                mAudioClipDict[audios[i].name] = audios[i];
            }

        }
        else if (instance != this)
        {
            //销毁多余的AudioManager实体
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Returns the first idle source in pool order and resets its pitch and volume to 1, because a
    /// reused source keeps whatever values the previous sound set. Mute is not reset, so a
    /// SetSoundMute choice carries over. When all 30 sources are playing, it steals a busy one in
    /// rotation: the first overflow takes index 0 and the next takes index 1. The 31st overflow
    /// wraps back to index 0, and that source restarts with the caller's clip.
    /// </summary>
    AudioSource getSourceFromPool()
    {
        for (int i = 0; i < sfxPoolSize; ++i)
        {
            if (!mSfxAudioSourcePool[i].isPlaying)
            {
                mSfxAudioSourcePool[i].pitch = 1;
                mSfxAudioSourcePool[i].volume = 1;

                return mSfxAudioSourcePool[i]; //当前声音源的状态是睡眠状态返回声音源
            }
        }

        //如果当前声音池无法满足外部对播放声音的需求那么把存储播放声音的声音源播报删除掉
        Debug.LogWarning("Audio Source Pool passed limit of " + sfxPoolSize + ", stealing sound from first source");
        int index = mSoundIndex % sfxPoolSize;
        mSfxAudioSourcePool[index].pitch = 1;
        mSfxAudioSourcePool[index].volume = 1;
        mSoundIndex++;
        return mSfxAudioSourcePool[index];
    }

    /// <summary>
    /// Applies the flag set by PauseMusic and ResumeMusic once per change. Pause keeps the playback
    /// position, so UnPause continues from where the music stopped.
    /// </summary>
    void Update()
    {
        if (mNeedPause && !mHasPaused)
        {
            mMusicAudioSource.Pause();
            mHasPaused = true;
        }
        else if (!mNeedPause && mHasPaused)
        {
            mMusicAudioSource.UnPause();
            mHasPaused = false;
        }
    }

    //设置声音开关
    public void SetSoundMute(bool mute)
    {
        // Affects only the effect pool; music has its own switch in SetMusicMute. The pool never
        // grows, so this covers every source that getSourceFromPool can later return.
        for (int i = 0; i < sfxPoolSize; ++i)
        {
            mSfxAudioSourcePool[i].mute = mute;
        }
    }

    //外部调用，暂停背景音乐
    public void PauseMusic()
    {
        // Takes effect on the next Update, not immediately.
        mNeedPause = true;
    }

    //外部调用，继续播放当前背景音乐
    public void ResumeMusic()
    {
        mNeedPause = false;
    }

    //音乐声音开关
    public void SetMusicMute(bool mute)
    {
        mMusicAudioSource.mute = mute;
    }

    /// <summary>
    /// Replaces whatever the music source held and loops "music_map" at 0.8 volume. Play restarts
    /// from the beginning even if this clip was already playing.
    /// </summary>
    public void PlayMapMusic()
    {
        mMusicAudioSource.clip = mAudioClipDict["music_map"];
        mMusicAudioSource.loop = true;
        mMusicAudioSource.volume = 0.8f;
        mMusicAudioSource.Play();
    }

    public void PlayInGameMusic()
    {
        mMusicAudioSource.clip = mAudioClipDict["music_ingame"];
        mMusicAudioSource.loop = true;
        mMusicAudioSource.volume = 0.8f;
        mMusicAudioSource.Play();
    }

    #region Sounds

    /// <summary>
    /// This method, like the other Play methods, keeps the pitch and volume of 1 from
    /// getSourceFromPool unless it overrides them. It throws if the named clip was not loaded in
    /// Awake.
    /// </summary>
    public void PlayTobeFailSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["tobe_fail"];
        audioSource.Play();
    }

    public void PlayTobeWinSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["tobe_win"];
        audioSource.Play();
    }

    public void PlayFailSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["fail"];
        audioSource.Play();
    }

    public void PlayWinSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["win"];
        audioSource.Play();
    }

    public void PlayIntroSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["level_intro"];
        audioSource.Play();
    }

    public void PlayButtonSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["button"];
        audioSource.Play();
    }
    
    public void PlayPopWindowSoundWithDelay(float delay)
    {
        // The delay runs in a coroutine on this component. WaitForSeconds uses scaled time, so
        // with Time.timeScale at 0 the sound waits until time resumes. It never plays if this
        // GameObject is deactivated or destroyed first.
        StartCoroutine(PlayPopWindowSound(delay));
            
    }

    IEnumerator PlayPopWindowSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        // The source is taken only after the wait, so the choice reflects which sources are idle
        // when the sound actually plays.
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["popup"];
        audioSource.Play();
    }

    public void PlayInGameStar(int star)
    {
        AudioSource audioSource = getSourceFromPool();
        // The star number is appended to the clip name, e.g. star 2 gives
        // "ui_ingame_level_star_2", so a clip must exist for each value passed.
        string clipName = "ui_ingame_level_star_" + string.Format("{0}", star);
        audioSource.clip = mAudioClipDict[clipName];
        audioSource.Play();
    }

    public void PlayLevelCompleteStar(int star)
    {
        AudioSource audioSource = getSourceFromPool();
        string clipName = "ui_level_complete_popup_star_" + string.Format ("{0}", star);
        audioSource.clip = mAudioClipDict[clipName];
        audioSource.Play();
    }

    public void PlaySelectMapStar(int star)
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["selectMap_star"];
        // Lowers pitch by 0.05 for each star below 3: star 3 gives 1.0, star 2 gives 0.95 and star
        // 1 gives 0.9.
        audioSource.pitch = 1 - (3 - star) * 0.05f;
        audioSource.Play();
    }

    public void PlayLevelUnlock()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["unlock"];
        audioSource.Play();
    }

    public void PlayBombSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["bomb_sound"];
        audioSource.Play();
    }

    public void PlayLineBlastSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["line_blast"];
        audioSource.pitch = 1.2f;
        audioSource.Play();
    }

    public void PlayLineAndBombSound()
    {
        // Logs through Debug.Log directly, so unlike CookieLog calls it is not suppressed by
        // Config.RELEASE_VERSION.
        Debug.Log("PlayLineAndBombSound");
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["line_bomb"];
        audioSource.pitch = 1f;
        audioSource.Play();
        
        // Plays the same clip again 0.2 seconds later on a separate pooled source, so the two
        // overlapping copies occupy two pool slots.
        StartCoroutine(PlaySecondLineAndBombSound(0.2f, 1f));
    }

    IEnumerator PlaySecondLineAndBombSound(float delay, float pitch)
    {
        yield return new WaitForSeconds(delay);
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["line_bomb"];
        audioSource.pitch = pitch;
        audioSource.Play();
    }

    public void PlaySuperBombSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["superBomb"];
        audioSource.Play();
    }

    public void PlayCrossLineBlastSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["crossLine"];
        audioSource.pitch = 1.1f;
        audioSource.Play();
    }

    public void PlaytwoUFOBlastSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["ufo_ufo_final_explode"];
        audioSource.Play();
    }

    public void PlayTargetCollectedSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["collected"];
        // The float overload of Random.Range gives a pitch between 0.8 and 1.1, so repeated
        // collect sounds vary.
        audioSource.pitch = Random.Range(0.8f, 1.1f);
        audioSource.Play();
    }

    public void PlayRestMoveToPropSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["collected"];
        audioSource.pitch = Random.Range(0.7f, 0.8f);
        // Reuses the "collected" clip, played lower and quieter than in PlayTargetCollectedSound.
        audioSource.volume = Random.Range(0.6f, 0.7f);
        audioSource.Play();
    }

    public void PlayIceBreakSound(int type)
    {
        AudioSource audioSource = getSourceFromPool();
        // Any type other than 1, including 0 or negative values, plays the second ice clip.
        if (type == 1)
        {
            audioSource.clip = mAudioClipDict["ice_removed_1"];
        }
        else
        {
            audioSource.clip = mAudioClipDict["ice_removed_2"];
        }
        
        audioSource.Play();
    }

    public void PlayChocolateGrowSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["chocolate_grow"];
        audioSource.Play();
    }

    public void PlayChocolateBreakSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["chocolate_removed"];
        audioSource.Play();
    }

    public void PlayCreateItemSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["item_created"];
        audioSource.pitch = 0.95f;
        audioSource.Play();
    }

    public void PlayMergeItemSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["item_merged"];
        audioSource.pitch = 1.1f;
        audioSource.Play();
    }

    public void PlayUseBoostSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["booster_shine"];
        audioSource.Play();
    }

    public void PlayRotateWheelSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["item_pinwheel-onecolor"];
        audioSource.Play();
    }

    public void PlayElectricSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["colorbomb_idle"];
        audioSource.Play();
    }

    public void PlayColorBombSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["colorbomb_die"];
        audioSource.pitch = 1.2f;
        audioSource.Play();
    }

    public void PlaySwapSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["swap"];
        // Halves the volume for this play only; the next user of this source gets 1 again from
        // getSourceFromPool.
        audioSource.volume = 0.5f;
        audioSource.Play();
    }

    public void PlaySwapWrongSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["swapwrong"];
        audioSource.Play();
    }

    public void PlayRabbit1Sound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["getRabbit1"];
        audioSource.Play();
    }

    public void PlayRabbit2Sound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["getRabbit2"];
        audioSource.Play();
    }

    public void PlayNetBreakSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["netbreak"];
        audioSource.Play();
    }

    public void PlayCookieLoopBreakSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["cookieLoopBreak"];
        audioSource.Play();
    }

    public void PlayCakeBreakSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["cakebreak"];
        audioSource.Play();
    }

    public void PlayBoxBreakSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["boxbreak"];
        audioSource.Play();
    }

    public void PlayBeeSwimSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["beeSwim"];
        audioSource.Play();
    }

    public void PlayShuffleSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["shuffle"];
        audioSource.Play();
    }

    public void PlayLandedSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["landed"];
        audioSource.pitch = Random.Range(0.7f, 1.0f);
        // Fixed low volume combined with a random pitch between 0.7 and 1.0.
        audioSource.volume = 0.3f;
        audioSource.Play();
    }

    public void PlayGreatSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["great"];
        audioSource.Play();
    }

    public void PlayPerfectSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["perfect"];
        audioSource.Play();
    }

    public void PlaySuperSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["super"];
        audioSource.Play();
    }

    #endregion

    #region Climb

    public void PlayCookieBlastSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["cookie_blast"];
        audioSource.Play();
    }

    public void PlayBubbleSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["bubble"];
        audioSource.Play();
    }

    public void PlayBeeGlueSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["bee_glue"];
        audioSource.Play();
    }

    public void PlayHeartFullSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["life_fill"];
        audioSource.Play();
    }

    public void PlayOhohSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["ohoh"];
        audioSource.Play();
    }

    #endregion

    public void PlayIapSound()
    {
        AudioSource audioSource = getSourceFromPool();
        audioSource.clip = mAudioClipDict["purchase_money"];
        audioSource.Play();
    }
}
