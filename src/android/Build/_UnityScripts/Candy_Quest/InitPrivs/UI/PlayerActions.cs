/*
 * Defines the game's input actions on an InControl PlayerActionSet. The constructor registers each
 * action by name and combines the four direction actions into the Move two-axis action.
 * CreateWithDefaultBindings then attaches keyboard, mouse and controller defaults and sets the
 * rebinding listen options. DialogueSystem reads Confirm, UseItem, PrevSlot, NextSlot and
 * NextRightMenu for gamepad answer selection.
 */
using InControl;

public class PlayerActions : PlayerActionSet
{
	public PlayerAction Left;

	public PlayerAction Right;

	public PlayerAction Up;

	public PlayerAction Down;

	public PlayerTwoAxisAction Move;

	public PlayerAction Confirm;

	public PlayerAction Cancel;

	public PlayerAction NextSlot;

	public PlayerAction PrevSlot;

	public PlayerAction UseItem;

	public PlayerAction NextRightMenu;

	/// <summary>
	/// An alias: it returns the same NextRightMenu action, not a separate one with its own
	/// bindings.
	/// </summary>
	public PlayerAction NextPage => NextRightMenu;

	public PlayerAction Attack_Spd;

	public PlayerAction Attack_Str;

	public PlayerAction Attack_Spec;

	public PlayerAction Run;

	public PlayerAction Pause;

	public PlayerAction Inventory;

	public PlayerAction GetTarget;

	public PlayerAction Roll;

	public bool isBind;

	public PlayerActions()
	{
		Confirm = CreatePlayerAction("Confirm");
		Cancel = CreatePlayerAction("Cancel");
		NextSlot = CreatePlayerAction("NextSlot");
		PrevSlot = CreatePlayerAction("PrevSlot");
		UseItem = CreatePlayerAction("UseItem");
		NextRightMenu = CreatePlayerAction("NextRightMenu");
		Attack_Spd = CreatePlayerAction("Attack_Spd");
		Attack_Str = CreatePlayerAction("Attack_Str");
		Attack_Spec = CreatePlayerAction("Attack_Spec");
		Run = CreatePlayerAction("Run");
		Pause = CreatePlayerAction("Pause");
		Inventory = CreatePlayerAction("Inventory");
		GetTarget = CreatePlayerAction("GetTarget");
		Roll = CreatePlayerAction("Roll");
		Left = CreatePlayerAction("Move Left");
		Right = CreatePlayerAction("Move Right");
		Up = CreatePlayerAction("Move Up");
		Down = CreatePlayerAction("Move Down");
		// The arguments are negative X, positive X, negative Y and positive Y, so Left/Right form
		// the x axis and Down/Up the y axis.
		Move = CreateTwoAxisPlayerAction(Left, Right, Down, Up);
	}

	public static PlayerActions CreateWithDefaultBindings()
	{
		PlayerActions playerActions = new PlayerActions();
		playerActions.Up.AddDefaultBinding(Key.W);
		playerActions.Right.AddDefaultBinding(Key.D);
		playerActions.Down.AddDefaultBinding(Key.S);
		playerActions.Left.AddDefaultBinding(Key.A);
		// Each attack gets a mouse button, a face button and a bumper or trigger; Attack_Spec gets
		// both triggers.
		playerActions.Attack_Spd.AddDefaultBinding(Mouse.LeftButton);
		playerActions.Attack_Spd.AddDefaultBinding(InputControlType.Action3);
		playerActions.Attack_Str.AddDefaultBinding(Mouse.RightButton);
		playerActions.Attack_Str.AddDefaultBinding(InputControlType.Action2);
		playerActions.Attack_Spec.AddDefaultBinding(Mouse.MiddleButton);
		playerActions.Attack_Spec.AddDefaultBinding(InputControlType.Action4);
		playerActions.Attack_Spd.AddDefaultBinding(InputControlType.LeftBumper);
		playerActions.Attack_Str.AddDefaultBinding(InputControlType.RightBumper);
		playerActions.Attack_Spec.AddDefaultBinding(InputControlType.LeftTrigger);
		playerActions.Attack_Spec.AddDefaultBinding(InputControlType.RightTrigger);
		playerActions.Confirm.AddDefaultBinding(Key.E);
		playerActions.Confirm.AddDefaultBinding(InputControlType.Action1);
		playerActions.Roll.AddDefaultBinding(Key.Space);
		// Action1 is bound to both Confirm and Roll, and Escape to both Cancel and Pause, so one
		// press triggers both actions of each pair.
		playerActions.Roll.AddDefaultBinding(InputControlType.Action1);
		playerActions.Cancel.AddDefaultBinding(Key.Escape);
		playerActions.Cancel.AddDefaultBinding(InputControlType.Action2);
		playerActions.NextSlot.AddDefaultBinding(Key.RightArrow);
		playerActions.NextSlot.AddDefaultBinding(InputControlType.DPadRight);
		playerActions.PrevSlot.AddDefaultBinding(Key.LeftArrow);
		playerActions.PrevSlot.AddDefaultBinding(InputControlType.DPadLeft);
		// UseItem has only a gamepad binding, D-pad up; DialogueSystem treats it like PrevSlot to
		// move the answer selection back.
		playerActions.UseItem.AddDefaultBinding(InputControlType.DPadUp);
		playerActions.NextRightMenu.AddDefaultBinding(Key.Z);
		playerActions.NextRightMenu.AddDefaultBinding(InputControlType.DPadDown);
		playerActions.Run.AddDefaultBinding(Key.LeftShift);
		playerActions.Run.AddDefaultBinding(InputControlType.LeftStickButton);
		playerActions.Pause.AddDefaultBinding(Key.Escape);
		playerActions.Pause.AddDefaultBinding(InputControlType.Start);
		playerActions.Pause.AddDefaultBinding(InputControlType.Options);
		playerActions.Inventory.AddDefaultBinding(Key.Tab);
		playerActions.Inventory.AddDefaultBinding(InputControlType.Back);
		playerActions.Inventory.AddDefaultBinding(InputControlType.TouchPadButton);
		playerActions.GetTarget.AddDefaultBinding(Key.F);
		playerActions.GetTarget.AddDefaultBinding(InputControlType.RightStickButton);
		// The left stick directions are added on top of the WASD keys, so Move reads both.
		playerActions.Left.AddDefaultBinding(InputControlType.LeftStickLeft);
		playerActions.Right.AddDefaultBinding(InputControlType.LeftStickRight);
		playerActions.Up.AddDefaultBinding(InputControlType.LeftStickUp);
		playerActions.Down.AddDefaultBinding(InputControlType.LeftStickDown);
		playerActions.ListenOptions.IncludeUnknownControllers = true;
		// Allows up to 4 bindings per action when rebinding, and a newly set binding is removed
		// from any other action in the set that had it.
		playerActions.ListenOptions.MaxAllowedBindings = 4u;
		playerActions.ListenOptions.UnsetDuplicateBindingsOnSet = true;
		playerActions.ListenOptions.OnBindingFound = (PlayerAction action, BindingSource binding) =>
		{
			// Pressing Escape while listening stops the listen, and returning false rejects it, so
			// Escape is never recorded as a new binding.
			if (binding == new KeyBindingSource(Key.Escape))
			{
				action.StopListeningForBinding();
				return false;
			}
			return true;
		};
		return playerActions;
	}
}
