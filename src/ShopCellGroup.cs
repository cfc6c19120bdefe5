/*
 * Wraps a UIScrollModule showing ShopItemData. Setup builds the cell pool on its first call and
 * hands the data to the module. UpdateCell fills each cell and passes on the click callback.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ShopCellGroup : MonoBehaviour 
{
	public UIScrollModule scrollModule;

	public Action onClickAction;
	public List<object> dataList;
    private bool isFiretSetup = true;
    public ShopItemCell.OnClickCallBack onClickCallBack;

	public void Setup(List<object> dataList, ShopItemCell.OnClickCallBack onClickCallBack = null)
    {
        if(isFiretSetup){
            // The 30-cell pool is built only on the first Setup; later calls reuse it.
            base.StartCoroutine(scrollModule.initPool(30, UpdateCell, 1));  
            isFiretSetup = false;      
        }
		this.dataList = dataList;
        this.onClickCallBack = onClickCallBack;
		// A change in item count resets the list; the same count only refreshes the existing
		// cells' data.
		if (scrollModule.dataList == null || scrollModule.dataList.Count != dataList.Count)
			scrollModule.SetDataList(dataList);
        else
			scrollModule.RefreshDataList(dataList);
	}
	public void RefreshDisplay(){
		if (dataList != null)
			scrollModule.RefreshDisplayData();
	}

	public void UpdateCell(GameObject go , object data)
    {
        if (go != null && data != null)
        {
            // Any exception while filling a cell, such as data that is not ShopItemData, is caught
            // and ignored.
            try
            {
                ShopItemCell cell = go.GetComponent<ShopItemCell>();
                cell.SetData((ShopItemData)data);
                cell.onClickCallBack = onClickCallBack;
            }
            catch
            { }
        }
	}
}
