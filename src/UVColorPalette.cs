/*
 * Publishes ColorPalette to all shaders as the global _ColorPalette array of 32 vectors. It does
 * this in Awake and again whenever a value changes in the Inspector.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class UVColorPalette : MonoBehaviour
{
    public Color[] ColorPalette;
    private int SizeOfShaderArray = 32;

    [ExecuteInEditMode]
    private void Awake()
    {
        InitializeArray();
    }

    private void OnValidate()
    {
        InitializeArray();
    }

    private void InitializeArray()
    {
        if(ColorPalette == null)
        {
            return;
        }
        Vector4[] vecs = new Vector4[SizeOfShaderArray];
        // Copies at most 32 colours; any extras are dropped and unused slots stay zero. For
        // example, 5 colours fill slots 0–4.
        for(int i = (ColorPalette.Length < SizeOfShaderArray) ? ColorPalette.Length : SizeOfShaderArray,j =0; j< i; j++)
        {
            vecs[j] = VecFromColor(ColorPalette[j]);
        }
        Shader.SetGlobalVectorArray("_ColorPalette", vecs);
    }
    
    private Vector4 VecFromColor(Color color)
    {
        return new Vector4(color.r, color.g, color.b, color.a);
    }
}
