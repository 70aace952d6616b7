/*
 * Holds the game's InControl action sets in one object kept across scenes: PlayerActions for
 * movement and jump, and OtherActions for pause, cancel and restart. Start builds the default
 * bindings, then applies any custom bindings saved as a string in GameHandler's PlayerData. Only
 * PlayerActions is saved and loaded, so OtherActions always uses its defaults. A coroutine also
 * vibrates the active device for a real-time duration.
 */
using System.Collections;
using System.Collections.Generic;
using InControl;
using UnityEngine;

public class InputsManager : MonoBehaviour
{
    public static InputsManager _instance;

    public PlayerActions _Actions;
    public OtherActions _OtherActions;

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            // Duplicates are deactivated instead of destroyed, so their Start never runs.
            gameObject.SetActive(false);
            return;
        }
        else
            _instance = this;

        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // The actions must exist before LoadBindings calls Load on _Actions.
        InitializeActions();
        if (GameHandler._instance)
            LoadBindings();
    }

    [ContextMenu("InitializeActions")]
    void InitializeActions()
    {
        _Actions = new PlayerActions();

        // Left and Right make up the Move axis built in PlayerActions, so these bindings drive
        // Move as well.
        _Actions.Left.AddDefaultBinding(Key.LeftArrow);
        _Actions.Left.AddDefaultBinding(Key.A);
        _Actions.Left.AddDefaultBinding(InputControlType.DPadLeft);
        _Actions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
        _Actions.Left.AddDefaultBinding(InputControlType.RightStickLeft);

        _Actions.Right.AddDefaultBinding(Key.RightArrow);
        _Actions.Right.AddDefaultBinding(Key.D);
        _Actions.Right.AddDefaultBinding(InputControlType.DPadRight);
        _Actions.Right.AddDefaultBinding(InputControlType.LeftStickRight);
        _Actions.Right.AddDefaultBinding(InputControlType.RightStickRight);

        _Actions.Jump.AddDefaultBinding(InputControlType.Action1);
        _Actions.Jump.AddDefaultBinding(Key.Space);
        _Actions.Jump.AddDefaultBinding(InputControlType.LeftTrigger);
        _Actions.Jump.AddDefaultBinding(InputControlType.RightTrigger);
        _Actions.Jump.AddDefaultBinding(InputControlType.LeftBumper);
        _Actions.Jump.AddDefaultBinding(InputControlType.RightBumper);

        _OtherActions = new OtherActions();

        _OtherActions.Pause.AddDefaultBinding(InputControlType.Start);
        _OtherActions.Pause.AddDefaultBinding(Key.Escape);

        _OtherActions.Cancel.AddDefaultBinding(InputControlType.Action2);

        _OtherActions.Restart.AddDefaultBinding(Key.R);
        _OtherActions.Restart.AddDefaultBinding(InputControlType.Action4);
    }

    public void LoadBindings()
    {
        // CreateFile stores an empty string, which here means no custom bindings.
        if (GameHandler._instance._playerData.bindings != string.Empty)
        {
            _Actions.Load(GameHandler._instance._playerData.bindings);
            print("Bindings Loaded");
        }
    }

    public void SaveBindings()
    {
        GameHandler._instance._playerData.bindings = _Actions.Save();
        GameHandler._instance.Save();
    }

    public void Rebind(PlayerAction pAction)
    {
        // Listens for a new input to replace the binding at index 1, so this throws if the action
        // has fewer than two bindings.
        pAction.ListenForBindingReplacing(pAction.Bindings[1]);
    }

    public IEnumerator Vibrate(float intensity, float duration)
    {
        InputManager.ActiveDevice.Vibrate(intensity);

        // Real-time waiting lets the vibration stop on time even while the game is paused with
        // timeScale 0.
        yield return new WaitForSecondsRealtime(duration);

        InputManager.ActiveDevice.StopVibration();
    }
}
