/*
 * Defines the movement action set: Left, Right and Jump, plus a Move axis that combines Left and
 * Right, and sets how rebinding listens for input.
 */
using InControl;

public class PlayerActions : PlayerActionSet
{
    public PlayerAction Left;
    public PlayerAction Right;
    public PlayerAction Jump;
    public PlayerOneAxisAction Move;

    public PlayerActions()
    {
        Left = CreatePlayerAction("Left");
        Right = CreatePlayerAction("Right");
        Jump = CreatePlayerAction("Jump");

        // Left drives the negative side of Move and Right the positive side.
        Move = CreateOneAxisPlayerAction(Left, Right);

        // Rebinding leaves out controllers, unknown controllers and nonstandard controls.
        ListenOptions.IncludeControllers = false;
        ListenOptions.IncludeUnknownControllers = false;
        ListenOptions.IncludeNonStandardControls = false;

        // Pressing Escape while listening stops the rebind and rejects that binding; any other
        // binding found is accepted.
        ListenOptions.OnBindingFound = (action, binding) =>
        {
            if (binding == new KeyBindingSource(Key.Escape))
            {
                action.StopListeningForBinding();
                return false;
            }

            return true;
        };
    }
}
