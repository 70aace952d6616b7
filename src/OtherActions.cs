/*
 * Defines the non-movement action set, with Pause, Cancel and Restart created by name;
 * InputsManager adds their default bindings.
 */
using InControl;

public class OtherActions : PlayerActionSet
{
    public PlayerAction Pause;
    public PlayerAction Cancel;
    public PlayerAction Restart;

    public OtherActions()
    {
        Pause = CreatePlayerAction("Pause");
        Cancel = CreatePlayerAction("Cancel");
        Restart = CreatePlayerAction("Restart");
    }
}
