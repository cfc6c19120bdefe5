using System;
using UnityEngine;

/// <summary>
/// A daily box of the top-up event: closed, reached (its reward can be claimed) or opened; a tap
/// tells onRewardBoxDelegateClicked its ID.
/// </summary>
public class RewardBoxModule : MonoBehaviour
{
	public enum RewardBoxState
	{
		Closed,
		Reached,
		Opened
	}

	public UISprite m_Box;
	public UILabel m_Label;
	public int ID;
	public bool isLast;
	public Action<int> onRewardBoxDelegateClicked;
	RewardBoxState state = RewardBoxState.Closed;

	public string LabelString
	{
		get { return m_Label.text; }
		set { m_Label.text = value; }
	}

	public RewardBoxState BoxState
	{
		get { return state; }
		set
		{
			state = value;
			m_Box.spriteName = "RewardBox_" + value;
		}
	}

	public void setStringColor(Color color)
	{
		m_Label.color = color;
	}

	void OnClick()
	{
		if (onRewardBoxDelegateClicked != null) onRewardBoxDelegateClicked(ID);
	}
}
