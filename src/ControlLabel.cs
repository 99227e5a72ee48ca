using UnityEngine;
using UnityEngine.UI;

public class ControlLabel : MonoBehaviour
{
    [Header("Text")]
    public string Key;
    public string ControlText;

    [Header("Label")]

    public Text KeyLabel;
    public Text ControlTextLabel;

    [Header("Visual")]
    public Image KeyBGImage;
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    public void Init(string key = null, string control = null)
    {
        // Both values must be given to override the inspector text; otherwise the serialized
        // values are shown.
        if (key != null && control != null)
        {
            Key = key;
            ControlText = control;
        }

        KeyLabel.text = Key;
        ControlTextLabel.text = ControlText;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
