/*
 * Holds the end-of-level summary texts. SetUI fills them from the run's values and the current
 * level's properties. Display reveals the content hidden in Awake and selects the first button, so
 * keyboard or pad navigation starts there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelRecap : MonoBehaviour
{
    public Text _levelName;
    public Text _collectibles;
    public Text _time;
    public Text _deaths;
    public Text _score;

    public GameObject _content;
    public GameObject _firstButton;

    private void Awake()
    {
        _content.SetActive(false);
    }

    public void SetUI(int levelID, int collectibleCount, float time, int deathCount, int totalScore)
    {
        // ID 0 uses the tutorial title, and any other ID uses the level title followed by the
        // number, so ID 2 ends in " 2".
        string level = levelID == 0 ? Translation.General.TUTORIAL.VALUE(true) : Translation.General.LEVEL.VALUE(true) + " " + levelID;
        _levelName.text = level + " " + Translation.General.COMPLETE.VALUE(true);
        _collectibles.text = collectibleCount + "/" + GameManager._instance._levelProperties._collectiblesCount;
        _time.text = time.ToTimerString();
        _deaths.text = "x " + deathCount;
        _score.text = totalScore.ToString();
    }

    public void Display()
    {
        _content.SetActive(true);
        EventSystem.current.SetSelectedGameObject(_firstButton);
    }
}
