/*
 * Keeps a rolling GIF capture running through the Moments Recorder on the same GameObject. It
 * saves a clip when G is pressed while the game is not paused, no save is running and GifLength is
 * nonzero. The recorder's callbacks set m_IsSaving, m_Progress and m_saveComplete, and Update
 * reads them each frame to drive the GameUI progress display and its completion step. A finished
 * save calls Record again so capture restarts.
 */
using Moments;
using UnityEngine;

public class Record : MonoBehaviour
{
    private Recorder m_Recorder;
    private float m_Progress;
    private bool m_IsSaving;
    private bool m_saveComplete;
    private string m_LastFile = "";
    public static Record Instance;

    public bool IsSaving => m_IsSaving;

    public void ResumeRecording()
    {
        m_Recorder.Record();
    }
    
    public void EnableRecorder(bool enable)
    {
        m_Recorder.enabled = enable;
    }

    void Awake()
    {
        // A later copy destroys only this component, so its GameObject stays and the first
        // Instance is kept.
        if (Instance != null)
        {
            Destroy(this);
        }
        else
        {
            Instance = this;  
        }
    }

    void Start()
    {
        m_Recorder = GetComponent<Recorder>();
        // Needs m_Recorder assigned first and PauseMenuUI.Instance already present, since Setup
        // reads GifLength from it.
        InitialiaseRecorder();

        m_Recorder.Record();
        m_Recorder.OnPreProcessingDone = OnProcessingDone;
        m_Recorder.OnFileSaveProgress = OnFileSaveProgress;
        m_Recorder.OnFileSaved = OnFileSaved;
    }

    void OnProcessingDone()
    {
        m_IsSaving = true;
    }

    void OnFileSaveProgress(int id, float percent)
    {
        m_Progress = percent;
    }

    void OnFileSaved(int id, string filepath)
    {
        m_LastFile = filepath;
        m_IsSaving = false;
        m_saveComplete = true;
        m_Recorder.Record();
    }

    void OnDestroy()
    {
    }

    void Update()
    {
        if (!PauseMenuUI.Instance.Paused)
        {
            if (!m_IsSaving && Input.GetKeyDown(KeyCode.G))
            {
                if (PauseMenuUI.Instance.GifLength == 0)
                {
                    return;
                }
                
                GameUI.Instance.EnableGifUI(true);
                m_Recorder.Save();
            
                m_Progress = 0;
                m_saveComplete = false;
            }    
        }
        
        
        // Progress above 0.95 counts as finished: at 0.96 the else branch completes the UI and
        // resets progress to 0.
        if (m_IsSaving && m_Progress <= 0.95f)
        {
            GameUI.Instance.UpdateGifProgress(m_Progress);
        }
        else
        {
            if (m_Progress > 0.95f || m_saveComplete)
            {
                GameUI.Instance.CompleteGifSaving();
                // Clearing the flag and the progress stops a finished save from completing the UI
                // again on later frames.
                m_saveComplete = false;
                m_Progress = 0;
            } 
        }
        
    }

    public void OpenGifFolder()
    {
        Application.OpenURL("file://" + m_Recorder.SaveFolder);
    }

    public void InitialiaseRecorder()
    {
        Debug.Log("INIT RECORDER");
        m_Recorder.Setup(true, 500, 360, 15, PauseMenuUI.Instance.GifLength, 0, 15);
        // A GifLength of 0 leaves the component disabled, matching the early return in Update that
        // blocks saving.
        m_Recorder.enabled = PauseMenuUI.Instance.GifLength != 0;
    }
}
