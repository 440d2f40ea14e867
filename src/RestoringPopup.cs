/*
 * Shows a popup whose text cycles through "復元中" followed by zero to three dots, changing every 0.5
 * seconds for a 2-second cycle until Close is called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RestoringPopup : MonoBehaviour
{
    public GameObject contentText;

    private Coroutine mLoadingCoroutine;

    public void Open()
    {
        // The object is activated first because Unity cannot start a coroutine on an inactive
        // GameObject.
        gameObject.SetActive(true);
        mLoadingCoroutine = StartCoroutine(LoadingCoroutine());
    }

    public void Close()
    {
        // Close expects a prior Open, since it stops the coroutine stored by Open.
        StopCoroutine(mLoadingCoroutine);
        gameObject.SetActive(false);
    }

    IEnumerator LoadingCoroutine()
    {
        while (true)
        {
            contentText.GetComponent<Text>().text = "復元中";
            yield return new WaitForSeconds(0.5f);
            contentText.GetComponent<Text>().text = "復元中.";
            yield return new WaitForSeconds(0.5f);
            contentText.GetComponent<Text>().text = "復元中..";
            yield return new WaitForSeconds(0.5f);
            contentText.GetComponent<Text>().text = "復元中...";
            yield return new WaitForSeconds(0.5f);
        }
    }
}
