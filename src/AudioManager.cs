/*
 * Plays named sound effects from the AudioSources on this object's children, keeping one instance
 * across scene loads. Each public method finds the child source by GameObject name, and when none
 * matches it logs an error and does nothing.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
            Destroy(gameObject);
    }

    // The sound effects are the AudioSources of the children, named by their GameObjects.
    AudioSource Find(string name)
    {
        foreach (AudioSource source in GetComponentsInChildren<AudioSource>(true))
        {
            if (source.gameObject.name == name)
                return source;
        }
        Debug.LogError("Sound not found: " + name);
        return null;
    }

    public void PlaySound(string name)
    {
        AudioSource source = Find(name);
        if (source == null)
            return;
        // Stopping first restarts the clip from the beginning if it is already playing.
        source.Stop();
        source.Play();
    }

    public void InstantiateSound(string name)
    {
        AudioSource source = Find(name);
        if (source == null)
            return;
        // A clone plays independently, so overlapping copies can sound, and it is destroyed once
        // the clip's length in seconds has passed.
        AudioSource copy = Instantiate(source.gameObject).GetComponent<AudioSource>();
        copy.Play();
        Destroy(copy.gameObject, copy.clip.length);
    }

    public void PlayClip(string name)
    {
        AudioSource source = Find(name);
        if (source == null)
            return;
        // PlayOneShot layers the clip over whatever the source is already playing.
        source.PlayOneShot(source.clip);
    }
}
