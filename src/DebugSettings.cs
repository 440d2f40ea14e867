/*
 * Holds static debug switches, both false by default.
 */
using UnityEngine;

// デバッグ時にオンとなる項目の集約

public static class DebugSettings
{
	
	public static bool debugQuiz = false;

	public static bool displayLog = false;
	
}
