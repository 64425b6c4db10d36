/*
 * Declares tutorial configuration with no logic of its own: a component carrying the current
 * step's settings and references to its text and image elements, plus an array of per-step records
 * that repeat those settings with layout, text and color values for each named element.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class HTutorial : MonoBehaviour
{
	public HTutorialTypeData[] allType;
	
	public int type;
	public int step;
	public bool overTutorialAtOpen;
	public bool overTutorialAtClose;
	public bool canHitOther;
	/// <summary>
	/// Defaults to false here, while the per-step record defaults the same flag to true.
	/// </summary>
	public bool canHitOtherContinue = false;
	public int nextType;
	public int nextStep;
	public float duration;
	public Text txtName;
	public Text txtContent;
	public Image imgHitRect;
	public Image imgMask;
	public Image imgPhoto;
	public Image imgNameBG;
	public Image imgContentBG;
	public Image imgHand;
	public Image imgDir;

	public HTutorialData[] tutorialData;
}
	
[Serializable]
public class HTutorialTypeData
{
	public int id;
	public string desc;
}

[Serializable]
public class HTutorialData
{
	public int type;
	public int step;
	public bool overTutorialAtOpen;
	public bool overTutorialAtClose;
	public bool canHitOther;
	public bool canHitOtherContinue = true;
	public int nextType;
	public int nextStep;
	public float duration;

	public GameObject[] activeGameObjects;

	/// <summary>
	/// Each layout field shares its name with one UI reference on the component.
	/// </summary>
	public HTutorialRectTransfrom txtName;
	public HTutorialRectTransfrom txtContent;
	public HTutorialRectTransfrom imgHitRect;
	public HTutorialRectTransfrom imgMask;
	public HTutorialRectTransfrom imgPhoto;
	public HTutorialRectTransfrom imgNameBG;
	public HTutorialRectTransfrom imgContentBG;
	public HTutorialRectTransfrom imgHand;
	public HTutorialRectTransfrom imgDir;
}

[Serializable]
public class HTutorialRectTransfrom
{
	public string content;
	public Color color;
	public int fontSize;
	public Vector2 position;
	public Vector2 size;
	public Vector2 anchorMin;
	public Vector2 anchorMax;
	public Vector2 pivot;
	public Quaternion rotation;
	public Vector3 scale;
}
