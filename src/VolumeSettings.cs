/*
 * Binds a UI slider to one exposed AudioMixer parameter named by _soundType, which also picks the
 * player-data field holding the saved linear volume. Awake restores the slider from that field,
 * SetVolume converts the slider value to decibels and stores it back, and Update mirrors the
 * mixer's current value into _mixerVolume.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class VolumeSettings : MonoBehaviour
{
    public Slider _slider;
    public AudioMixer _mixer;
    /// <summary>
    /// Only General, MusicVolume and SFXVolume are saved; any other name still drives the mixer but
    /// starts at 1 and is not stored.
    /// </summary>
    public string _soundType;
    public bool _done;
    public float _mixerVolume;
    void Awake()
    {
        var volume = 1f;
        if (_soundType == "General")
            volume = GameHandler._instance._playerData.generalVolume;
        if (_soundType == "MusicVolume")
            volume = GameHandler._instance._playerData.musicVolume;
        if (_soundType == "SFXVolume")
            volume = GameHandler._instance._playerData.sfxVolume;
        _slider.value = volume;
    }
    void Update()
    {
        _mixer.GetFloat(_soundType, out _mixerVolume);
    }

    public void SetVolume(){
        // Converts linear volume to decibels: a slider value of 0.5 gives about -6 dB and 1 gives
        // 0 dB, while 0 gives negative infinity, which the clamp turns into -80 dB; values above 1
        // are capped at 0 dB.
        _mixer.SetFloat(_soundType, Mathf.Clamp(20f*Mathf.Log10(_slider.value), -80f, 0f));
        if (_soundType == "General")
            GameHandler._instance._playerData.generalVolume = _slider.value;
        if (_soundType == "MusicVolume")
            GameHandler._instance._playerData.musicVolume = _slider.value;
        if (_soundType == "SFXVolume")
            GameHandler._instance._playerData.sfxVolume = _slider.value;
    }
}
