/*
 * Serializable tutorial data: a library asset holds tutorials, each an array of steps that name
 * objects to highlight, point to or mark with a dot, plus window layout and flags. OnEnable makes
 * the most recently enabled library the static instance.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialStepLibraryItem {
	public string Name;
	public string Description;
	public Vector2 WindowSize;
	public Vector2 WindowPos;
	public bool ContinueBtn;
	public bool TemporaryHidden;
	public bool Compact;

	public string ObjectToHighlight;
	public string ObjectToPointTo;
	public string DotObject;
	/// <summary>
	/// -1 selects no detail, matching the index test in ShadeHighlight.
	/// </summary>
	public int DotDetail = -1;
}

[Serializable]
public class TutorialLibraryItem {
	public string Name;
	public TutorialStepLibraryItem[] Steps;

	public TutorialLibraryItem () {
		Steps = new TutorialStepLibraryItem[0];
	}
}

public class TutorialLibrary : ScriptableObject {
	private static TutorialLibrary instance;
	public static TutorialLibrary Instance { get { return instance; } }
	
    public TutorialLibraryItem[] Tutorials;
	
	private void OnEnable () {
		instance = this;
	}
}
