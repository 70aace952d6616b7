/*
 * Scrolls the level list so the chosen entry sits at _shownPosition. MoveLevels refreshes every
 * entry's records, tweens the container and selects the chosen button. IncrementLevelID clamps the
 * step to the list, and HideLevels returns the container to the position recorded in Awake.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelContainer : MonoBehaviour
{
    public static LevelContainer _instance;

    public List<LevelUI> _levels;//Children of this transform
    public int _levelID;
    public Vector3 _shownPosition;//Local position where the chosen level stands

    private Vector3 _hiddenPosition;

    private void Awake()
    {
        if (_instance == null)
            _instance = this;
        _hiddenPosition = transform.localPosition;
    }

    public void MoveLevels()
    {
        foreach (LevelUI level in _levels)
        {
            level.ShowRecords();
        }
        LevelUI chosen = _levels[_levelID];
        // With _shownPosition zero, level 2 at local y -5 sends the container to y 5.
        transform.DOLocalMove(_shownPosition - chosen.transform.localPosition, 0.2f).Play();
        EventSystem.current.SetSelectedGameObject(chosen._button.gameObject);
    }

    public void HideLevels()
    {
        transform.DOLocalMove(_hiddenPosition, 0.2f).Play();
    }

    public void IncrementLevelID(int increment)
    {
        _levelID = Mathf.Clamp(_levelID + increment, 0, _levels.Count - 1);
        MoveLevels();
    }
}
