/*
 * Shows and watches the second binding of the Left, Right or Jump action chosen by _bind. Rebind
 * asks InputsManager to listen for a new binding, and the background turns white while it listens.
 * Once the binding differs from the one shown, the label is updated and the bindings are saved.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;

public class Rebinder : MonoBehaviour
{
	public Bind _bind;
	public enum Bind
	{
		Left,
		Right,
		Jump
	}

	private BindingSource _key;
	private PlayerAction _action;

	public Image _background;

	public Text _keyText;

	private void Start()
	{
		_action = GetActionType();

		_key = _action.Bindings[1];
		_keyText.text = _key.Name;

	}

	private void Update()
	{
		if (_action.IsListeningForBinding)
		{
			_background.color = Color.white;
		}
		else
		{
			_background.color = Color.black;

			if(_key != _action.Bindings[1])
			{
				_key = _action.Bindings[1];
				_keyText.text = _key.Name;
				InputsManager._instance.SaveBindings();
			}
		}
	}

	public void Rebind()
	{
		_action = GetActionType();
		InputsManager._instance.Rebind(_action);

	}

	private PlayerAction GetActionType()
	{
		if (_bind == Bind.Left)
		{
			return InputsManager._instance._Actions.Left;
		}
		if (_bind == Bind.Right)
		{
			return InputsManager._instance._Actions.Right;
		}
		if (_bind == Bind.Jump)
		{
			return InputsManager._instance._Actions.Jump;
		}

		return null;
	}

}
