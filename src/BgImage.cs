/*
 * Resizes the attached RectTransform at start so a 750x1334 design covers screens of any aspect
 * ratio, enlarging width or height, then logs the screen sizes.
 */
using UnityEngine;

public class BgImage : MonoBehaviour
{
						
	// Use this for initialization
	void Start ()
	{
		
		// 補正値算出
		float width = 750f;
		float height = 1334f;
		
		float scale = 0;
		
		float initScale = height / width;
	
		scale = (float)Screen.height / (float)Screen.width;
		
		Vector2 sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
		// A 1536x2048 screen gives scale 1.333, below 1.779, so width becomes about 1000 while
		// height stays 1334.
		if( scale < initScale ){
			sizeDelta.x = width * initScale / scale;
			sizeDelta.y = height;
		} else {
			sizeDelta.x = width;
			sizeDelta.y = height * scale / initScale;
		}
		
		this.GetComponent<RectTransform>().sizeDelta = sizeDelta;
		
		Debug.Log("width=" + Screen.width);
		Debug.Log("height=" + Screen.height);
		
		Debug.Log("width=" + Screen.currentResolution.width);
		Debug.Log("height=" + Screen.currentResolution.height);
	}
}
