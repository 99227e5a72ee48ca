/*
 * Offers two Inspector context-menu commands, Prepare For Baking and Post Baking, which pass true
 * and false respectively to SetBakedEnabled.
 */
using UnityEngine;

public class LightBakingSwitch : MonoBehaviour
{
    public Material[] Mats;
    public GameObject[] BakedOnly;
    public GameObject[] GameplayOnly;

    [ContextMenu("Prepare For Baking")]
    void PrepareForBaking()
    {
        SetBakedEnabled(true);
    }

    [ContextMenu("Post Baking")]
    void PostBaking()
    {
        SetBakedEnabled(false);
    }

    void SetBakedEnabled(bool isBaked)
    {

    }
}
