/*
 * Holds a float minimum and maximum, set once in the constructor.
 */
using System;
using UnityEngine;

public class MinMaxRangeAttribute : Attribute
{
    public MinMaxRangeAttribute(float min, float max)
    {
        Min = min;
        Max = max;
    }

    public float Min { get; private set; }
    public float Max { get; private set; }
}
