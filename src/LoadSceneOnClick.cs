/*
 * Loads the scene named sceneToLoad on a left mouse click, but only once the delay countdown has
 * run out.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnClick : MonoBehaviour
{
    public float delay;
    public string sceneToLoad = "TUTORIAL";
    private void Update()
    {
        // Counts down by frame time and stops at zero, so with delay 2 any click in the first two
        // seconds is ignored.
        delay = Mathf.Max(delay - Time.deltaTime, 0f);

        if (Input.GetMouseButtonDown(0) && delay <= 0f)
        {
            SceneManager.LoadScene(sceneToLoad);
        }
    }
}
