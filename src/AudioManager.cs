/*
 * A single AudioManager object plays sound effects, music and crowd ambience through three
 * AudioSources and survives scene loads. Callers pass string keys: AudioEffect maps a key to one
 * clip or a random pick from a list and plays it as a one-shot, while PlayMusic picks a track and
 * starts it with a fade-in. Fades are coroutines that change a source's volume a little each
 * frame. Three flags stop a second fade of the same kind from starting and let a music fade-in
 * cancel a running fade-out. SFXvolume and Musicvolume hold the levels set in the options, and
 * fades and unmuting return sources to them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first AudioManager to wake; any later copy destroys itself, so this always points
    /// at the original object.
    /// </summary>
    public static AudioManager instance;

    /// <summary>
    /// Single clips filled in through Unity's Inspector, since the fields are public. Most are
    /// played by AudioEffect under a case label spelled like the field; EventAmbiance and
    /// Championship are music tracks for PlayMusic, and the three Audience clips are chosen by
    /// ChangeAudienceClip.
    /// </summary>
    public AudioClip DoTFire, DoTPoison, DoTDecay, FireSmall, FireMedium, FireBig, LightningSmall,
            LightningMedium, NatureSmall, HolySmall, DarkSmall, DarkMedium, DarkMedium2, CorrosionSmall, 
            CorrosionMedium, IceSmall, IceBig, Purge, Extension, Expunge, PressureSmall, PressureMedium,
            PressureBig, ArrowSmall, ArrowMedium, Buff1, Buff2, Buff3, BuffShield, BuffShield2,
            Debuff1, Debuff2, Debuff3, DebuffSlow, SteamSmall, LaserBig, MagicExplosion, RegainHP,
            RegainMP, Critical, LoseMP, Death, Throw, Acid, Win, Lose, Treasure, TreasureChosen,
            BattleStart, BattleStart2,Dialogue, DialogueOK, ButtonClickSpecial, ButtonClickSoft, Back, Options,
            Toggle, ToggleOff, ChooseOption, InfoScreen, Notification, Buy, Recruit, Congratulations,
            Learn, Error, Coin, EventStart, EventEnd, GameLoss, GameVictory, EventAmbiance, Championship,
            AudienceSmall, AudienceMedium, AudienceBig;

    /// <summary>
    /// SFXPlayer carries every one-shot effect, AudienceSounds carries one crowd clip at a time,
    /// and MusicPlayer carries one track at a time.
    /// </summary>
    public AudioSource SFXPlayer, AudienceSounds, MusicPlayer;

    /// <summary>
    /// Option levels kept apart from the live source volumes, so a fade or mute can drop a source
    /// to 0 and still be restored to the chosen level.
    /// </summary>
    public float SFXvolume, Musicvolume;

    /// <summary>
    /// Guards for the coroutines below. FadeOutStarted and FadeInStarted are also read across the
    /// two music fades, so a fade-in can win over a fade-out.
    /// </summary>
    private bool FadeOutStarted, AudienceFadeOutStarted, FadeInStarted;

    /// <summary>
    /// Pools for effects that vary each time they play. Each list that a key uses must hold at
    /// least one clip: with an empty list Random.Range(0, 0) returns 0, and indexing item 0 throws.
    /// </summary>
    public List<AudioClip> meleeSmallSounds = new List<AudioClip>();
    public List<AudioClip> meleeMediumSounds = new List<AudioClip>();
    public List<AudioClip> meleeBigSounds = new List<AudioClip>();
    public List<AudioClip> meleeNoBloodSounds = new List<AudioClip>();
    public List<AudioClip> meleeBlockSounds = new List<AudioClip>();
    public List<AudioClip> magicBlockSounds = new List<AudioClip>();
    public List<AudioClip> meleeDodgeSounds = new List<AudioClip>();
    public List<AudioClip> magicDodgeSounds = new List<AudioClip>();
    public List<AudioClip> chargeSounds = new List<AudioClip>();
    public List<AudioClip> impactSmallSounds = new List<AudioClip>();
    public List<AudioClip> impactMediumSounds = new List<AudioClip>();
    public List<AudioClip> impactBigSounds = new List<AudioClip>();
    public List<AudioClip> KBSounds = new List<AudioClip>();
    public List<AudioClip> SmallDamageSounds = new List<AudioClip>();
    public List<AudioClip> Clicks = new List<AudioClip>();
    public List<AudioClip> EventChoiceSounds = new List<AudioClip>();
    public List<AudioClip> MenuMusic = new List<AudioClip>();
    public List<AudioClip> TownMusic = new List<AudioClip>();
    public List<AudioClip> BattleMusic = new List<AudioClip>();

    /// <summary>
    /// The duplicate check runs before anything else uses the instance. An AudioManager placed in a
    /// scene that is loaded again destroys its whole GameObject, so the first one keeps its sources
    /// and volume settings.
    /// </summary>
    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(this.transform.gameObject);
        }
    }

    /// <summary>
    /// Keys are case-sensitive and must match a case label exactly. An unknown key matches nothing,
    /// and no sound plays. PlayOneShot layers clips on SFXPlayer without replacing its clip, so
    /// several effects can overlap.
    /// </summary>
    public void AudioEffect(string effect)
    {
        switch(effect)
        {

            case "MinorHit":
                // Random.Range with int arguments excludes the upper bound, so a list of 3 clips
                // gives an index of 0, 1 or 2.
                SFXPlayer.PlayOneShot(meleeSmallSounds[Random.Range(0, meleeSmallSounds.Count)]);
                break;

            case "ModerateHit":
                SFXPlayer.PlayOneShot(meleeMediumSounds[Random.Range(0, meleeMediumSounds.Count)]);
                break;

            case "MajorHit":
                SFXPlayer.PlayOneShot(meleeBigSounds[Random.Range(0, meleeBigSounds.Count)]);
                break;

            case "NoBlood":
                SFXPlayer.PlayOneShot(meleeNoBloodSounds[Random.Range(0, meleeNoBloodSounds.Count)]);
                break;

            case "Block":
                SFXPlayer.PlayOneShot(meleeBlockSounds[Random.Range(0, meleeBlockSounds.Count)]);
                break;

            case "BlockMagic":
                SFXPlayer.PlayOneShot(magicBlockSounds[Random.Range(0, magicBlockSounds.Count)]);
                break;

            case "Dodge":
                SFXPlayer.PlayOneShot(meleeDodgeSounds[Random.Range(0, meleeDodgeSounds.Count)]);
                break;

            case "DodgeMagic":
                SFXPlayer.PlayOneShot(magicDodgeSounds[Random.Range(0, magicDodgeSounds.Count)]);
                break;

            case "Charge":
                SFXPlayer.PlayOneShot(chargeSounds[Random.Range(0, chargeSounds.Count)]);
                break;

            case "ImpactSmall":
                SFXPlayer.PlayOneShot(impactSmallSounds[Random.Range(0, impactSmallSounds.Count)]);
                break;

            case "ImpactMedium":
                SFXPlayer.PlayOneShot(impactMediumSounds[Random.Range(0, impactMediumSounds.Count)]);
                break;

            case "ImpactBig":
                SFXPlayer.PlayOneShot(impactBigSounds[Random.Range(0, impactBigSounds.Count)]);
                break;

            case "Knockback":
                SFXPlayer.PlayOneShot(KBSounds[Random.Range(0, KBSounds.Count)]);
                break;

            case "SmallDamage":
                SFXPlayer.PlayOneShot(SmallDamageSounds[Random.Range(0, SmallDamageSounds.Count)]);
                break;

            case "Critical":
                SFXPlayer.PlayOneShot(Critical);
                break;

            case "DoTFire":
                SFXPlayer.PlayOneShot(DoTFire);
                break;

            case "DoTPoison":
                SFXPlayer.PlayOneShot(DoTPoison);
                break;

            case "DoTDecay":
                SFXPlayer.PlayOneShot(DoTDecay);
                break;

            case "FireSmall":
                SFXPlayer.PlayOneShot(FireSmall);
                break;

            case "FireMedium":
                SFXPlayer.PlayOneShot(FireMedium);
                break;

            case "FireBig":
                SFXPlayer.PlayOneShot(FireBig);
                break;

            case "LightningSmall":
                SFXPlayer.PlayOneShot(LightningSmall);
                break;

            case "LightningMedium":
                SFXPlayer.PlayOneShot(LightningMedium);
                break;

            case "NatureSmall":
                SFXPlayer.PlayOneShot(NatureSmall);
                break;

            case "HolySmall":
                SFXPlayer.PlayOneShot(HolySmall);
                break;

            case "DarkSmall":
                SFXPlayer.PlayOneShot(DarkSmall);
                break;

            case "DarkMedium":
                SFXPlayer.PlayOneShot(DarkMedium);
                break;

            case "DarkMedium2":
                SFXPlayer.PlayOneShot(DarkMedium2);
                break;

            case "CorrosionSmall":
                SFXPlayer.PlayOneShot(CorrosionSmall);
                break;

            case "CorrosionMedium":
                SFXPlayer.PlayOneShot(CorrosionMedium);
                break;

            case "IceSmall":
                SFXPlayer.PlayOneShot(IceSmall);
                break;

            case "IceBig":
                SFXPlayer.PlayOneShot(IceBig);
                break;

            case "Purge":
                SFXPlayer.PlayOneShot(Purge);
                break;

            case "Extension":
                SFXPlayer.PlayOneShot(Extension);
                break;

            case "Expunge":
                SFXPlayer.PlayOneShot(Expunge);
                break;

            case "PressureSmall":
                SFXPlayer.PlayOneShot(PressureSmall);
                break;

            case "PressureMedium":
                SFXPlayer.PlayOneShot(PressureMedium);
                break;

            case "PressureBig":
                SFXPlayer.PlayOneShot(PressureBig);
                break;

            case "ArrowSmall":
                SFXPlayer.PlayOneShot(ArrowSmall);
                break;

            case "ArrowMedium":
                SFXPlayer.PlayOneShot(ArrowMedium);
                break;

            case "Buff1":
                SFXPlayer.PlayOneShot(Buff1);
                break;

            case "Buff2":
                SFXPlayer.PlayOneShot(Buff2);
                break;

            case "Buff3":
                SFXPlayer.PlayOneShot(Buff3);
                break;

            case "BuffShield":
                SFXPlayer.PlayOneShot(BuffShield);
                break;

            case "BuffShield2":
                SFXPlayer.PlayOneShot(BuffShield2);
                break;

            case "Debuff1":
                SFXPlayer.PlayOneShot(Debuff1);
                break;

            case "Debuff2":
                SFXPlayer.PlayOneShot(Debuff2);
                break;

            case "Debuff3":
                SFXPlayer.PlayOneShot(Debuff3);
                break;

            case "DebuffSlow":
                SFXPlayer.PlayOneShot(DebuffSlow);
                break;

            case "SteamSmall":
                SFXPlayer.PlayOneShot(SteamSmall);
                break;

            case "LaserBig":
                SFXPlayer.PlayOneShot(LaserBig);
                break;

            case "MagicExplosion":
                SFXPlayer.PlayOneShot(MagicExplosion);
                break;

            case "RegainHP":
                SFXPlayer.PlayOneShot(RegainHP);
                break;

            case "RegainMP":
                SFXPlayer.PlayOneShot(RegainMP);
                break;

            case "LoseMP":
                SFXPlayer.PlayOneShot(LoseMP);
                break;

            case "Death":
                SFXPlayer.PlayOneShot(Death);
                break;

            case "Throw":
                SFXPlayer.PlayOneShot(Throw);
                break;

            case "Acid":
                SFXPlayer.PlayOneShot(Acid);
                break;

            case "Win":
                SFXPlayer.PlayOneShot(Win);
                break;

            case "BattleStart":
                SFXPlayer.PlayOneShot(BattleStart);
                break;

            case "BattleStart2":
                SFXPlayer.PlayOneShot(BattleStart2);
                break;

            case "Lose":
                SFXPlayer.PlayOneShot(Lose);
                break;

            case "Treasure":
                SFXPlayer.PlayOneShot(Treasure);
                break;

            case "TreasureChosen":
                SFXPlayer.PlayOneShot(TreasureChosen);
                break;

            case "Dialogue":
                SFXPlayer.PlayOneShot(Dialogue);
                break;

            case "DialogueOK":
                SFXPlayer.PlayOneShot(DialogueOK);
                break;

            case "ButtonClick":
                // "ButtonClick" has no field of its own and draws from the Clicks pool, while
                // ButtonClickSpecial and ButtonClickSoft play single clips.
                SFXPlayer.PlayOneShot(Clicks[Random.Range(0, Clicks.Count)]);
                break;

            case "ButtonClickSpecial":
                SFXPlayer.PlayOneShot(ButtonClickSpecial);
                break;

            case "Back":
                SFXPlayer.PlayOneShot(Back);
                break;

            case "Options":
                SFXPlayer.PlayOneShot(Options);
                break;

            case "Toggle":
                SFXPlayer.PlayOneShot(Toggle);
                break;

            case "ToggleOff":
                SFXPlayer.PlayOneShot(ToggleOff);
                break;

            case "ChooseOption":
                SFXPlayer.PlayOneShot(ChooseOption);
                break;

            case "InfoScreen":
                SFXPlayer.PlayOneShot(InfoScreen);
                break;

            case "Buy":
                SFXPlayer.PlayOneShot(Buy);
                break;

            case "Recruit":
                SFXPlayer.PlayOneShot(Recruit);
                break;

            case "Congratulations":
                SFXPlayer.PlayOneShot(Congratulations);
                break;

            case "Error":
                SFXPlayer.PlayOneShot(Error);
                break;

            case "Notification":
                SFXPlayer.PlayOneShot(Notification);
                break;

            case "ButtonClickSoft":
                SFXPlayer.PlayOneShot(ButtonClickSoft);
                break;

            case "Learn":
                SFXPlayer.PlayOneShot(Learn);
                break;

            case "Coin":
                SFXPlayer.PlayOneShot(Coin);
                break;

            case "EventStart":
                SFXPlayer.PlayOneShot(EventStart);
                break;

            case "EventChoice":
                SFXPlayer.PlayOneShot(EventChoiceSounds[Random.Range(0, EventChoiceSounds.Count)]);
                break;

            case "EventEnd":
                SFXPlayer.PlayOneShot(EventEnd);
                break;

            case "GameVictory":
                SFXPlayer.PlayOneShot(GameVictory);
                break;

            case "GameLoss":
                SFXPlayer.PlayOneShot(GameLoss);
                break;
        }
        return;
    }

    //To make all sounds stop playing
    public void StopSounds()
    {
        // Stopping the source also cuts off the one-shots layered on it. AudienceSounds and
        // MusicPlayer are not touched.
        SFXPlayer.Stop();
    }

    //To make the right playlist play
    public void PlayMusic(string music)
    {
        // A key with no case, via default, leaves the current clip in place, so that track
        // restarts from the beginning with a fade-in.
        switch (music)
        {
            case "Event":
                MusicPlayer.clip = EventAmbiance;
                break;

            case "Town":
                MusicPlayer.clip = TownMusic[Random.Range(0, TownMusic.Count)];
                break;

            case "Menu":
                MusicPlayer.clip = MenuMusic[Random.Range(0, MenuMusic.Count)];
                break;

            case "Battle":
                MusicPlayer.clip = BattleMusic[Random.Range(0, BattleMusic.Count)];
                break;

            case "ChampionshipBattle":
                MusicPlayer.clip = Championship;
                break;

            default:
                break;
        }

        // This must come before Play. StartCoroutine runs MusicFadingIn up to its first yield at
        // once, which sets the volume to 0, so the new track starts silent. If a fade-in is
        // already running, the new coroutine exits at once and the old one keeps raising the
        // volume from where it is.
        FadeInMusic();
        MusicPlayer.Play();
    }

    //To pause music
    public void PauseMusic() { MusicPlayer.Pause(); }

    //To unpause
    public void UnPauseMusic() { MusicPlayer.UnPause(); }

    //To make music fade in
    public void FadeInMusic()
    {
        // Returns at once; the volume rises over the following frames.
        StartCoroutine(MusicFadingIn());
    }

    //To make music fade out
    public void FadeOutMusic()
    {
        // Returns at once; the track is stopped only when the fade reaches 0 and no fade-in has
        // taken over.
        StartCoroutine(MusicFadingOut());
    }


    // AUDIENCE METHODS

    //To start audience sounds
    public void StartAudienceSounds()
    {
        // Plays whatever clip ChangeAudienceClip set last, at the current AudienceSounds volume.
        AudienceSounds.Play();
    }

    //To make audience sounds fade out
    public void FadeOutAudienceSounds()
    {
        StartCoroutine(AudienceFadingOut());
    }

    /// <summary>
    /// Size 1, 2 or 3 picks the small, medium or big crowd; any other value leaves the clip
    /// unchanged.
    /// </summary>
    public void ChangeAudienceClip(int size)
    {
        if (size == 1)
        {
            AudienceSounds.clip = AudienceSmall;
        }else if (size == 2)
        {
            AudienceSounds.clip = AudienceMedium;
        }else if (size == 3)
        {
            AudienceSounds.clip = AudienceBig;
        }
    }


    //To stop audience sounds completely
    public void StopAudienceSounds()
    {
        AudienceSounds.Stop();
    }

    /// <summary>
    /// Stops at once with no fade and leaves the fade flags as they are.
    /// </summary>
    public void StopMusic()
    {
        MusicPlayer.Stop();
    }

    //Audience fading
    public IEnumerator AudienceFadingOut()
    {
        // A second call while a fade runs ends here, so two coroutines never lower the volume
        // together.
        if (AudienceFadeOutStarted)
            yield break;

        AudienceFadeOutStarted = true;

        while (AudienceSounds.volume > 0)
        {
            // The volume drops by 0.35 per second of frame time, so from 1.0 the fade takes about
            // 2.9 seconds, and from 0.5 about 1.4 seconds.
            AudienceSounds.volume -= Time.deltaTime * 0.35f;
            yield return null;
        }

        AudienceSounds.Stop();
        // The volume is reset after stopping, so the next StartAudienceSounds is heard at the
        // options level and not at 0.
        AudienceSounds.volume = SFXvolume;

        AudienceFadeOutStarted = false;
    }

    //Music fading
    public IEnumerator MusicFadingOut()
    {
        // Only one fade-out runs at a time; extra calls return without effect.
        if (FadeOutStarted)
            yield break;

        FadeOutStarted = true;

        while (MusicPlayer.volume > 0)
        {
            // A fade-in has started on a new track. The fade-out gives up without calling Stop, so
            // the new track is not cut off, and clearing the flag lets the waiting fade-in go on.
            if (FadeInStarted)
            {
                FadeOutStarted = false;
                yield break;
            }
            // The volume drops by 0.5 per second, so from 1.0 the fade takes about 2 seconds.
            MusicPlayer.volume -= (Time.deltaTime / 2);
            yield return null;
        }

        // A fade-in may begin on the frame the loop ends. This check again keeps Stop from
        // silencing that new track.
        if (FadeInStarted)
        {
            FadeOutStarted = false;
            yield break;
        }

        MusicPlayer.Stop();
        // The volume is set back to the options level after stopping, so a later Play without a
        // fade is audible.
        MusicPlayer.volume = Musicvolume;

        FadeOutStarted = false;
    }

    public IEnumerator MusicFadingIn()
    {
        if (FadeInStarted)
            yield break;

        FadeInStarted = true;

        // The fade always starts from silence, whatever volume the track had.
        MusicPlayer.volume = 0;

        // The volume rises by 0.5 per second until it reaches Musicvolume: with Musicvolume at 0.8
        // that takes about 1.6 seconds. If Musicvolume is 0 the loop never runs and the flag
        // clears at once.
        while (MusicPlayer.volume < Musicvolume)
        {
            // A fade-out that is still running gives way to this fade-in on its next frame, so
            // this fade-in waits for it instead of leaving the new track to its Stop.
            if (FadeOutStarted)
            {
                yield return null;
                continue;
            }
            MusicPlayer.volume += (Time.deltaTime / 2);
            yield return null;
        }

        FadeInStarted = false;
    }
    //Options
    public void OptionsSetSFXVolume(float vol)
    {
        // Crowd sounds share the effects level, and AudienceFadingOut restores AudienceSounds to
        // SFXvolume as well.
        SFXPlayer.volume = vol;
        AudienceSounds.volume = vol;
        SFXvolume = vol;
    }

    public void OptionsSetMusicVolume(float vol)
    {
        // This sets the live volume too. A fade-in still running keeps climbing from this value,
        // and it stops at once if the value is already at or above the new Musicvolume.
        MusicPlayer.volume = vol;
        Musicvolume = vol;
    }

    /// <summary>
    /// 1 mutes effects, 2 mutes music, and any other value mutes both. Only live volumes change:
    /// the stored levels stay, which lets UnMuteSource bring them back, and AudienceSounds is never
    /// muted here.
    /// </summary>
    public void MuteSource(int source)
    {
        if (source == 1)
        {
            SFXPlayer.volume = 0;
        }else if (source == 2)
        {
            MusicPlayer.volume = 0;
        }
        else
        {
            SFXPlayer.volume = 0;
            MusicPlayer.volume = 0;
        }
    }

    /// <summary>
    /// Uses the same codes as MuteSource: 1 for effects, 2 for music, any other value for both.
    /// Each source returns to its stored options level.
    /// </summary>
    public void UnMuteSource(int source)
    {
        if(source == 1)
        {
            SFXPlayer.volume = SFXvolume;
        }else if (source == 2)
        {
            MusicPlayer.volume = Musicvolume;
        }else
        {
            SFXPlayer.volume = SFXvolume;
            MusicPlayer.volume = Musicvolume;
        }
    }
}
