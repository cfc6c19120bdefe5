/*
 * Shows a summon result for one pet or god, or for a list of them, naming the first entry and its
 * fragment count. It wires the close button to Finish. Finish clears OnFinished before it destroys
 * the page and then runs the saved callback, so a second Finish does not run it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The result screen of one pet or god (or a list of them): "SummonResultClose" ends it, calls
/// OnFinished and goes away.
/// </summary>
public class SummonResultPageController : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel fragmentLabel;
    public GameObject closeButton;
    public Action OnFinished;

    readonly List<SummonPetData> results = new List<SummonPetData>();
    public List<SummonPetData> Results { get { return results; } }

    public void SetResultDetail(string petID, bool isGod, int fragments)
    {
        results.Clear();
        // A fragment count above 0 makes this a fragment reward of that count; otherwise it is a
        // whole pet or god counted as 1. For example, isGod with 20 fragments gives GodFragment
        // x20.
        results.Add(new SummonPetData(isGod ? (fragments > 0 ? RewardType.GodFragment : RewardType.GodPet) : (fragments > 0 ? RewardType.PetFragment : RewardType.Pet), petID, fragments > 0 ? fragments : 1));
        Show();
    }

    public void SetMultiResultDetail(int machineId, List<SummonPetData> list)
    {
        results.Clear();
        results.AddRange(list);
        Show();
    }

    void Show()
    {
        gameObject.name = "SummonResultPage";
        SummonPetData first = results.Count > 0 ? results[0] : null;
        nameLabel.text = first == null ? string.Empty : Converter.GetAssetName(first.DataReward.RewardType, first.PetID);
        fragmentLabel.text = first != null && first.Fragments > 0 ? "+" + first.Fragments : string.Empty;
        // Without a close button, an empty child object is created to receive the click listener.
        if (closeButton == null) { closeButton = new GameObject(); closeButton.transform.parent = transform; }
        closeButton.name = "SummonResultClose";
        UIEventListener.Get(closeButton).onClick = (g) => Finish();
    }

    public void Finish()
    {
        Action done = OnFinished;
        OnFinished = null;
        Destroy(gameObject);
        if (done != null) done();
    }
}
