/*
 * Holds inspector references for a modal dialog: title and description texts, its animation, and
 * yes, no and ok buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ModalView : MonoBehaviour {
	
	public GameObject Root;
	public Text Title;
	public Text Description;
	public Animation Animation;
	public GameObject YesRoot;
	public EventTrigger YesTrigger;
	public GameObject NoRoot;
	public EventTrigger NoTrigger;
	public GameObject OkRoot;
	public EventTrigger OkTrigger;
}
