using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Busy indicator: the given text followed by zero to three dots, changing every half second,
/// until closed.
/// Object/prefab "LoadingPopup": LoadingPopup with contentText set to a child holding a Text.
/// </summary>
public class LoadingPopup : MonoBehaviour
{
    public GameObject contentText;

    Coroutine mLoadingCoroutine;
    bool isActive;

    public void Open(string text)
    {
        this.isActive = true;
        this.gameObject.SetActive(true);
        this.mLoadingCoroutine = StartCoroutine(this.LoadingCoroutine(text));
    }

    public void Close()
    {
        if (!isActive) return;

        StopCoroutine(this.mLoadingCoroutine);
        this.gameObject.SetActive(false);
        this.isActive = false;
    }

    IEnumerator LoadingCoroutine(string text)
    {
        while (true)
        {
            this.contentText.GetComponent<Text>().text = text;
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = text + ".";
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = text + "..";
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = text + "...";
            yield return new WaitForSeconds(0.5f);
        }
    }
}
