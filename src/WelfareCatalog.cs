/*
 * Links one catalog button to its welfare sub-page and position index.
 */
using UnityEngine;
using SimpleJSON;

public class WelfareCatalog : MonoBehaviour {
	public WelfareSub which;
	public ImageFromFile loader;
	public GameObject noticeIcon;
	public int btnIndex;
}
