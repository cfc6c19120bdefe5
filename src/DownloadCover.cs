/*
 * Shows one pet at a time, with its big image and name, from the pets that
 * SceneLoading.WhichPetsExist reports, plus a row of dot sprites marking the current one. Awake
 * builds one dot per pet, picks a start index from elapsed real time, then steps right until an
 * image loads or every pet has been tried.
 */
using UnityEngine;
using System.Collections.Generic;

public class DownloadCover : MonoBehaviour {

    //----------------[ Fields ]----------------
    public string showPet = string.Empty;
    public ImageFromFile petImage;
    public UILabel petName;

    public UIGrid gridDots;
    public List<UISprite> dots = new List<UISprite>();
    public int showIdx = 0;
    Dictionary<string,string> petDict;
    List<string> petList;

    [Header("- Prefabs -")]
    public GameObject prefabDot;

    //----------------[ MonoBehaviour ]----------------

    void Awake() {
        petDict = SceneLoading.WhichPetsExist();
        petList = new List<string>(petDict.Keys);
        int count = petList.Count;

        for (int i = 0; i < count; i++) {
            GameObject dot = GameObject.Instantiate(prefabDot);
            dot.name = "Dot" + (i+1).ToString("00");
            dot.transform.parent = gridDots.transform;
            dot.transform.Reset();
            dots.Add(dot.GetComponent<UISprite>());
        }
        gridDots.repositionNow = true;

        // With no pets, stopping here avoids a modulo by zero below.
        if (count == 0) {
            return;
        }

        // The cast applies before the modulo: 7.9 seconds with 3 pets gives 7 % 3 = 1, and if no
        // texture is loaded yet, the loop's first step shows index 2.
        showIdx = (int)Time.realtimeSinceStartup % count;
        int tries = 0;
        // The tries++ < count check caps attempts at one pass over the pets, so the loop ends if
        // no image ever loads.
        while (petImage.tex == null && tries++ < count) {
            OnClick_Right();
        }
    }

    //----------------[ Public/Internal Methods ]----------------

    public void ChangePet(int idx) {
        // Wraps out-of-range indices: any negative index becomes the last pet, and any index at or
        // past the end becomes the first.
        if (idx < 0) {
            idx = petList.Count - 1;
        }
        else if (idx >= petList.Count) {
            idx = 0;
        }
        string key = petList[idx];
        ChangePet(key, petDict[key]);
        showIdx = idx;

        string spriteOn = "Dot_On";
        string spriteOff = "Dot_Off";
        for (int i = 0; i < dots.Count; i++) {
            if (dots[i] != null) {
                dots[i].spriteName = (i != showIdx) ? spriteOff : spriteOn;
            }
        }
    }

    public void ChangePet(string key, string name) {
        petImage.LoadTex("/pets/Pet" + key + "/Pet" + key + "_Big.png");
        petName.text = name;
    }

    public void OnClick_Left() {
        ChangePet(showIdx - 1);
    }

    public void OnClick_Right() {
        ChangePet(showIdx + 1);
    }
}
