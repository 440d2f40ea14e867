/*
 * Shows an animated "in progress" label while a purchase runs. Open activates the object and
 * starts the animation coroutine; Close stops both.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PurchasingPopup : MonoBehaviour
{
    public GameObject contentText;

    Coroutine mLoadingCoroutine;
    bool isActive;

    public void Open()
    {
        this.isActive = true;
        // The object is activated before StartCoroutine, because Unity cannot start a coroutine on
        // an inactive GameObject.
        this.gameObject.SetActive(true);
        this.mLoadingCoroutine = StartCoroutine(this.LoadingCoroutine());
    }

    public void Close()
    {
        // Stops Close from calling StopCoroutine when Open has not run.
        if (!isActive) return;

        StopCoroutine(this.mLoadingCoroutine);
        this.gameObject.SetActive(false);
        this.isActive = false;
    }

    IEnumerator LoadingCoroutine()
    {
        // Loops until Close stops it, with four label states 0.5 s apart, a 2 s cycle.
        while (true)
        {
            this.contentText.GetComponent<Text>().text = "処理中";
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = "処理中.";
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = "処理中..";
            yield return new WaitForSeconds(0.5f);
            this.contentText.GetComponent<Text>().text = "処理中...";
            yield return new WaitForSeconds(0.5f);
        }
    }
}
