/*
 * Drives an AudioMixer by turning linear volumes from the saved sound settings into decibel values
 * for exposed mixer parameters. Mute calls set a parameter to -144 dB. Unmute calls read the saved
 * settings through ProfileService and fade back over half a second with DOTween.
 */
using _Project._Scripts.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace _Project._Scripts.Core
{
    public class SoundService : MonoBehaviour
    {
        public AudioMixer GameMixer;
        public AudioSource OneShotAudioSource;

        private GameManager _gm;

        private const string MusicVolumeParam = "MusicVolume";
        private const string SfxAllVolumeParam = "SfxAllVolume";
        private const string GameSfxVolumeParam = "SfxVolume";
        private const string PlayerVolumeParam = "AudioPlayerVolume";
        private const string AmbientVolumeParam = "AmbientVolume";

        private Tween _musicVolumeTween;

        public void Init(GameManager gm)
        {
            _gm = gm;
        }

        public void PlayOneShot(AudioClip clip)
        {
            OneShotAudioSource.PlayOneShot(clip);
        }

        public void SetAmbientVolume(float volume)
        {
            // Converts linear volume to decibels as 20·log10(v), so 1 gives 0 dB and 0.5 about -6
            // dB. Values at or below float.Epsilon use -144 dB, since log10(0) is negative
            // infinity.
            var volumeSetting = volume > float.Epsilon ? 20f * Mathf.Log10(volume) : -144f;
            GameMixer.SetFloat(AmbientVolumeParam, volumeSetting);
        }

        public void SetSoundSettings(SoundSettings settings)
        {
            var musicSetting = settings.MusicVolume > float.Epsilon ? 20f * Mathf.Log10(settings.MusicVolume) : -144f;
            var sfxSetting = settings.SfxVolume > float.Epsilon ? 20f * Mathf.Log10(settings.SfxVolume) : -144f;

            GameMixer.SetFloat(MusicVolumeParam, musicSetting);
            GameMixer.SetFloat(PlayerVolumeParam, musicSetting); // сми музыка тож
            GameMixer.SetFloat(SfxAllVolumeParam, sfxSetting);
            Debug.Log($"SoundService::SetSoundSettings ===> musicV: {settings.MusicVolume}, sfxV: {settings.SfxVolume}");
        }

        /// <summary>
        /// Only the game sfx parameter is changed, so the overall level in SfxAllVolume is kept and
        /// UnMuteSfx can restore from the saved settings.
        /// </summary>
        public void MuteSfx()
        {
            GameMixer.SetFloat(GameSfxVolumeParam, -144f);
        }

        /// <summary>
        /// A running fade is killed first; otherwise it would keep writing MusicVolume and override
        /// the mute.
        /// </summary>
        public void MuteMusic()
        {
            if (_musicVolumeTween != null && _musicVolumeTween.IsActive() && _musicVolumeTween.IsPlaying())
            {
                _musicVolumeTween.Kill();
                _musicVolumeTween = null;
            }
            GameMixer.SetFloat(MusicVolumeParam, -144f);
        }

        /// <summary>
        /// Fades from the mixer's current value to the saved sfx level; this tween is not kept in a
        /// field.
        /// </summary>
        public void UnMuteSfx()
        {
            var sfxVolume = _gm.ProfileService.CommonGameData.Settings.SoundSettings.SfxVolume;
            DOTween.To(() =>
                {
                    GameMixer.GetFloat(GameSfxVolumeParam, out var res);
                    return res;
                }, x => GameMixer.SetFloat(GameSfxVolumeParam, x), 
                sfxVolume > float.Epsilon ? 20f * Mathf.Log10(sfxVolume) : -144f, 0.5f);
        }

        public void UnMuteMusic()
        {
            
            if (_musicVolumeTween != null && _musicVolumeTween.IsActive() && _musicVolumeTween.IsPlaying())
            {
                _musicVolumeTween.Kill();
                _musicVolumeTween = null;
            }
            var musicVolume = _gm.ProfileService.CommonGameData.Settings.SoundSettings.MusicVolume;
            var musicSetting = musicVolume > float.Epsilon ? 20f * Mathf.Log10(musicVolume) : -144f;
            // Stored so that a later mute or unmute can kill it before changing the music level.
            _musicVolumeTween = DOTween.To(() =>
                {
                    GameMixer.GetFloat(MusicVolumeParam, out var res);
                    return res;
                }, x => GameMixer.SetFloat(MusicVolumeParam, x), 
                musicSetting, 0.5f);
        }
    }
}
