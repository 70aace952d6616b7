/*
 * Starts the AudioSource on the same object playing as soon as the object awakes.
 */
using UnityEngine;

public class AudioSourceHelper : MonoBehaviour
{
    private AudioSource _source;

    private void Awake()
    {
        _source = GetComponent<AudioSource>();
        _source.Play();
    }
}
