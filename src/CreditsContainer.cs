/*
 * Slides one credit entry open at a time. Start records each entry's local position. SetPositions
 * then tweens the clicked entry to its first target position, tweens every other entry back to its
 * recorded spot, and shows each entry's _toActive objects only for the opened one.
 */
using DG.Tweening;
using UnityEngine;

public class CreditsContainer : MonoBehaviour
{
    public static CreditsContainer _instance;

    public OnPointer[] _credits;

    private Vector3[] _startLocalPositions;

    private void Awake()
    {
        if (_instance == null)
            _instance = this;
    }

    private void Start()
    {
        _startLocalPositions = new Vector3[_credits.Length];
        for (int i = 0; i < _credits.Length; i++)
        {
            _startLocalPositions[i] = _credits[i].transform.localPosition;
        }
    }

    public void SetPositions(OnPointer clicked)
    {
        for (int i = 0; i < _credits.Length; i++)
        {
            OnPointer credit = _credits[i];
            bool open = credit == clicked;
            if (open)
                credit.transform.DOMove(credit._positions[0].position, 0.2f).Play();
            else
                credit.transform.DOLocalMove(_startLocalPositions[i], 0.2f).Play();
            foreach (GameObject toActive in credit._toActive)
            {
                toActive.SetActive(open);
            }
        }
    }
}
