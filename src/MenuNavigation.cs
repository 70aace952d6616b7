/*
 * Moves keyboard or pad selection to the first control of each menu, and lets the cancel input
 * press the shared Back button. Neon beat activation is switched through the static neon
 * OnPointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuNavigation : MonoBehaviour
{
    public static MenuNavigation _instance;

    public GameObject _startButton;
    public GameObject _mainMenuButton;
    public GameObject _levelSelectionButton;
    public GameObject _settingsButton;
    public GameObject _creditsButton;

    private bool _backArmed;

    private void Awake()
    {
        if (_instance == null)
            _instance = this;
    }

    private void Update()
    {
        // Back fires only after SetBack has armed it for a menu state other than Main, and only
        // while that button exists and is interactable.
        if (_backArmed && OnPointer._back && OnPointer._back._interactable && InputsManager._instance._OtherActions.Cancel.WasPressed)
            OnPointer._back.Back();
    }

    void Select(GameObject button)
    {
        EventSystem.current.SetSelectedGameObject(button);
    }

    public void StartNav()
    {
        Select(_startButton);
    }

    public void MainMenuNav()
    {
        Select(_mainMenuButton);
    }

    public void LevelSelectionNav()
    {
        Select(_levelSelectionButton);
    }

    public void SettingsNav()
    {
        Select(_settingsButton);
    }

    public void CreditsNav()
    {
        Select(_creditsButton);
    }

    public void SetNeonBeat(bool state)
    {
        if (OnPointer._neon)
            OnPointer._neon._activated = state;
    }

    public void SetBack()
    {
        // Only this method changes _backArmed, so the value from its last call holds until it is
        // called again.
        _backArmed = OnPointer._menuState != OnPointer.MenuState.Main;
    }
}
