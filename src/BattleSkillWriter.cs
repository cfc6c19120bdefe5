/*
 * Collects the skills cast in a round with their effect codes, and writes them as a SimpleJSON
 * array of objects in list order; Reset clears the list for reuse.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>The record of a round's skills: who cast which skill and the effect codes it applied.</summary>
public class BattleSkillWriter
{
    public class Affect
    {
        public string id;
    }

    public class Skill
    {
        public string serial;
        public string id;
        public List<Affect> affect = new List<Affect>();

        public JSONNode Write()
        {
            var n = new JSONClass();
            n["serial"] = serial ?? string.Empty;
            n["id"] = id ?? string.Empty;
            var arr = new JSONArray();
            // Each affect becomes a bare string in the "affect" array, and a null id is written as
            // empty.
            foreach (var a in affect) arr.Add(new JSONData(a.id ?? string.Empty));
            n["affect"] = arr;
            return n;
        }
    }

    public List<Skill> list = new List<Skill>();

    public void Reset()
    {
        list.Clear();
    }

    public JSONNode Write()
    {
        var arr = new JSONArray();
        foreach (var s in list) arr.Add(s.Write());
        return arr;
    }
}
