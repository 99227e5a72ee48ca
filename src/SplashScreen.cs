/*
 * Plays the boot splash: fades a logo in, loads the UI scene additively while a loading icon
 * spins, fades a team photo in and out, then hides the black backdrop and unloads its own scene. A
 * parallel coroutine polls for any key and, while the splash coroutine is still referenced, stops
 * it and makes sure a UI scene load has been requested. Awake first loads stored preferences and
 * builds the resolution list, so Start can apply the saved resolution.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;

public class SplashScreen : MonoBehaviour {

    [Header("SplashScreen")]
    [SerializeField]
    Graphic[] _humbleLogo;
    [SerializeField]
    Image _selteRiaLogo;
    [SerializeField]
    Image _blackBg;
    IEnumerator _splashCo;
    bool _uiLoadRequested;

    public static bool SplashCompleted;

    [Header("TeamPhoto")]
    [SerializeField]
    Graphic[] _teamPhoto;

    [Header("Loading Animation")]
    [SerializeField]
    Image _loadingIcon;
    [SerializeField]
    Image _loadingIcon_eyes;

    void Awake() {
        PunkPlayerPrefs.LoadPunkPlayerPrefs();
        
        _splashCo = SplashScreenCo();
        StartCoroutine(_splashCo);
        StartCoroutine(SplashScreenCancelCo());

        SplashCompleted = false;

        PauseMenuUI.StoreAvailableResolutions();
    }

    void Start()
    {
        int resIndex = PunkPlayerPrefs.GetInt("Resolution", PauseMenuUI.availResolutions.Length - 1);
        // A stored index can be out of range if the resolution list has changed, for example 5
        // saved with only 4 entries, and it then falls back to the last entry, like the default.
        if (resIndex < 0 || resIndex >= PauseMenuUI.availResolutions.Length) resIndex = PauseMenuUI.availResolutions.Length - 1;
        Screen.SetResolution(PauseMenuUI.availResolutions[resIndex].width, PauseMenuUI.availResolutions[resIndex].height, PunkPlayerPrefs.GetInt("Fullscreen", 1) == 1);
    }

IEnumerator SplashScreenCancelCo() {
        // Ends once _splashCo is nulled, either by a skip or by the splash finishing.
        while (_splashCo != null) {
            yield return null;
            if (Input.anyKeyDown) {
                CancelSplashScreen();
                LoadUI();
            }
        }
    }

    void Update() {
        _loadingIcon.transform.Rotate(Vector3.forward, -Time.deltaTime * 500);
    }

    void CancelSplashScreen() {
        // Skipping neither unloads the splash scene nor writes SeenSplash; only the full sequence
        // does.
        if (_splashCo != null) {
            StopCoroutine(_splashCo);
        }
        _blackBg.gameObject.SetActive(false);
        _splashCo = null;
        SplashCompleted = true;
        MainMenuUI.SelectFirstButton();
    }

    IEnumerator SplashScreenCo() {
        _blackBg.gameObject.SetActive(true);

        yield return GameUI.Fade(true, 0.5f, _selteRiaLogo);
        yield return new WaitForSeconds(1);
        StartCoroutine(GameUI.Fade(true, 1, _loadingIcon));
        StartCoroutine(GameUI.Fade(true, 1, _loadingIcon_eyes));
        string uiScene = "UI";
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(uiScene, LoadSceneMode.Additive);
        // Recorded so that a later skip does not start a second UI scene load.
        _uiLoadRequested = true;
        _loadingIcon.transform.eulerAngles = Vector3.zero;

        // The icon's spin here adds 250 degrees per second to the 500 already applied in Update.
        while (!asyncLoad.isDone) {
            yield return null;
            _loadingIcon.transform.Rotate(Vector3.forward, -Time.deltaTime * 250);
        }
        StartCoroutine(GameUI.Fade(false, 1, _loadingIcon));
        StartCoroutine(GameUI.Fade(false, 1, _loadingIcon_eyes));
        
        yield return GameUI.Fade(false, 1, _selteRiaLogo);
        yield return new WaitForSeconds(0.1f);

        yield return GameUI.Fade(true, 0.5f, _teamPhoto);
        yield return new WaitForSeconds(2);
        yield return GameUI.Fade(false, 0.5f, _teamPhoto);

        yield return new WaitForSeconds(0.1f);
        yield return GameUI.Fade(false, 1, _blackBg);
        _blackBg.gameObject.SetActive(false);

        PunkPlayerPrefs.SetInt("SeenSplash", 1);
        PunkPlayerPrefs.Save();

        // Cleared before unloading so that the cancel poller stops.
        _splashCo = null;
        SplashCompleted = true;
        MainMenuUI.SelectFirstButton();
        UnloadSplash();
    }
    void LoadUI() {
        // A skip before the splash has started loading the UI scene loads it here.
        if (GameUI.Instance == null && !_uiLoadRequested) SceneManager.LoadSceneAsync("UI", LoadSceneMode.Additive);
    }
    static void UnloadSplash() {
        SceneManager.UnloadSceneAsync("SplashScreen");
    }
}
