/*
 * Shows a picture gallery one sprite at a time, cycled by tab or direction buttons or by the
 * horizontal stick. A stored "GalleryUnlocked" flag, which GameOverUI sets, decides whether it
 * opens. While the gallery is locked, OpenGallery only reselects the gallery button one frame
 * later. Input is read every frame from ControllerEmoteLookup.Instance.PlayerInput, so that
 * singleton must already exist.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GalleryUI : MonoBehaviour
{
    /// <summary>
    /// Any non-zero stored value counts as unlocked; a missing key reads as 0, which means locked.
    /// </summary>
    public static bool HasUnlockedGallery { get { return PunkPlayerPrefs.GetInt("GalleryUnlocked", 0) != 0; } }

    [SerializeField] Sprite[] _gallerySprites;
    [SerializeField] Image _galleryImage;
    int _currentGalleryIndex;
    [SerializeField] Text _galleryCounterText;

    public static int GalleryUnlockLevel;

    public void OpenGallery()
    {
        if (!HasUnlockedGallery)
        {
            // The gallery object is only activated further down, and Unity cannot start a
            // coroutine on an inactive object.
            GameUI.Instance.StartCoroutine(SelectGalleryDelayed());
            return;
        }

        MainMenuUI.SetMenuButtonsInteractable(false);
        gameObject.SetActive(true);
        _currentGalleryIndex = 0;
        // A step of 0 from index 0 just draws the first image and its counter.
        IncrementGalleryImage(0);
    }

    IEnumerator SelectGalleryDelayed()
    {
        yield return null;
        MainMenuUI.SelectGalleryButton();
    }

    public void CloseGallery()
    {
        gameObject.SetActive(false);
        MainMenuUI.SelectGalleryButton();
    }

    void Update()
    {
        if (ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("Cancel"))
        {
            CloseGallery();
        }

        // Buttons step once per press; the stick steps only after it has returned to centre, which
        // _ignoreStick tracks.
        if (ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("TabLeft")
            || ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("Left")
                || !_ignoreStick && ControllerEmoteLookup.Instance.PlayerInput.GetAxis("UIHorizontal") < -0.5f)
        {
            IncrementGalleryImage(-1);
            _ignoreStick = true;
        }

        if (ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("TabRight")
            || ControllerEmoteLookup.Instance.PlayerInput.GetButtonDown("Right")
                || !_ignoreStick && ControllerEmoteLookup.Instance.PlayerInput.GetAxis("UIHorizontal") > 0.5f)
        {
            IncrementGalleryImage(1);
            _ignoreStick = true;
        }

        // Between 0.2 and 0.5 the stick neither steps nor re-arms.
        if (Mathf.Abs(ControllerEmoteLookup.Instance.PlayerInput.GetAxis("UIHorizontal")) < 0.2f)
        {
            _ignoreStick = false;
        }
    }

    bool _ignoreStick;
    
    /// <summary>
    /// Wraps in both directions: with 5 sprites, index 0 plus -1 becomes 4 and the counter reads
    /// "5/5", and index 4 plus 1 becomes 0.
    /// </summary>
    public void IncrementGalleryImage(int inc)
    {
        _currentGalleryIndex += inc;
        if (_currentGalleryIndex < 0)
        {
            _currentGalleryIndex = _gallerySprites.Length - 1;
        }
        else if (_currentGalleryIndex >= _gallerySprites.Length)
        {
            _currentGalleryIndex = 0;
        }
        
        _galleryCounterText.text = string.Format("{0}/{1}", _currentGalleryIndex + 1, _gallerySprites.Length);
        _galleryImage.sprite = _gallerySprites[_currentGalleryIndex];
    }
}
