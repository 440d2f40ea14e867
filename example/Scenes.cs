/*
 * Builds every scene and prefab out of plain GameObjects, with the names, components and wiring
 * that the game code and the command handlers look up. Register maps each name to a builder, and
 * Engine calls that builder when the scene loads or the prefab is instantiated. A scene builder
 * creates the Canvas (EventSystem first), a Root under it, and a separate controller object
 * holding the components. It fills the controller's fields either directly or through Set, which
 * uses reflection. Events are wired with AddListener or with Send, which uses SendMessage, and
 * Common finally adds the objects that every scene shares. Prefab builders return objects without
 * a parent. The object names matter, because Commands finds targets by path and checks covers
 * against Covering.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// What the Unity editor would hold: the scenes and prefabs, with the objects, names, fields,
/// components and event wiring that the game's code looks up.
/// </summary>
public static class Scenes
{
    /// <summary>The scenes built here.</summary>
    public static readonly string[] Held = { "Top", "Quiz", "Score", "Ranking", "RankingHistory", "Profile" };

    /// <summary>Scenes the game loads that this code does not hold; they load empty.</summary>
    public static readonly string[] NotHeld = { "Level", "Member", "UserRanking" };

    /// <summary>
    /// Panels that cover the screen while shown: a tap reaches only what lies inside the last
    /// one shown.
    /// </summary>
    public static readonly string[] Covering = {
        "Overlay", "GameOver", "ContinuePopup", "SubscriptionPopup", "PurchasingPopup", "RestoringPopup", "LoadingPopup",
        "NetworkPopup", "YesPopup", "EditUserPopup", "UserSettingsPopup", "LoginBonusPopup"
    };

    /// <summary>
    /// Only stores the builders; Program calls this before loading "Top". The six scene names
    /// registered here are the same six as in Held.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Top", BuildTop);
        Engine.RegisterScene("Quiz", BuildQuiz);
        Engine.RegisterScene("Score", BuildScore);
        Engine.RegisterScene("Ranking", BuildRanking);
        Engine.RegisterScene("RankingHistory", BuildRankingHistory);
        Engine.RegisterScene("Profile", BuildProfile);
        Engine.RegisterPrefab("YesPopup", BuildYesPopup);
        Engine.RegisterPrefab("EditUserPopup", BuildEditUserPopup);
        Engine.RegisterPrefab("UserSettingsPopup", BuildUserSettingsPopup);
        Engine.RegisterPrefab("LoginBonusPopup", BuildLoginBonusPopup);
        // The prefab version is built active and without a parent; the one inside Top is parented
        // to the canvas and starts inactive.
        Engine.RegisterPrefab("LoadingPopup", () => BuildLoadingPopup(null, true));
        // A single builder serves both cell prefabs; only the root's name differs.
        Engine.RegisterPrefab("RankingCell", () => BuildRankingCell("RankingCell"));
        Engine.RegisterPrefab("OwnRankingCell", () => BuildRankingCell("OwnRankingCell"));
        Engine.RegisterPrefab("RankingHistoryCell", BuildRankingHistoryCell);
    }

    // ---------------------------------------------------------------- scenes

    static void BuildTop()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        Header(root);
        // With a null parent, the controller object becomes a scene root beside Canvas rather than
        // a child of it, so `screen` lists it as a separate root.
        var c = Go("TopViewController", null);
        c.AddComponent<LocalStorage>();
        c.AddComponent<ApiManager>();
        var top = c.AddComponent<TopViewController>();
        top.canvas = canvas;
        top.board = Board(root);
        // The controller receives the label's GameObject, not the Text component.
        top.commentText = Label("CommentText", root).gameObject;
        top.userMemberIconImage = Add<RawImage>("UserMemberIconImage", root);
        Set(top, "rankingButton", Btn("RankingButton", root));
        Set(top, "rankingHistoryButton", Btn("RankingHistoryButton", root));
        Set(top, "userRankingButton", Btn("UserRankingButton", root));
        Set(top, "userMemberRankingButton", Btn("UserMemberRankingButton", root));
        // Only LevelButton gets a GAui here.
        Set(top, "levelButton", Btn("LevelButton", root, true));
        Set(top, "userMemberButton", Btn("UserMemberButton", root));
        // Built by hand instead of with Btn, so it carries a RawImage rather than an Image and has
        // no GAui.
        var store = Go("StoreButton", root);
        store.AddComponent<RawImage>();
        Set(top, "storeButton", store.AddComponent<Button>());
        // Parented to the canvas and inactive until the controller shows it.
        top.loadingPopup = BuildLoadingPopup(canvas, false);
        top.networkPopup = NetworkPopup(canvas);
        Common();
    }

    static void BuildQuiz()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        var c = Go("QuizViewController", null);
        c.AddComponent<AudioSource>();
        c.AddComponent<ApiManager>();
        c.AddComponent<LocalStorage>();
        var quiz = c.AddComponent<QuizViewController>();
        quiz.canvas = canvas;
        quiz.correctSE = Clip("correct");
        quiz.wrongSE = Clip("wrong");
        quiz.gameOverSE = Clip("game_over");
        quiz.continueSE = Clip("continue");
        quiz.questionSE = Clip("question");
        quiz.stepText = Label("StepText", root).gameObject;
        quiz.passText = Label("PassText", root).gameObject;
        // Three life images, each with its own GAui.
        quiz.lifeImages = new GameObject[3];
        for (int i = 0; i < 3; i++) {
            quiz.lifeImages[i] = Add<Image>("LifeImage" + (i + 1), root).gameObject;
            quiz.lifeImages[i].AddComponent<GAui>();
        }
        quiz.timeLimitFillImage = Add<Image>("TimeLimitFillImage", root).gameObject;
        quiz.timeLimitText = Label("TimeLimitText", root).gameObject;
        quiz.questionText = Label("QuestionText", root).gameObject;
        quiz.questionText.AddComponent<TextAnim>();
        quiz.questionImage = Add<RawImage>("QuestionImage", root).gameObject;
        // Seven material slots, with the second one left null.
        quiz.questionImage.AddComponent<QuizImage>().materials = new Material[] {
            Mat("Mosaic"), null, Mat("BarVMask"), Mat("BarHMask"), Mat("CircleMask"), Mat("TwoBarVMask"), Mat("TwoBarHMask")
        };
        quiz.choiceBase = Go("ChoiceBase", root);
        // The array order matches the children's order under ChoiceBase, and AnswerView names each
        // child after its view type.
        quiz.sceneTypeViews = new GameObject[] {
            ToggleView<TypeChoice4View>(quiz.choiceBase, 4, true),
            TextInputView(quiz.choiceBase),
            ToggleView<TypeMultiView>(quiz.choiceBase, 8, true),
            ToggleView<TypeYesNoView>(quiz.choiceBase, 2, false),
            ToggleView<TypeMultiImage4View>(quiz.choiceBase, 4, true),
            ToggleView<TypeMultiImage8View>(quiz.choiceBase, 8, true),
            OrderView(quiz.choiceBase),
            BlankView(quiz.choiceBase)
        };

        // The answer overlay: the mark, its background and the popup with the answer.
        quiz.overlay = Go("Overlay", canvas);
        // The overlay events chain through SendMessage to the controller object: the background's
        // move-in calls OverlayMoveInFinished, the image's move-in calls StartPopup, and the
        // popup's move-out calls OnOverlayFinished.
        quiz.overlayBg = Add<Image>("OverlayBg", quiz.overlay).gameObject;
        Send(quiz.overlayBg.AddComponent<GAui>().onMoveInFinished, c, "OverlayMoveInFinished");
        quiz.overlayImage = Add<Image>("OverlayImage", quiz.overlay).gameObject;
        Send(quiz.overlayImage.AddComponent<GAui>().onMoveInFinished, c, "StartPopup");
        quiz.popup = Go("Popup", quiz.overlay);
        Send(quiz.popup.AddComponent<GAui>().onMoveOutFinished, c, "OnOverlayFinished");
        quiz.popupText = Label("Text", quiz.popup).gameObject;
        Btn("NextButton", quiz.popup).onClick.AddListener(quiz.OnNextButtonClicked);
        Btn("ReportMistakeButton", quiz.popup).onClick.AddListener(quiz.OnReportMistakeButtonClicked);
        Set(quiz, "subscriptionPopupButton", Btn("SubscriptionPopupButton", quiz.overlay));

        // Game over, with the continue popup.
        quiz.gameOver = Go("GameOver", canvas);
        GAui gameOverAnim = quiz.gameOver.AddComponent<GAui>();
        Send(gameOverAnim.onMoveInFinished, c, "GameOverMoveInFinished");
        Send(gameOverAnim.onMoveOutFinished, c, "OnGameOverFinished");
        // ContinuePopup sits inside GameOver/Root. While GameOver is the active cover, its buttons
        // can still be tapped because they lie under that cover.
        GameObject continueObj = Go("ContinuePopup", Go("Root", quiz.gameOver));
        continueObj.AddComponent<GAui>();
        var cont = continueObj.AddComponent<ContinuePopup>();
        cont.text = Label("Text", continueObj).gameObject;
        cont.yesButton = Btn("YesButton", continueObj).gameObject;
        cont.yesButton.GetComponent<Button>().onClick.AddListener(quiz.OnContinueButtonClicked);
        cont.noButton = Btn("NoButton", continueObj).gameObject;
        cont.okButton = Btn("OkButton", continueObj).gameObject;
        // The No and OK buttons share one action that moves the continue popup out.
        UnityAction closeContinue = () => GUIAnimSystem.Instance.MoveOut(continueObj.transform, true);
        cont.noButton.GetComponent<Button>().onClick.AddListener(closeContinue);
        cont.okButton.GetComponent<Button>().onClick.AddListener(closeContinue);
        Btn("TopButton", quiz.gameOver).onClick.AddListener(quiz.OnTopButtonClicked);
        Btn("RetryButton", quiz.gameOver).onClick.AddListener(quiz.OnRetryButtonClicked);
        Set(quiz, "gameOverSubscriptionPopupButton", Btn("GameOverSubscriptionPopupButton", quiz.gameOver));

        // Set is used because these fields are not public.
        Set(quiz, "subscriptionPopup", SubscriptionPopup(canvas));
        Set(quiz, "purchasingIndicator", Indicator<PurchasingPopup>("PurchasingPopup", canvas));
        quiz.networkPopup = NetworkPopup(canvas);
        Common();
    }

    static void BuildScore()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        GameObject score = Go("Score", root);
        // Creates Text1 to Text5 under Score.
        for (int i = 1; i <= 5; i++) {
            Label("Text" + i, score);
        }
        var c = Go("ScoreViewController", null);
        c.AddComponent<AudioSource>();
        c.AddComponent<ApiManager>();
        c.AddComponent<LocalStorage>();
        var ctl = c.AddComponent<ScoreViewController>();
        ctl.canvas = canvas;
        ctl.gameClearSE = Clip("game_clear");
        ctl.userMemberImage = Add<RawImage>("UserMemberImage", root);
        ctl.userMemberText = Label("UserMemberText", root);
        ctl.rankingText = Label("RankingText", root).gameObject;
        ctl.pointText = Label("PointText", root).gameObject;
        ctl.button = Go("Buttons", root);
        Btn("BackButton", ctl.button).onClick.AddListener(ctl.OnBackButtonClicked);
        Btn("RetryButton", ctl.button).onClick.AddListener(ctl.OnRetryButtonClicked);
        Btn("RankingButton", ctl.button).onClick.AddListener(ctl.OnRankingButtonClicked);
        ctl.networkPopup = NetworkPopup(canvas);
        Common();
    }

    static void BuildRanking()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        var c = Go("RankingViewController", null);
        c.AddComponent<ApiManager>();
        var ctl = c.AddComponent<RankingViewController>();
        Set(ctl, "cellPrefab", Prefab("RankingCell"));
        Set(ctl, "ownCellPrefab", Prefab("OwnRankingCell"));
        ctl.periodText = Label("PeriodText", root).gameObject;
        ctl.board = Board(root);
        // The header is placed inside the scroll content, under HeaderBase, so it sits among the
        // cells.
        ctl.contentOfScrollView = Go("Content", Go("ScrollView", root));
        Header(Go("HeaderBase", ctl.contentOfScrollView));
        ctl.button = Btn("BackButton", root).gameObject;
        ctl.button.GetComponent<Button>().onClick.AddListener(ctl.OnBackButtonClicked);
        ctl.networkPopup = NetworkPopup(canvas);
        Common();
    }

    static void BuildRankingHistory()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        var c = Go("RankingHistoryViewController", null);
        c.AddComponent<ApiManager>();
        var ctl = c.AddComponent<RankingHistoryViewController>();
        Set(ctl, "cellPrefab", Prefab("RankingHistoryCell"));
        ctl.canvas = canvas;
        // This title starts with a fixed text rather than an empty one.
        ctl.titleText = Label("TitleText", root, "第xx回総選挙は").gameObject;
        ctl.commentText = Label("CommentText", root).gameObject;
        ctl.board = Board(root);
        ctl.contentOfScrollView = Go("Content", Go("ScrollView", root));
        Header(Go("HeaderBase", ctl.contentOfScrollView));
        ctl.button = Btn("BackButton", root).gameObject;
        ctl.button.GetComponent<Button>().onClick.AddListener(ctl.OnBackButtonClicked);
        ctl.networkPopup = NetworkPopup(canvas);
        Common();
    }

    static void BuildProfile()
    {
        GameObject canvas = Canvas();
        GameObject root = Go("Root", canvas);
        var c = Go("ProfileViewController", null);
        var ctl = c.AddComponent<ProfileViewController>();
        Set(ctl, "canvas", canvas);
        Set(ctl, "backButton", Btn("BackButton", root));
        Set(ctl, "userMemberButton", Btn("UserMemberButton", root));
        Set(ctl, "userSettingsButton", Btn("UserSettingsButton", root));
        Set(ctl, "subscriptionPopupButton", Btn("SubscriptionPopupButton", root));
        Set(ctl, "restoreButton", Btn("RestoreButton", root));
        Toggle se = Add<Toggle>("SeToggle", root);
        // isOn is set before the listener is added, so the initial value does not reach the
        // controller. The listener discards the new value and calls the controller method.
        se.isOn = true;
        se.onValueChanged.AddListener(_ => ctl.OnSeToggleValueChanged());
        Set(ctl, "seToggleButton", se);
        Toggle bgm = Add<Toggle>("BgmToggle", root);
        bgm.isOn = true;
        bgm.onValueChanged.AddListener(_ => ctl.OnBgmToggleValueChanged());
        Set(ctl, "bgmToggleButton", bgm);
        Set(ctl, "memberIconImage", Add<RawImage>("MemberIconImage", root));
        GameObject profile = Go("Profile", root);
        profile.AddComponent<LocalStorage>();
        profile.AddComponent<Profile>();
        // Seven labels under Profile, created in this order.
        foreach (string n in new[] { "Text1_1", "Text1_2", "Text1_3", "Text2_1", "Text2_2", "Text2_3", "Text2_4" }) {
            Label(n, profile);
        }
        Btn("ResetButton", profile);
        Set(ctl, "subscriptionPopup", SubscriptionPopup(canvas));
        Set(ctl, "purchasingIndicator", Indicator<PurchasingPopup>("PurchasingPopup", canvas));
        Set(ctl, "restoringIndicator", Indicator<RestoringPopup>("RestoringPopup", canvas));
        Common();
    }

    // ---------------------------------------------------------------- prefabs

    static GameObject BuildYesPopup()
    {
        GameObject go = Go("YesPopup", null);
        var popup = go.AddComponent<YesPopup>();
        // The move-out end is wired directly to the popup's public method, not through
        // SendMessage.
        go.AddComponent<GAui>().onMoveOutFinished.AddListener(popup.OnPopupFinished);
        Label("Text", go);
        Btn("YesButton", go);
        return go;
    }

    static GameObject BuildEditUserPopup()
    {
        GameObject go = Go("EditUserPopup", null);
        go.AddComponent<ApiManager>();
        go.AddComponent<LocalStorage>();
        var popup = go.AddComponent<EditUserPopup>();
        GAui anim = go.AddComponent<GAui>();
        // EditUserPopup is the only prefab here whose move-in end is also wired.
        anim.onMoveInFinished.AddListener(popup.OnPopupStarted);
        anim.onMoveOutFinished.AddListener(popup.OnPopupFinished);
        Label("Text", go);
        Add<InputField>("InputField", go);
        Btn("YesButton", go);
        Btn("NoButton", go);
        return go;
    }

    static GameObject BuildUserSettingsPopup()
    {
        GameObject go = Go("UserSettingsPopup", null);
        var popup = go.AddComponent<UserSettingsPopup>();
        go.AddComponent<GAui>().onMoveOutFinished.AddListener(popup.OnPopupFinished);
        Btn("CloseButton", go);
        return go;
    }

    static GameObject BuildLoginBonusPopup()
    {
        GameObject go = Go("LoginBonusPopup", null);
        var popup = go.AddComponent<LoginBonusPopupPresenter>();
        go.AddComponent<GAui>().onMoveOutFinished.AddListener(popup.OnPopupFinished);
        Set(popup, "baseImage", Add<RawImage>("BaseImage", go));
        Set(popup, "closeButton", Btn("CloseButton", go));
        return go;
    }

    /// <summary>
    /// A null parent makes a root object; active decides whether the popup starts shown.
    /// </summary>
    static GameObject BuildLoadingPopup(GameObject parent, bool active)
    {
        GameObject go = Go("LoadingPopup", parent);
        go.AddComponent<LoadingPopup>().contentText = Label("Text", go).gameObject;
        go.SetActive(active);
        return go;
    }

    static GameObject BuildRankingCell(string name)
    {
        // Cells have no parent; the ranking controller receives them through the prefab.
        GameObject go = Go(name, null);
        GameObject panel = Go("MemberPanel", go);
        Add<RawImage>("IconImage", panel);
        Label("NameText", panel);
        Label("PointText", panel);
        Label("RankingText", panel);
        Add<Image>("RankingImage", panel);
        Add<Image>("CrownImage", panel);
        return go;
    }

    static GameObject BuildRankingHistoryCell()
    {
        GameObject go = Go("RankingHistoryCell", null);
        // The cell's icon and labels sit under its Button, not directly under the cell.
        GameObject button = Btn("Button", go).gameObject;
        Add<RawImage>("IconImage", button);
        Label("NameText", button);
        Label("Text", button);
        return go;
    }

    // ---------------------------------------------------------------- parts

    // The objects every scene holds beside its own.
    static void Common()
    {
        // Each scene builds its own copies of these objects, all as scene roots.
        GameObject sound = Go("SoundManager", null);
        sound.AddComponent<AudioSource>().clip = Clip("bgm");
        sound.AddComponent<SoundManager>().click = Clip("click");
        Go("IAPManager", null).AddComponent<IAPManager>();
        // Two root objects carry the same banner component and differ only in name.
        Go("ZucksBanner", null).AddComponent<ZucksBanner>();
        Go("ZucksDoubleBanner", null).AddComponent<ZucksBanner>();
        Go("ZucksRectangle", null).AddComponent<ZucksRectangle>();
        Go("ZucksInterstitial", null).AddComponent<ZucksInterstitial>();
    }

    // The EventSystem comes first: the ranking screens read EventSystem.current in Awake.
    static GameObject Canvas()
    {
        Go("EventSystem", null).AddComponent<EventSystem>();
        GameObject canvas = Go("Canvas", null);
        // Every canvas holds a BgImage object as its first child.
        Go("BgImage", canvas).AddComponent<BgImage>();
        return canvas;
    }

    static GameObject Board(GameObject parent)
    {
        GameObject go = Go("Board", parent);
        // The Board component receives its label's GameObject.
        go.AddComponent<Board>().contentText = Label("Text", go).gameObject;
        return go;
    }

    static void Header(GameObject parent)
    {
        // Image1 to Image5 and RankImage1 to RankImage5 are created interleaved: Image1,
        // RankImage1, Image2, and so on.
        GameObject go = Go("RankingHeader", parent);
        Label("Text", Go("TitleImage", go));
        for (int i = 1; i <= 5; i++) {
            Add<RawImage>("Image" + i, go);
            Add<Image>("RankImage" + i, go);
        }
        // The RankingHeader component is added after its images exist, and the crown and No1
        // images follow it in child order.
        var header = go.AddComponent<RankingHeader>();
        header.crownImage = Add<Image>("CrownImage", go).gameObject;
        header.crownImage.AddComponent<GAui>();
        header.no1Image = Add<Image>("No1Image", go).gameObject;
        header.no1Image.AddComponent<GAui>();
    }

    // Shown when offline; its close button hides it.
    static GameObject NetworkPopup(GameObject canvas)
    {
        GameObject go = Go("NetworkPopup", canvas);
        Label("Text", go, AppConfig.NO_NETWORK);
        // Closing deactivates the popup directly, with no animation; the popup starts inactive.
        Btn("CloseButton", go).onClick.AddListener(() => go.SetActive(false));
        go.SetActive(false);
        return go;
    }

    static SubscriptionPopupPresenter SubscriptionPopup(GameObject canvas)
    {
        GameObject go = Go("SubscriptionPopup", canvas);
        var popup = go.AddComponent<SubscriptionPopupPresenter>();
        // The move-out end sends CloseAnimFinished to the popup's own object.
        Send(go.AddComponent<GAui>().onMoveOutFinished, go, "CloseAnimFinished");
        Set(popup, "baseImage", Add<RawImage>("BaseImage", go));
        Set(popup, "priceText", Label("PriceText", go));
        Set(popup, "doneButton", Btn("DoneButton", go));
        Set(popup, "closeButton", Btn("CloseButton", go));
        Set(popup, "privacyPolicyButton", Btn("PrivacyPolicyButton", go));
        return popup;
    }

    static T Indicator<T>(string name, GameObject canvas) where T : MonoBehaviour
    {
        GameObject go = Go(name, canvas);
        T popup = go.AddComponent<T>();
        // Set throws an ArgumentException when T has no contentText field, so a missing field
        // fails while the scene is being built.
        Set(popup, "contentText", Label("Text", go).gameObject);
        go.SetActive(false);
        return popup;
    }

    // An answer view: its toggles (with a "Text" label where the view writes one) and the
    // pass, OK and clear buttons; the OK button's move-out ends the view.
    static GameObject ToggleView<T>(GameObject parent, int toggles, bool labels) where T : TypeBaseView
    {
        // The view's pass, OK and clear buttons come first, then Toggle1 to ToggleN, each with a
        // GAui.
        GameObject go = AnswerView<T>(parent);
        for (int i = 1; i <= toggles; i++) {
            GameObject t = Go("Toggle" + i, go);
            t.AddComponent<Toggle>();
            t.AddComponent<GAui>();
            if (labels) {
                Label("Text", t);
            }
        }
        return go;
    }

    static GameObject TextInputView(GameObject parent)
    {
        GameObject go = AnswerView<TypeTextInput>(parent);
        Label("Text", Go("FormImage", go));
        Btn("KeyboardButton", go);
        return go;
    }

    static GameObject OrderView(GameObject parent)
    {
        GameObject go = AnswerView<TypeOrderView>(parent);
        // This relies on AnswerView having built OkButton with a GAui; its move-in sends OpenedUI
        // to the view.
        Send(go.transform.Find("OkButton").GetComponent<GAui>().onMoveInFinished, go, "OpenedUI");
        GameObject form = Go("FormImage", go);
        for (int i = 1; i <= 4; i++) {
            // Passing "" rather than null gives each button an empty "Text" label.
            Btn("Button" + i, go, true, "");
            Label("Text" + i, form);
        }
        return go;
    }

    static GameObject BlankView(GameObject parent)
    {
        GameObject go = AnswerView<TypeBlankView>(parent);
        Send(go.transform.Find("OkButton").GetComponent<GAui>().onMoveInFinished, go, "ShowFormBlank");
        // Eighteen buttons with empty labels, then eight Blank images, each with a "Text" child,
        // under FormImage/Form.
        for (int i = 1; i <= 18; i++) {
            Btn("Button" + i, go, true, "");
        }
        GameObject form = Go("Form", Go("FormImage", go));
        for (int i = 1; i <= 8; i++) {
            Label("Text", Add<Image>("Blank" + i, form).gameObject);
        }
        return go;
    }

    static GameObject AnswerView<T>(GameObject parent) where T : TypeBaseView
    {
        // The object is named after the view type, for example "TypeChoice4View", which is the
        // name `tap` paths use. The component is added after the buttons exist.
        GameObject go = Go(typeof(T).Name, parent);
        Btn("PassButton", go, true);
        // The OK button's move-out sends ClosedUI to the view object.
        Send(Btn("OkButton", go, true).GetComponent<GAui>().onMoveOutFinished, go, "ClosedUI");
        Btn("ClearButton", go, true);
        go.AddComponent<T>();
        return go;
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Go(string name, GameObject parent)
    {
        var go = new GameObject(name);
        if (parent != null) {
            // Passing false keeps the child's local transform instead of preserving its world
            // position.
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Go(name, parent).AddComponent<T>();
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        // The label text defaults to an empty string.
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    // A button with its Image, a GAui where the code moves it and a "Text" label where the code
    // writes one.
    static Button Btn(string name, GameObject parent, bool anim = false, string label = null)
    {
        // Every button gets an Image. A GAui is added only when anim is true, and a "Text" label
        // only when label is non-null, including "".
        GameObject go = Go(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        if (anim) {
            go.AddComponent<GAui>();
        }
        if (label != null) {
            Label("Text", go, label);
        }
        return b;
    }

    static Material Mat(string shader)
    {
        // Looks up the shader by name.
        return new Material(Shader.Find(shader));
    }

    static AudioClip Clip(string name)
    {
        // Only the clip's name is set.
        return new AudioClip { name = name };
    }

    static RectTransform Prefab(string path)
    {
        // Loads the prefab by path through Resources and returns its RectTransform.
        return ((GameObject)Resources.Load(path)).GetComponent<RectTransform>();
    }

    // A scene's wiring to a method the code keeps private (or public), as the editor holds it.
    static void Send(UnityEvent e, GameObject target, string method)
    {
        // The method is resolved by name only when the event fires, and SendMessage reaches
        // non-public methods on any component of the target.
        e.AddListener(() => target.SendMessage(method));
    }

    /// <summary>Sets a public or [SerializeField] private field, as the editor does.</summary>
    public static void Set(object obj, string field, object value)
    {
        // Searches only the runtime type's instance fields; private fields declared on a base
        // class are not found this way.
        FieldInfo f = obj.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (f == null) {
            // A wrong field name fails here, while the scene is being built.
            throw new ArgumentException(obj.GetType().Name + " has no field " + field);
        }
        f.SetValue(obj, value);
    }
}
