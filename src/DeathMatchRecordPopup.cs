/*
 * Lists the player's death-match records newest first in a pooled scroll. Tapping a record fetches
 * its detail through the manager and opens the detail popup in replay form. initPage must run
 * before any rows can be drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DeathMatchRecordPopup : PopupPageContainer
{
    public UIScrollModule recordScroll;

    public void initPage()
    {
        StartCoroutine(recordScroll.initPool(5, RecordCellUpdate, 1, 2));
    }

    public void SetupRecordList(Dictionary<int, DeathMatchRecord> recordList)
    {
        // Ordered by descending recordID, so IDs 3, 7, 5 show as 7, 5, 3, then cast to object for
        // the scroll module.
        var recordDataList = recordList.Values
            .OrderByDescending(x => x.recordID)
            .Cast<object>()
            .ToList();
        recordScroll.SetDataList(recordDataList);
    }

    private void RecordCellUpdate(GameObject go, object data)
    {
        var recordCell = go.GetComponent<DeathMatchPlayerCell>();
        recordCell.SetupPlayerData((DeathMatchRecord)data);
        recordCell.onClickCell = onClickRecord;
    }

    private void onClickRecord(object sender)
    {
        // The manager supplies the detailed record to the callback, which opens the popup.
        DeathMatchManager.instance.GetRecordDeatil((DeathMatchRecord)sender, (recordData) =>
        {
            var deathMatchRecordDetailPopup = CommonMethod.ShowPopUpPage(Resources.Load("Prefabs/Pages UI/DeathMatch/DeathMatchRecordDetailPopup") as GameObject, false);
            if (deathMatchRecordDetailPopup.GetComponent<DeathMatchRecordDetailPopup>() != null)
            {
                var recordPage = deathMatchRecordDetailPopup.GetComponent<DeathMatchRecordDetailPopup>();
                recordPage.SetupRecordDetail(recordData);
            }
        });
    }
}
