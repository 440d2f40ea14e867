/*
 * Keeps three flags in local storage: whether the demo quiz list is used, an app review state, and
 * an app-released marker cached in a static field. The demo flag latches: once the server value is
 * not 1, "1" is saved and later calls return false whatever the server sends, until
 * ResetUseDemoQuizList clears it.
 */
using UnityEngine;

public static class DemoManager {
	private const string UseDemoQuizList = "use_demo_quiz_list";
	
	private const string AppReview1 = "app_review1_state";
	
	private const string kAppReleased = "app_released";
	
	private static int appReleased = 0;
	
	public static bool GetUseDemoQuizList(int serverValue) {
		string value = LocalStorageUtils.Load(UseDemoQuizList);
		if (value == "1") {
			return false;
		}  else {
			if (serverValue == 1) {
				return true;
			} else {
				LocalStorageUtils.Save(UseDemoQuizList, "1");
				return false;
			}
		}
	}
	
	public static void ResetUseDemoQuizList() {
		LocalStorageUtils.Save(UseDemoQuizList, string.Empty);	
	}
	
	public enum AppReviewState {
		GO_CHECK_TO_SERVER = 0,
		SHOW_APP_REVIEW_POPUP,
		APP_REVIEWED,
	};
	
	public static bool IsAppReview(AppReviewState state) {
		return (GetAppReviewState() == state);
	}
	
	public static bool IsAppReviewShowAppReviewPopup() {
		return (GetAppReviewState() == AppReviewState.SHOW_APP_REVIEW_POPUP);
	}
	
	public static void SetAppReview(AppReviewState state) {
		int value = (int)state;
		LocalStorageUtils.Save(AppReview1, value.ToString());
	}
	
	private static AppReviewState GetAppReviewState() {
		// A missing or empty key reads as 0, GO_CHECK_TO_SERVER.
		string value = LocalStorageUtils.LoadWithDefault(AppReview1, "0");
		// int.Parse throws on text that is not an integer; integers outside the enum still cast
		// without error.
		int stateValue = int.Parse(value);
		return (AppReviewState)stateValue;
	}
	
	public static void ResetAppReview() {
		LocalStorageUtils.Save(AppReview1, string.Empty);
	}
	
	public static int GetAppReleased() {
		return appReleased;
	}
		
	/// <summary>
	/// GetAppReleased returns 0 until this or SaveAppReleased runs; an empty stored value leaves
	/// the field as it is.
	/// </summary>
	public static void LoadAppReleased() {
		string value = LocalStorageUtils.Load(kAppReleased);
		if (value != string.Empty) {
			appReleased = int.Parse(value);
		}
	}
	
	public static void SaveAppReleased() {
		appReleased = 1;
		LocalStorageUtils.Save(kAppReleased, appReleased.ToString());
	}
}
