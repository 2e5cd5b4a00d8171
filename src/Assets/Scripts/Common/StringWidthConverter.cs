/*
 * Converts strings between half-width and full-width forms by shifting each char by a fixed
 * offset, forward or back.
 */
using UnityEngine;
 
public class StringWidthConverter : MonoBehaviour {
 
    /// <summary>
    /// Offset between ASCII and Unicode full-width forms; 'A' (0x41) becomes 0xFF21.
    /// </summary>
    private const int ConvertionConstant = 65248;
 
    public static string ConvertToFullWidth(string halfWidthStr)
    {
        // Starts as null, so an empty input returns null.
        string fullWidthStr = null;
        for (int i = 0; i < halfWidthStr.Length; i++)
        {   
			fullWidthStr+=(char)(halfWidthStr[i] + ConvertionConstant);
        }
 
        return fullWidthStr;
 
    }   
 
 
    public static string ConvertToHalfWidth(string fullWidthStr)
    {
        string halfWidthStr = null;
        for (int i = 0; i < fullWidthStr.Length; i++)
        {   
            halfWidthStr+=(char)(fullWidthStr[i] - ConvertionConstant);
        }
 
        return halfWidthStr;
 
    }   
}
