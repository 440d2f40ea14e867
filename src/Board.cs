/*
 * Scrolls a text object leftward like a ticker: each frame Update places it at the stored x, then
 * lowers that x by 150 units per second, wrapping back to 800 once it drops below the negative
 * text width. SetText swaps the text and resizes it to its preferred width.
 */
using UnityEngine;
using UnityEngine.UI;

public class Board : MonoBehaviour
{
	public GameObject contentText;

	private const float TEXT_START_POSITION_X = 800;
	
	private int mTextId;

	private float mTextPositionX = TEXT_START_POSITION_X;
	private float mTextWidth = 750;
	
	private int mTextNum = 1;
	
	private string[] mTextList = new string[2]{string.Empty,string.Empty};

	void Start()
	{
		contentText.GetComponent<Text>().text = string.Empty;
	}

	void Update()
	{
		Vector2 pos = contentText.GetComponent<RectTransform>().anchoredPosition;

		pos.x = mTextPositionX;

		contentText.GetComponent<RectTransform>().anchoredPosition = pos;

		mTextPositionX -= Time.deltaTime * 150;

		// The width comes from SetText; before any call it is 750.
		if(mTextPositionX < -mTextWidth) {
		    mTextPositionX = TEXT_START_POSITION_X;
		}
	}

	public void SetText(string text)	
	{
		mTextNum = 1;
		contentText.GetComponent<Text>().text = text;
	
		contentText.GetComponent<Text> ().rectTransform.sizeDelta = new Vector2(
			contentText.GetComponent<Text> ().preferredWidth, contentText.GetComponent<Text> ().rectTransform.sizeDelta.y);

		// Stored so Update's wrap point follows the new text's length.
		mTextWidth = contentText.GetComponent<Text> ().preferredWidth;
		Debug.Log ("width = " + mTextWidth);
	}
}
