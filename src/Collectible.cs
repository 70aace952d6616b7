/*
 * Acts as a rhythm-driven pickup: on each beat signal from its RythmObject base it pulses its
 * sprite, and on player contact it fades out its looping audio, then spawns FX, raises music and
 * pick events, notifies the GameManager and disables itself.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class Collectible : RythmObject
{
    public GameObject _sprite;
    private Vector2 _startScale;
    public GameObject _OnBeatFx;
    public GameObject _OnPickedFx;

    public AudioSource _source;
    public List<AudioSource> _toEnable;
    public List<AudioSource> _toDisable;
    public float _musicActivationDuration;

    public MusicActivationEvent _MusicOnPicked;
    public UnityEvent _OnPicked;

    private bool _picked;

    void Start()
    {
        _startScale = _sprite.transform.localScale;
    }

    public override void OnAboveSampleValueReached()
    {
        Instantiate(_OnBeatFx, transform.position, Quaternion.identity);

        // The sprite shrinks and twists at once, then the completion callback tweens scale and
        // rotation back to the values saved in Start; the integer Random.Range gives angles from
        // -45 to 44.
        _sprite.transform.DOScale(new Vector2(0.3f, 0.3f), 0.2f).Play();
        _sprite.transform.DORotate(new Vector3(0, 0, Random.Range(-45, 45)), 0.2f).Play().OnComplete(()=> 
        {
            _sprite.transform.DOScale(_startScale, 0.2f).Play();
            _sprite.transform.DORotate(new Vector3(0, 0, 0), 0.2f).Play();
        });
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.tag == "Player" && !_picked)
        {
            // Set before the 0.1 second volume fade so repeated trigger contacts during the fade
            // cannot pick the item twice.
            _picked = true;

            DOTween.To(() => _source.volume, x => _source.volume = x, 0, 0.1f).Play().OnComplete(()=> 
            {
                Pick();
            });

        }
    }

    private void Pick()
    {
        Instantiate(_OnPickedFx, transform.position, Quaternion.identity);
        AudioManager.instance.PlaySound("SFX Bonus");


        _MusicOnPicked.Invoke(_toEnable, _toDisable, _musicActivationDuration);
        _OnPicked.Invoke();
        GameManager._instance.CollectiblePicked();
        gameObject.SetActive(false);
    }
}
