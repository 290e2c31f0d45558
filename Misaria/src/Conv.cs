/*
 * Converts a physical length in centimetres into screen pixels using the device's reported pixels
 * per inch.
 */
using UnityEngine;



//------------------------------------
// 変換系関数
//
public class Conv
{
    public static float DisplayCmToPix(float fCm)
    {
	        float fPPI = Misaria.MobileHelper.PPI;
	        if(fPPI < 1.0f)
	        {
	            fPPI = 96f;
	        }
    	    // For example, at 96 PPI, 1 cm gives about 37.8 pixels.
    	    float fPix = ((fPPI/2.54f)) * fCm;
	        return fPix;
    }

}
