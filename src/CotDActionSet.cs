/*
 * Defines the game's input actions on top of InControl's PlayerActionSet and manages their default
 * bindings and persistence. The constructor only creates the named actions and groups the four
 * directional ones into the two-axis Move; defaults are attached separately by
 * CreateDefaultActionSet. LoadActionSet starts from those defaults, sets the listening options
 * used for rebinding, then overlays saved bindings from its argument or, failing that, from
 * GameSettings. SaveActionSet serialises a set and stores it in GameSettings, while
 * ResetActionSetToDefault returns the serialised defaults without storing them.
 */
using InControl;
using UnityEngine;

public class CotDActionSet : PlayerActionSet
{
    public PlayerAction ForceAttack;
    public PlayerAction MoveUp;
    public PlayerAction MoveDown;
    public PlayerAction MoveLeft;
    public PlayerAction MoveRight;
    /// <summary>
    /// Combined axis built from MoveLeft, MoveRight, MoveUp and MoveDown, for reading movement as
    /// one two-dimensional value.
    /// </summary>
    public PlayerTwoAxisAction Move;
    public PlayerAction SimpleAttack;
    public PlayerAction SpecialAttack;
    public PlayerAction SwitchWeapon;
    public PlayerAction Interact;
    public PlayerAction OpenWorldmap;
    public PlayerAction PauseGame;
    public PlayerAction SelectSpecialOne;
    public PlayerAction SelectSpecialTwo;
    public PlayerAction SelectSpecialThree;
    public PlayerAction SelectSpecialFour;
    public PlayerAction SelectPreviousSpecial;
    public PlayerAction SelectNextSpecial;
    public PlayerAction UpgradeMenuPrevious;
    public PlayerAction UpgradeMenuNext;

    public CotDActionSet()
    {
        // These strings name the actions in the data written by Save and read by Load.
        MoveUp = CreatePlayerAction("Move Up");
        MoveDown = CreatePlayerAction("Move Down");
        MoveLeft = CreatePlayerAction("Move Left");
        MoveRight = CreatePlayerAction("Move Right");
        // Must run after the four directional actions are created, since it takes them as
        // arguments.
        Move = CreateTwoAxisPlayerAction(MoveLeft, MoveRight, MoveUp, MoveDown);
        ForceAttack = CreatePlayerAction("Force Attack");
        SimpleAttack = CreatePlayerAction("Simple Attack");
        SpecialAttack = CreatePlayerAction("Special Attack");
        Interact = CreatePlayerAction("Interact");
        SwitchWeapon = CreatePlayerAction("Switch Weapon");
        OpenWorldmap = CreatePlayerAction("Open Worldmap");
        PauseGame = CreatePlayerAction("Pause Game");
        SelectSpecialOne = CreatePlayerAction("Select Special One");
        SelectSpecialTwo = CreatePlayerAction("Select Special Two");
        SelectSpecialThree = CreatePlayerAction("Select Special Three");
        SelectSpecialFour = CreatePlayerAction("Select Special Four");
        SelectPreviousSpecial = CreatePlayerAction("Select Previous Special");
        SelectNextSpecial = CreatePlayerAction("Select Next Special");
        UpgradeMenuPrevious = CreatePlayerAction("Upgrade Menu Previous");
        UpgradeMenuNext = CreatePlayerAction("Upgrade Menu Next");
    }

