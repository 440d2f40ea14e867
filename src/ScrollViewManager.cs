/*
 * Fills this object with 15 rows from the prefab, labelling the first Text in each row "item:0" to
 * "item:14".
 */
using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class ScrollViewManager : MonoBehaviour
{
	// テーブルセルフォーマットをアタッチする
	[SerializeField]
	private RectTransform prefab;

	void Start()
	{
		for (int i = 0; i < 15; i++)
		{
			RectTransform row = Instantiate(prefab);
			row.SetParent(transform, false);

			Text text = row.GetComponentInChildren<Text>();
			text.text = "item:" + i;
		}
	}
}
