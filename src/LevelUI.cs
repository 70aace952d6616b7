/*
 * Fills one level-selection entry from the saved player data in GameHandler, indexed by _levelID.
 * It does nothing when no GameHandler exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUI : MonoBehaviour
{
    public int _levelID;
    public string _sceneToLoad;
    public Button _button;

    public GameObject _completed;
    public Text _bestTime;
    public Text _lowestDeaths;
    public Text _collectibles;
    public Text _bestScore;

    public void ShowRecords()
    {
        if (!GameHandler._instance)
            return;
        GameHandler.PlayerData data = GameHandler._instance._playerData;
        // An uncompleted level shows "-" for time, deaths and score. The collectible count is
        // always shown against the level's total, for example 0/1.
        bool completed = data.levelCompletion[_levelID];
        _completed.SetActive(completed);
        _bestTime.text = completed ? data.levelBestTime[_levelID].ToTimerString(20) : "-";
        _lowestDeaths.text = completed ? "x " + data.levelLowestDeaths[_levelID] : "-";
        _collectibles.text = data.levelCollectibles[_levelID] + "/" + GameHandler._instance._levelProperties[_levelID]._collectiblesCount;
        _bestScore.text = completed ? data.levelBestScore[_levelID].ToString() : "-";
    }
}
