/*
 * Detects which controller family player 0 is using and maps logical button names to the prompt
 * sprites for that family. Awake makes the first instance the shared Instance and deactivates any
 * later copy. Start subscribes to Rewired's connect and disconnect events and runs detection once.
 * Each event re-runs detection, refreshes the on-screen emotes and re-shows the movement tutorial.
 * Other scripts read Instance.PlayerInput, which stays null until Start has run.
 */
using System;
using Rewired;
using UnityEngine;

public class ControllerEmoteLookup : MonoBehaviour
{
    /// <summary>
    /// Logical button slots; every value except LeftStick has a sprite array with one entry per
    /// controller type.
    /// </summary>
    public enum ControllerButton
    {
        ActionBottom1,
        ActionBottom2,
        ActionTop1,
        ActionTop2,
        LeftShoulder1,
        LeftShoulder2,
        RightShoulder1,
        RightShoulder2,
        Center1,
        Center2,
        LeftStickButton,
        LeftStick,
    }

    /// <summary>
    /// GetSpriteForButton casts this value to an array index, so the sprite arrays must hold
    /// entries in this order: Xbox 0, PS4 1, Switch 2, Keyboard 3.
    /// </summary>
    public enum ControllerType
    {
        Xbox,
        PS4,
        Switch,
        Keyboard,
    }
    public Sprite[] ActionBottom1;
    public Sprite[] ActionBottom2;
    public Sprite[] ActionTop1;
    public Sprite[] ActionTop2;
    public Sprite[] LeftShoulder1;
    public Sprite[] LeftShoulder2;
    public Sprite[] RightShoulder1;
    public Sprite[] RightShoulder2;
    public Sprite[] Center1;
    public Sprite[] Center2;
    public Sprite[] LeftStickButton;
    /// <summary>
    /// A single sprite, used for every controller type.
    /// </summary>
    public Sprite LeftStick;

    /// <summary>
    /// Set by the first Awake; OnDestroy clears it only when the owning instance is destroyed.
    /// </summary>
    public static ControllerEmoteLookup Instance;

    #region lifetime
    void Awake()
    {
        if (Instance != null)
        {
            gameObject.SetActive(false);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// Rewired player 0, assigned on each detection.
    /// </summary>
    public Rewired.Player PlayerInput { get; private set; }

    void Start()
    {
        // Both events share one handler, so either a connection or a disconnection triggers a full
        // re-detection.
        ReInput.ControllerConnectedEvent += ControllerChanged;
        ReInput.ControllerDisconnectedEvent += ControllerChanged;
        InitialiseController();
    }

    void OnDestroy()
    {
        // A duplicate that deactivated itself in Awake must not clear the reference held by the
        // real instance.
        if (Instance == this)
        {
            Instance = null;
        }
        ReInput.ControllerConnectedEvent -= ControllerChanged;
        ReInput.ControllerDisconnectedEvent -= ControllerChanged;
    }
    #endregion

    #region controller input

    /// <summary>
    /// Static, so callers can read it without Instance; it keeps the last detected value.
    /// </summary>
    public static ControllerType ActiveControllerType { get; private set; }

    void ControllerChanged(ControllerStatusChangedEventArgs args)
    {
        InitialiseController();
        // Detection runs first so that the refreshed emotes read the new type.
        ControllerEmote.RefreshAll();
        if (InGameUI.Instance)
        {
            InGameUI.Instance.MovementTutorial();
        }
    }

    void InitialiseController()
    {
        PlayerInput = ReInput.players.GetPlayer(0);
        // Only the first joystick assigned to player 0 is checked.
        var controller = PlayerInput.controllers.GetController(Rewired.ControllerType.Joystick, 0);
        // With no joystick the Keyboard sprites are used; otherwise the name is matched by
        // substring: "Sony" gives PS4, "Nintendo" gives Switch, and any other name gives Xbox.
        if (controller == null)
        {
            ActiveControllerType = ControllerType.Keyboard;
        }
        else if (controller.name.Contains("Sony"))
        {
            ActiveControllerType = ControllerType.PS4;
        }
        else if (controller.name.Contains("Nintendo"))
        {
            ActiveControllerType = ControllerType.Switch;
        }
        else
        {
            ActiveControllerType = ControllerType.Xbox;
        }
        if (controller != null)
        {
            Debug.Log("Controller name " + controller.name);
        }

        Debug.Log("Controller is " + ActiveControllerType);
        // Reloads player 0's default joystick maps on every detection.
        PlayerInput.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Joystick);
    }
    #endregion
    /// <summary>
    /// For example, with PS4 active the index is 1, so ActionTop1 returns ActionTop1[1]. An array
    /// with fewer than four entries throws on the higher types.
    /// </summary>
    public Sprite GetSpriteForButton(ControllerButton button)
    {
        int index = (int)ActiveControllerType;
        switch (button)
        {
            case ControllerButton.ActionBottom1:
                return ActionBottom1[index];
            case ControllerButton.ActionBottom2:
                return ActionBottom2[index];
            case ControllerButton.ActionTop1:
                return ActionTop1[index];
            case ControllerButton.ActionTop2:
                return ActionTop2[index];
            case ControllerButton.LeftShoulder1:
                return LeftShoulder1[index];
            case ControllerButton.LeftShoulder2:
                return LeftShoulder2[index];
            case ControllerButton.RightShoulder1:
                return RightShoulder1[index];
            case ControllerButton.RightShoulder2:
                return RightShoulder2[index];
            case ControllerButton.Center1:
                return Center1[index];
            case ControllerButton.Center2:
                return Center2[index];
            case ControllerButton.LeftStickButton:
                return LeftStickButton[index];
            case ControllerButton.LeftStick:
                return LeftStick;
            default:
                // Reached only for a value outside the enum.
                throw new ArgumentOutOfRangeException("button", button, null);
        }
    }
}
