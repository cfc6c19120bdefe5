/*
 * Builds random display names by joining one entry from fakeA with one from fakeB. Awake seeds the
 * generator and replaces either list with a JSON string array from the app's persistent data
 * folder when such a file exists; otherwise the built-in list is kept.
 */
using System;
using System.IO;
using UnityEngine;

public class RandomNamer : MonoBehaviour
{
    private System.Random rand;
    public string[] fakeA = new string[] { "暗黑", "血染", "滅世的", "無限的", "正義的", "禁忌的", "不滅的", "邪惡的", "宿命的", "審判", "絕望的", "終戰的", "奪命", "叛逆的", "終焉的", "無課的", "重課的", "真紅之", "蒼藍的", "無妄的", "狂妄的", "百合", "歡樂的", "極北", "無垢的", "黃色的", "罪惡的", "閃耀的", "沒有頭髮的", "降魔的", "黑色的", "追尋真理的", "單身的", "絕對的", "傾國的", "命運的", "月下的", "值得信賴的", "沒有錢的", "肌渴的", "花心的", "傳說的", "創世的", "異世界的", "不健康的", "落難的", "稀世的", "落難的", "禿頭的", "實力超群的" };
    public string[] fakeB = new string[] { "魔法師", "真名", "星河", "天帝", "真眼", "北極星", "天使", "墮天使", "大天使", "帝王", "王", "魔王", "魔神", "小王子", "王子", "死神", "亡靈", "軍師", "滅紅塵", "星雲", "書生", "魯蛇", "社長", "閃電", "閃光", "老師", "窮學生", "土豪", "野蠻人", "戰士", "女武神", "騎士", "山賊", "英雄", "聖騎士", "少女", "劍士", "教徒", "探求者", "使徒", "挑戰者", "星靈使", "天才", "學生", "工程師", "主人公", "鄉民", "智將", "操靈使", "大師" };

    void Awake()
    {
        rand = new System.Random();
        fakeA = LoadFromFile("randnameA.conf") ?? fakeA;
        fakeB = LoadFromFile("randnameB.conf") ?? fakeB;
    }

    string[] LoadFromFile(string filename)
    {
        // Looked up under Assets inside Application.persistentDataPath. A missing file returns
        // null, so Awake falls back to the default array.
        string path = Application.persistentDataPath + "/Assets/" + filename;
        if (File.Exists(path))
        {
            string jsonData = File.ReadAllText(path);
            return LitJson.JsonMapper.ToObject<string[]>(jsonData);
        }
        return null;
    }

    public string GetName()
    {
        // Each list must hold at least one entry: rand.Next of 0 returns 0, and indexing an empty
        // array then throws.
        string a = fakeA[rand.Next(fakeA.Length)];
        string b = fakeB[rand.Next(fakeB.Length)];
        return a + b;
    }
}
