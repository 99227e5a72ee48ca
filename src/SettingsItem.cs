/*
 * Tracks whether this settings row is selected in the UI event system; PauseMenuUI clears it
 * through OnDeselect when settings close under console navigation.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Rewired;

public class SettingsItem : MonoBehaviour, ISelectHandler, IDeselectHandler
{

    public UnityEvent Decrement;
    public UnityEvent Increment;

    bool _active = false;
    float _stickHeldTimer = 0;
    bool _stickInstantActivate = false;

    public void OnSelect(BaseEventData eventData)
    {
        _active = true;
    }
    public void OnDeselect(BaseEventData eventData)
    {
        _active = false;
    }
}
