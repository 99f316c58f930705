using UnityEngine;

[System.Serializable] //Serializable support is required to expose variables in the UI 
public enum LUTMode
{
    Single,
    Dual
}

[System.Serializable]
public enum LUTSplit
{
    None,
    Horizontal,
    Vertical
}

namespace Chromatica.Operators
{
    [System.Serializable]
    public enum HistogramQuality
    {
        /// <summary>
        /// Explicit values, so casting to int gives 140, 220 or 400, not 0 to 2.
        /// </summary>
        Low = 140,
        Medium = 220,
        High = 400
    }
}
