/*
 * Switches a prompt between a controller button icon and a keyboard label, based on
 * ControllerEmoteLookup's active controller type. Each started instance joins a static list and
 * leaves it on destroy. This lets RefreshAll update every live prompt and then the hack cursor
 * visibility after the input device changes. On keyboard, the label can show the key bound to
 * ActionName, read from the player's Rewired maps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ControllerEmote : MonoBehaviour
{
    public Image ControllerIcon;
    public GameObject KeyboardEmote;

    public ControllerEmoteLookup.ControllerButton Button;

    /// <summary>
    /// Simple extra.
    /// </summary>
    public GameObject HideExtraForRam;

    // Bug fix for shift key when pressed on keyboard.
    [Header("Keyboard")]
    [SerializeField]
    private Text _keyboardTextOverride;
    public string ActionName;

    /// <summary>
    /// Shared by all instances. Entries are added in Start, so an object that never started is not
    /// refreshed by RefreshAll.
    /// </summary>
    static List<ControllerEmote> AllEmotes = new List<ControllerEmote>();

    public static void RefreshAll()
    {
        foreach(var emote in AllEmotes)
        {
            emote.RefreshEmote();
        }

        if(InGameUI.Instance != null)
        {
            InGameUI.Instance.SetHackCursorVisible();
        }
    }
    void Start()
    {
        AllEmotes.Add(this);

        RefreshEmote();
    }

    void OnDestroy()
    {
        AllEmotes.Remove(this);
    }

    public void RefreshEmote()
    {
        // The keyboard object is hidden and the icon shown only when ControllerIcon is set. The
        // extra object is shown on controllers and hidden on keyboard.
        if(ControllerEmoteLookup.ActiveControllerType != ControllerEmoteLookup.ControllerType.Keyboard)
        {
            if(ControllerIcon != null)
            {
                ControllerIcon.sprite = ControllerEmoteLookup.Instance.GetSpriteForButton(Button);
                KeyboardEmote.SetActive(false);
                ControllerIcon.gameObject.SetActive(true);
            }

            if(HideExtraForRam != null)
            {
                HideExtraForRam.SetActive(true);
            }
        }
        else
        {
            // Deactivate controller gameobject.
            KeyboardEmote.SetActive(true);
            if(ControllerIcon != null)
                ControllerIcon.gameObject.SetActive(false);

            // Hide RAM.

            if(HideExtraForRam != null)
            {
                HideExtraForRam.SetActive(false);
            }

            if(_keyboardTextOverride != null && !string.IsNullOrEmpty(ActionName))
            {
                // Takes the first element map bound to the action. When none exists, an error is
                // logged and the label reads null.
                var el = ControllerEmoteLookup.Instance.PlayerInput.controllers.maps.GetFirstElementMapWithAction(ActionName, true);

                if(el == null)
                {
                    Debug.LogError("        Element is null " + ActionName);
                    _keyboardTextOverride.text = "null";
                    return;
                }

                string finalStr = el.elementIdentifierName.ToUpper();

                // Any upper-cased key name containing SHIFT is shortened to just SHIFT.
                if(finalStr.Contains("SHIFT"))
                {
                    finalStr = "SHIFT";
                }

                _keyboardTextOverride.text = finalStr;
            }
        }
    }
}