    private static CotDActionSet CreateDefaultActionSet()
    {
        var actionSet = new CotDActionSet();
        // Most actions get one keyboard or mouse default and one controller default.
        actionSet.ForceAttack.AddDefaultBinding(Key.Shift);
        actionSet.ForceAttack.AddDefaultBinding(InputControlType.None);
        actionSet.SimpleAttack.AddDefaultBinding(Mouse.LeftButton);
        actionSet.SimpleAttack.AddDefaultBinding(InputControlType.Action1);
        actionSet.SpecialAttack.AddDefaultBinding(Mouse.RightButton);
        actionSet.SpecialAttack.AddDefaultBinding(InputControlType.Action2);
        actionSet.Interact.AddDefaultBinding(Mouse.LeftButton);
        actionSet.Interact.AddDefaultBinding(InputControlType.Action4);
        actionSet.SwitchWeapon.AddDefaultBinding(Mouse.NegativeScrollWheel);
        actionSet.SwitchWeapon.AddDefaultBinding(InputControlType.Action3);
        actionSet.OpenWorldmap.AddDefaultBinding(Key.Tab);
        actionSet.OpenWorldmap.AddDefaultBinding(InputControlType.Back);
        actionSet.PauseGame.AddDefaultBinding(Key.Escape);
        actionSet.PauseGame.AddDefaultBinding(InputControlType.Start);
        actionSet.SelectSpecialOne.AddDefaultBinding(Key.Key1);
        actionSet.SelectSpecialOne.AddDefaultBinding(InputControlType.None);
        actionSet.SelectSpecialTwo.AddDefaultBinding(Key.Key2);
        actionSet.SelectSpecialTwo.AddDefaultBinding(InputControlType.None);
        actionSet.SelectSpecialThree.AddDefaultBinding(Key.Key3);
        actionSet.SelectSpecialThree.AddDefaultBinding(InputControlType.None);
        actionSet.SelectSpecialFour.AddDefaultBinding(Key.Key4);
        actionSet.SelectSpecialFour.AddDefaultBinding(InputControlType.None);
        actionSet.SelectPreviousSpecial.AddDefaultBinding(InputControlType.None);
        actionSet.SelectPreviousSpecial.AddDefaultBinding(InputControlType.DPadUp);
        actionSet.SelectNextSpecial.AddDefaultBinding(InputControlType.None);
        actionSet.SelectNextSpecial.AddDefaultBinding(InputControlType.DPadDown);
        actionSet.UpgradeMenuPrevious.AddDefaultBinding(InputControlType.DPadLeft);
        actionSet.UpgradeMenuNext.AddDefaultBinding(InputControlType.DPadRight);
        // Move Up, Move Down and Move Left get only controller stick defaults.
        actionSet.MoveUp.AddDefaultBinding(InputControlType.LeftStickUp);
        actionSet.MoveDown.AddDefaultBinding(InputControlType.LeftStickDown);
        actionSet.MoveLeft.AddDefaultBinding(InputControlType.LeftStickLeft);
        actionSet.MoveRight.AddDefaultBinding(Mouse.LeftButton);
        actionSet.MoveRight.AddDefaultBinding(InputControlType.LeftStickRight);
        return actionSet;
    }

    /// <summary>
    /// An empty bindingsString, the default, falls back to the string stored in GameSettings; with
    /// neither source the defaults stay as they are.
    /// </summary>
    public static CotDActionSet LoadActionSet(string bindingsString = "")
    {
        var actionSet = CreateDefaultActionSet();
        // These options govern listening for new bindings, not the defaults set above.
        actionSet.ListenOptions.AllowDuplicateBindingsPerSet = true;
        actionSet.ListenOptions.IncludeMouseButtons = true;
        actionSet.ListenOptions.MaxAllowedBindings = 2;
        actionSet.ListenOptions.MaxAllowedBindingsPerType = 3;

        if (!string.IsNullOrEmpty(bindingsString))
        {
            // Saved data is applied over the defaults just created.
            actionSet.Load(bindingsString);
        }
        else if (Singleton<GameSettings>.Instance != null &&
            !string.IsNullOrEmpty(Singleton<GameSettings>.Instance.KeyBindingsData))
        {
            actionSet.Load(Singleton<GameSettings>.Instance.KeyBindingsData);
        }

        return actionSet;
    }

    public static string SaveActionSet(CotDActionSet actionSet)
    {
        // A null set yields an empty string and leaves GameSettings untouched.
        if (actionSet == null)
        {
            return string.Empty;
        }
        var dataString = actionSet.Save();

        // Without a GameSettings instance the string is still returned but not persisted.
        if (Singleton<GameSettings>.Instance != null)
        {
            Singleton<GameSettings>.Instance.KeyBindingsData = dataString;
            Singleton<GameSettings>.Instance.SaveCurrentSettings();
        }

        return dataString;
    }

    /// <summary>
    /// Builds a fresh default set and returns its serialised form; GameSettings is not changed
    /// here, so callers store or load the result themselves.
    /// </summary>
    public static string ResetActionSetToDefault()
    {
        var actionSet = CreateDefaultActionSet();
        return actionSet.Save();
    }
}
