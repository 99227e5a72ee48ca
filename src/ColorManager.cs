/*
 * At Start or from the context menu, sets each non-null material's _Color and a half-strength
 * _Emission from colorList at the same index.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour
{
    [SerializeField] public Material[] materialList = new Material[4];
    public Color[] colorList = new Color[4];

    [ContextMenu("Apply Colors")]
    void Start()
    {
        for (int i = 0; i < materialList.Length; i++)
        {
            if (materialList[i] != null)
            {
                materialList[i].SetColor("_Color", colorList[i]);
                materialList[i].SetColor("_Emission", colorList[i] * .5f);
            }
        }
    }
}
