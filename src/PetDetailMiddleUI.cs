/*
 * Middle section of the pet detail page, linked to its page.
 */
using UnityEngine;

public class PetDetailMiddleUI : DetailMiddleUI
{
	public PetDetailPage_v2 detail;
}
