/*
 * Fills a ranking header with up to five member icons and a title. Awake caps the number of slots
 * at the number of configured member names. Start hides the unused slots and animates the crown
 * and number-one images in. UpdateContents sets the title and an icon for each filled slot that
 * has a ranking entry, and keeps the old texture when no icon is found.
 */
using UnityEngine;
using UnityEngine.UI;
using GUIAnimator;
using System.Collections.Generic;

public class RankingHeader : MonoBehaviour {
    private const int NUM_PERSON = 5;

    public GameObject crownImage;
    public GameObject no1Image;

    private int personNum;

    void Awake() {
        personNum = NUM_PERSON;
        if (personNum > AppSettings.kMemberNames.Length) {
            personNum = AppSettings.kMemberNames.Length;
        }

        transform.Find("TitleImage/Text").GetComponent<Text>().text = "第  回総選挙";
    }

    void Start() {
        SetupUI();

        GUIAnimSystem.Instance.MoveIn(crownImage.transform, true);
        GUIAnimSystem.Instance.MoveIn(no1Image.transform, true);
    }

    private void SetupUI() {
        // With three member names, slots 4 and 5 (both the image and its rank image) are hidden.
        for (int i = personNum; i < NUM_PERSON; i++) {
            Transform imageTransform = transform.Find("Image" + (i + 1));
            imageTransform.gameObject.SetActive(false);

            Transform rankImageTransform = transform.Find("RankImage" + (i + 1));
            rankImageTransform.gameObject.SetActive(false);
        }
    }

    public void UpdateContents(string title, List<MemberData> ranking) {
        transform.Find("TitleImage/Text").GetComponent<Text>().text = title;

        for (int i = 0; i < personNum; i++) {
            if (i < ranking.Count) {
                MemberData member = ranking[i];
                Texture2D texture = AppManager.GetMemberIconImage(member.name);
                if (null != texture) {
                    RawImage imageComponent = transform.Find("Image" + (i + 1)).GetComponent<RawImage>();
                    imageComponent.texture = texture;
                }
            }
        }
    }
}
