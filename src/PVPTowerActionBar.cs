/*
 * Row of action-point pips for the PvP tower. Setup grows a pool of pip sprites to the maximum and
 * shows as many as the points held. Reduce takes off one action's cost and replays the floating
 * minus label.
 */
using System.Collections.Generic;
using UnityEngine;

public class PVPTowerActionBar : MonoBehaviour
{
	public UIGrid grid;

	public UILabel reduceLabel;

	public TweenAlpha tweenAlpha;

	public TweenPosition tweenPos;

	public GameObject pointPrefab;

	private int _point;

	private int _maxPoint;

	public List<UISprite> actionPoints = new List<UISprite>();

	/// <summary>
	/// A maxPoint of zero keeps the earlier maximum, and the pool only grows, so old pips are
	/// reused.
	/// </summary>
	public void Setup(int point, int maxPoint = 0)
	{
		this._point = point;
		if (maxPoint > 0)
		{
			this._maxPoint = maxPoint;
		}
		for (int i = this.actionPoints.Count; i < this._maxPoint; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(this.pointPrefab, this.grid.transform) as GameObject;
			gameObject.SetActive(true);
			this.actionPoints.Add(gameObject.GetComponent<UISprite>());
		}
		// Pips share 105 units: five pips give cells of 21 and sprites 22 wide, overlapping by
		// one.
		this.grid.cellWidth = 105f / (float)this.actionPoints.Count;
		for (int j = 0; j < this.actionPoints.Count; j++)
		{
			this.actionPoints[j].gameObject.SetActive(j < point);
			this.actionPoints[j].width = (int)(this.grid.cellWidth + 1f);
		}
		this.grid.Reposition();
	}

	public void Reduce()
	{
		this._point -= ServerSettingManager.sharedSettingManager.pvpTowerPetActionCost;
		for (int i = 0; i < this.actionPoints.Count; i++)
		{
			this.actionPoints[i].gameObject.SetActive(i < this._point);
		}
		this.reduceLabel.text = "-" + ServerSettingManager.sharedSettingManager.pvpTowerPetActionCost;
		this.tweenAlpha.value = 0f;
		this.tweenPos.value = Vector3.zero;
		this.tweenAlpha.enabled = (this.tweenPos.enabled = true);
	}
}
