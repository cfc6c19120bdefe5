/*
 * Turns a skill affect into its effect on the battle. Each affect carries a string type ID, and a
 * per-instance lookup table maps that ID to a compact case index. checkAffectProperties switches
 * on that index. Most cases pick targets, build a buff with the matching SkillN helper and pass it
 * to the caller's AddBuff callback. Other cases heal, change skill cooldowns, move buffs between
 * pets, or run an activation check whose result is returned at once. Any call that reaches the end
 * of the switch is logged to the sender's skillWriter, when one is attached, and returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using GameEngine_Pet.Skill;
using KizunaAffect;

public partial class CoreGameSystem : MonoBehaviour
{
    /// <summary>
    /// Lookup from affect type ID string to case index. It is built by the static factory in the
    /// field initializer, so each CoreGameSystem instance gets its own dictionary before any of its
    /// methods run. The field is protected and not readonly, so subclasses can read or replace it.
    /// </summary>
    protected Dictionary<string, int> _SKILL_SWITCHED = CreateSkillSwitchTable(); 
    /// <summary>
    /// Builds the ID-to-case table used by the switch in checkAffectProperties. Keys must be
    /// unique: Dictionary.Add throws ArgumentException on a repeated key, which would fail the
    /// field initializer and so the component's construction. Values need not be unique. Several
    /// IDs share an index so they run the same case, and case 109 tells its two IDs apart by the
    /// string itself.
    /// </summary>
    static Dictionary<string, int> CreateSkillSwitchTable()
    {
        Dictionary<string, int> ret = new Dictionary<string, int>();
        // Keys are compared as exact ordinal strings, so "02" or " 2" would not match "2". The
        // switch receives -1 for any key not listed, which no case handles.
        ret.Add("2", 0);
        ret.Add("6", 1);
        ret.Add("9", 2);
        ret.Add("61", 3);
        // "61", "10" and "90" all map to index 3, so these three affect types share one case and
        // behave the same.
        ret.Add("10", 3);
        ret.Add("90", 3);
        ret.Add("11", 4);
        ret.Add("12", 5);
        ret.Add("13", 6);
        ret.Add("14", 7);
        ret.Add("17", 8);
        ret.Add("18", 9);
        ret.Add("19", 10);
        ret.Add("20", 11);
        ret.Add("21", 12);
        ret.Add("22", 13);
        ret.Add("23", 14);
        ret.Add("24", 15);
        ret.Add("25", 16);
        ret.Add("26", 17);
        ret.Add("27", 18);
        // "27" and "28" both resolve to index 18, so both run the same case.
        ret.Add("28", 18);
        ret.Add("29", 19);
        ret.Add("30", 20);
        ret.Add("31", 21);
        ret.Add("32", 22);
        ret.Add("33", 23);
        ret.Add("34", 24);
        ret.Add("35", 25);
        ret.Add("36", 26);
        ret.Add("37", 27);
        ret.Add("38", 28);
        ret.Add("39", 29);
        ret.Add("40", 30);
        ret.Add("41", 31);
        ret.Add("42", 32);
        ret.Add("43", 33);
        ret.Add("44", 34);
        ret.Add("45", 35);
        ret.Add("46", 36);
        ret.Add("47", 37);
        ret.Add("50", 38);
        ret.Add("51", 39);
        ret.Add("52", 40);
        ret.Add("62", 41);
        ret.Add("63", 42);
        ret.Add("64", 43);
        ret.Add("65", 44);
        ret.Add("66", 45);
        ret.Add("67", 46);
        ret.Add("68", 47);
        ret.Add("69", 48);
        ret.Add("70", 49);
        ret.Add("72", 50);
        ret.Add("73", 51);
        ret.Add("74", 52);
        ret.Add("75", 53);
        ret.Add("76", 54);
        ret.Add("77", 55);
        ret.Add("78", 56);
        ret.Add("79", 57);
        ret.Add("80", 58);
        ret.Add("81", 59);
        ret.Add("82", 60);
        ret.Add("83", 61);
        ret.Add("84", 62);
        ret.Add("85", 63);
        ret.Add("86", 64);
        ret.Add("87", 65);
        ret.Add("88", 66);
        ret.Add("89", 67);
        ret.Add("91", 68);
        ret.Add("92", 69);
        ret.Add("93", 70);
        ret.Add("94", 71);
        ret.Add("95", 72);
        ret.Add("96", 73);
        ret.Add("97", 74);
        ret.Add("98", 75);
        ret.Add("99", 76);
        // Index 77 is the case that adds Skill106's buff to the sender itself.
        ret.Add("106", 77); // 스텟 배율 버프
        ret.Add("113", 78);
        ret.Add("114", 79);
        ret.Add("115", 80);
        ret.Add("116", 81);
        // "2015" shares index 81 with "116", so both run the case that builds Skill116's buff and
        // adjusts the player's remaining moves.
        ret.Add("2015", 81);
        ret.Add("118", 82);
        ret.Add("119", 83);
        ret.Add("121", 84);
        ret.Add("122", 85);
        ret.Add("123", 86);
        ret.Add("126", 87);
        ret.Add("127", 88);
        ret.Add("128", 89);
        ret.Add("129", 90);
        ret.Add("130", 91);
        ret.Add("131", 92);
        ret.Add("132", 93);
        ret.Add("133", 94);
        ret.Add("134", 95);
        ret.Add("136", 96);
        ret.Add("137", 97);
        ret.Add("138", 98);
        ret.Add("140", 99);
        ret.Add("141", 100);
        ret.Add("142", 101);
        ret.Add("143", 102);
        ret.Add("145", 103);
        ret.Add("147", 104);
        ret.Add("149", 105);
        ret.Add("150", 106);
        ret.Add("151", 107);
        // "159" is inserted ahead of "153" but still gets index 108. Only the index matters to the
        // switch, because a dictionary lookup does not depend on insertion order.
        ret.Add("159", 108);
        ret.Add("153", 109);
        // "153" and "158" both map to 109. That case passes true to Skill153_CreateBuff only when
        // the ID is exactly "158".
        ret.Add("158", 109);
        ret.Add("154", 110);
        ret.Add("155", 111);
        ret.Add("156", 112);
        ret.Add("157", 113);
        ret.Add("160", 114);
        ret.Add("162", 115);
        ret.Add("163", 116);
        ret.Add("168", 117);
        ret.Add("170", 118);
        ret.Add("171", 119);
        ret.Add("172", 120);
        //-------------------
        ret.Add("202", 121);
        // The 205–216 block continues the indices straight on from 121, so indices stay contiguous
        // with no gaps in the numbering.
        ret.Add("205", 122);
        ret.Add("206", 123);
        ret.Add("207", 124);
        ret.Add("208", 125);
        ret.Add("209", 126);
        ret.Add("210", 127);
        ret.Add("211", 128);
        ret.Add("212", 129);
        ret.Add("213", 130);
        ret.Add("214", 131);
        ret.Add("215", 132);
        ret.Add("216", 133);
        //-----------
        ret.Add("401", 134);
        // The 401–432 IDs take indices 134–165 in order, one per ID.
        ret.Add("402", 135);
        ret.Add("403", 136);
        ret.Add("404", 137);
        ret.Add("405", 138);
        ret.Add("406", 139);
        ret.Add("407", 140);
        ret.Add("408", 141);
        ret.Add("409", 142);
        ret.Add("410", 143);
        ret.Add("411", 144);
        ret.Add("412", 145);
        ret.Add("413", 146);
        ret.Add("414", 147);
        ret.Add("415", 148);
        ret.Add("416", 149);
        ret.Add("417", 150);
        ret.Add("418", 151);
        ret.Add("419", 152);
        ret.Add("420", 153);
        ret.Add("421", 154);
        ret.Add("422", 155);
        ret.Add("423", 156);
        ret.Add("424", 157);
        ret.Add("425", 158);
        ret.Add("426", 159);
        ret.Add("427", 160);
        ret.Add("428", 161);
        ret.Add("429", 162);
        ret.Add("430", 163);
        ret.Add("431", 164);
        ret.Add("432", 165);
        //-----------
        ret.Add("700", 166);
        // The 700–710 IDs take indices 166–176.
        ret.Add("701", 167);
        ret.Add("702", 168);
        ret.Add("703", 169);
        ret.Add("704", 170);
        ret.Add("705", 171);
        ret.Add("706", 172);
        ret.Add("707", 173);
        ret.Add("708", 174);
        ret.Add("709", 175);
        ret.Add("710", 176);
        //-----------
        ret.Add("801", 177);
        // The 801–834 block is numbered consecutively, except that 831 and 832 are absent, so 833
        // and 834 take 207 and 208.
        ret.Add("802", 178);
        ret.Add("803", 179);
        ret.Add("804", 180);
        ret.Add("805", 181);
        ret.Add("806", 182);
        ret.Add("807", 183);
        ret.Add("808", 184);
        ret.Add("809", 185);
        ret.Add("810", 186);
        ret.Add("811", 187);
        ret.Add("812", 188);
        ret.Add("813", 189);
        ret.Add("814", 190);
        ret.Add("815", 191);
        ret.Add("816", 192);
        ret.Add("817", 193);
        ret.Add("818", 194);
        ret.Add("819", 195);
        ret.Add("820", 196);
        ret.Add("821", 197);
        ret.Add("822", 198);
        ret.Add("823", 199);
        ret.Add("824", 200);
        ret.Add("825", 201);
        ret.Add("826", 202);
        ret.Add("827", 203);
        ret.Add("828", 204);
        ret.Add("829", 205);
        ret.Add("830", 206);
        ret.Add("833", 207);
        ret.Add("834", 208);
        // The four-digit IDs continue from 209. "2015" is absent here because it was already added
        // above with index 81, and adding it again would throw.
        ret.Add("2010", 209);
        ret.Add("2012", 210);
        ret.Add("2021", 211);
        ret.Add("2022", 212);
        ret.Add("2023", 213);
        ret.Add("9999", 214);
        // The last entry gives the highest index, 215. A new affect type needs both a new key here
        // and a matching case in the switch. Without the case, the ID is only logged and the
        // method returns true.
        ret.Add("98009201", 215); 
        // The finished dictionary is returned to the field initializer, which keeps it for the
        // lifetime of the instance.
        return ret;
    }
    /// <summary>
    /// Applies one affect from sender according to pp.Type.ID. The caller-supplied AddBuff decides
    /// how a built buff is attached, and this method only creates buffs and chooses targets. A
    /// false return comes only from case 20 or from a case that returns an activation check. Every
    /// other path, including unknown IDs and cases that do nothing, returns true. isPassive turns
    /// on duplicate guards in many cases, and isGlyphBuff is read only by case 3.
    /// </summary>
    protected bool checkAffectProperties(Pet sender, EffectProperty_v2 pp, bool isPassive, Action<Pet, Status_Buff> AddBuff, bool isGlyphBuff = false)
    {
        // A null ID goes straight to -1 without a lookup. Otherwise TryGet is given -1 as the
        // fallback. No case handles -1, so such affects skip the switch and are only logged.
        switch(pp.Type.ID == null ? -1 : _SKILL_SWITCHED.TryGet(pp.Type.ID, -1))
        {
            case 0:
                // With isPassive false a Buff2 is always added. With isPassive true, targets that
                // already carry an active, skill-applied Buff2 are skipped, so repeated passive
                // triggers don't stack it.
                foreach(var target in Skill2_GetTargets(sender, pp))
                    if(!isPassive || !target.AnyBuff<Buff2>(active:true, passive:false, skillin:true))
                        AddBuff(target, Skill2_CreateBuff(sender, pp, target));
                break;
            case 23:
                // Returns directly, so the skillWriter log at the end is skipped for this affect.
                return Skill33_GetActivate(sender, pp);
            case 1: //제거
                foreach(var target in Skill6_GetTargets(sender, pp))
                {
                    bool isthrow = false;
                    // Looks for an immunity buff on the target before removing anything. The flags
                    // passed to GetAllBuffs select which buff groups are scanned.
                    foreach(var ib in target.GetAllBuffs<Buff423>(true, true, true))
                    {
                        // skillActive is called on each Buff423 in turn only until one returns
                        // true, because the loop breaks on the first success. Later Buff423
                        // instances are not consulted.
                        isthrow |= ib.skillActive();
                        if(isthrow)
                        {
                            // Glyph-sourced immunity also plays the target's passive effect before
                            // the localized "immune" text is shown.
                            if(ib.isGlyphEffect)
                                ShowPassiveEffect(target);
                            displayBuffText(Localization.Get("immune"), target, 0);
                            break;
                        }
                    }
                    // Only targets with no active immunity have buffs removed. An immune target is
                    // left untouched but still counts as processed.
                    if(!isthrow)
                        Skill6_BuffRemove(this, sender, pp, target);
                }
                break;
            case 2: //n포커당 간격 1 이상(제자리 포함) 첫째 펫 혼란
                // The three booleans differ from case 3's call only in the second flag, so these
                // two cases share Skill10's buff builder but use different target selection.
                foreach(var target in SC_FindTargets(sender, pp, true, true, false))
                    AddBuff(target, Skill10_CreateBuff(sender, pp, target));
                break;
            case 3: //자신 뒤 1칸 혼란
                foreach(var target in SC_FindTargets(sender, pp, true, false, false))
                    AddBuff(target, Skill10_CreateBuff(sender, pp, target));
                // Only the glyph-triggered variant sets showEffectAfterMoveIn on the sender. The
                // buffs themselves are added the same way either way.
                if(isGlyphBuff)
                    sender.showEffectAfterMoveIn = true;
                break;
            case 4: //플레이어 뭔가 적용
                // The targets here come from Skill11_GetPlayers, and a null buff from the builder
                // is skipped rather than passed to AddBuff.
                foreach(var player in Skill11_GetPlayers(sender, pp))
                {
                    var b1 = Skill11_CreateBuff(sender, pp, player);
                    if(b1 != null)
                        AddBuff(player, b1);
                }
                break;
            case 5: //제한
                // Self-only cases such as this one pass the sender both as source and as
                // recipient, with no duplicate guard.
                AddBuff(sender, Skill12_CreateBuff(sender, pp));
                break;
            case 6: //제한해제
                AddBuff(sender, Skill13_CreateBuff(sender, pp));
                break;
            case 7: // 제한
                foreach(var target in Skill14_GetTargets(sender, pp))
                {
                    // The builder may return null for a target, which means that target gets
                    // nothing. The null check keeps AddBuff from ever receiving null here.
                    var b7 = Skill14_CreateBuff(sender, pp, target);
                    if(b7!=null)
                        AddBuff(target, b7);
                }
                break;
            case 8: //블록드랍 특정색 고정
                {
                    var b8 = Skill17_CreateBuff(sender, pp);
                    if(b8 != null) AddBuff(sender, b8);
                }
                break;
            case 9: //환원
                foreach(var target in Skill18_GetTargets(sender, pp))
                {
                    var b9 = Skill18_CreateBuff(sender, pp, target);
                    if(b9 !=null) AddBuff(target, b9);
                }
                break;
            case 10: //이동제한
                // Unlike most guards, this one checks the sender, not a target, for an existing
                // active BuffBlockExchange.Buff19 before adding another.
                if(!isPassive || !sender.AnyBuff<BuffBlockExchange.Buff19>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill19_CreateBuff(sender, pp));
                break;
            case 11: //특정색 강제배치
                foreach(var target in Skill20_GetTargets(sender, pp))
                    AddBuff(target, Skill20_CreateBuff(sender, pp, target));
                break;
            case 12: //특정색 루틴 강제배치
                foreach(var target in Skill21_GetTargets(sender, pp))
                    AddBuff(target, Skill21_CreateBuff(sender, pp, target));
                break;
            case 13: // 일정 라운드 마다 글리프 충전
                AddBuff(sender, Skill22_CreateBuff(sender, pp));
                break;
            case 14: //방어 0
                foreach(var target in Skill23_GetTargets(sender, pp))
                    AddBuff(target, Skill23_CreateBuff(sender, pp, target));
                break;
            case 15: //공격 0
                foreach(var target in Skill24_GetTargets(sender, pp))
                    AddBuff(target, Skill24_CreateBuff(sender, pp, target));
                break;
            case 16: //회복 0
                foreach(var target in Skill25_GetTargets(sender, pp))
                    AddBuff(target, Skill25_CreateBuff(sender, pp, target));
                break;
            case 17: //블록강화 확률o
                foreach(var target in Skill26_GetTargets(sender, pp))
                    AddBuff(target, Skill26_CreateBuff(sender, pp, target));
                break;
            case 18: //상단 스위치
                AddBuff(sender, Skill27_CreateBuff(sender, pp));
                break;
            case 19: //유닛 배열 강제 교체
                AddBuff(sender, Skill29_CreateBuff(sender, pp));
                break;
            case 20: //m+1번째 턴 n턴간 i게이지 소모 개별 펫 버프
                // The only case that returns false on its own: when Skill30's activation check
                // fails, the method exits early and the log entry is skipped. A successful check
                // falls through to the log and returns true.
                if(!Skill30_ChargeAccGetActivate(sender, pp))
                    return false;
                break;
            case 21: //정확히 m번째 라운드 n라운드간 i게이지 소모 스킬
                {
                    // Skill31's builder may return null when it decides not to apply, and then no
                    // buff is added.
                    var b21 = Skill31_ChargeAccGetBuff(sender, pp);
                    if(b21!=null) AddBuff(sender, b21);
                }
                break;
            case 22: //수정한몸 생겼다 사라지는 패시브
                // The activation result of Skill32 is returned as is, and the log is skipped.
                return Skill32_ChangeBodyGetActivate(sender, pp);
            case 24: //라운드 수에 반비례해서 스킬쿨 n줄임 해당 펫 하나만
                // Same early-return pattern: the caller sees Skill34's activation result directly.
                return Skill34_SkillCDReductionPerRound_GetActivate(sender, pp);
            case 25: //해당턴에 n번 행동 제한
                AddBuff(sender, Skill35_CreateBuff(sender, pp));
                break;
            case 26: //0고정
                foreach(var target in Skill36_GetTargets(sender, pp))
                    AddBuff(target, Skill36_CreateBuff(sender, pp, target));
                break;
            case 27: //1고정
                foreach(var target in Skill37_GetTargets(sender, pp))
                    AddBuff(target, Skill37_CreateBuff(sender, pp, target));
                break;
            case 28: //2고정
                // Targets come from Skill38_GetTargets, but each buff is built by
                // Skill37_CreateBuff, the same builder case 27 uses.
                foreach(var target in Skill38_GetTargets(sender, pp))
                    AddBuff(target, Skill37_CreateBuff(sender, pp, target));
                break;
            case 29: // 유닛 첫턴 / 재진입시 n번 공격(스킬 공격 한번)
                foreach(var target in Skill39_GetTargets(sender, pp))
                {
                    // Each target receives two separate buffs, the Skill39 one first and then the
                    // Skill39B one, through two AddBuff calls.
                    AddBuff(target, Skill39_CreateBuff(sender, pp, target));
                    AddBuff(target, Skill39B_CreateBuff(sender, pp, target));
                }
                break;
            case 30: //전투 시작 액티브 스킬
                foreach(var target in Skill40_GetTargets(sender, pp))
                    Skill40_OnActive(sender, pp, target);
                break;
            case 31: //전투 시작 패시브 스킬
                foreach(var target in Skill41_GetTargets(sender, pp))
                    Skill41_OnAdd(sender, pp, target);
                break;
            case 32: //n번 공격했을때 펫 회복 true인 경우 개별 펫 버프
                AddBuff(sender, Skill42_CreateBuff(sender, pp));
                break;
            case 33: //공격 1 // 특정펫 고정 n배 True일때만
                foreach(var target in Skill43_GetTargets(sender, pp))
                    AddBuff(target, Skill43_CreateBuff(sender, pp, target));
                break;
            case 34: //상태액션주기 1
                foreach(var target in Skill44_GetTargets(sender, pp))
                    AddBuff(target, Skill44_CreateBuff(sender, pp, target));
                break;
            case 35: //신수 상호작용
                {
                    // A player-side sender uses _godPet and any other sender uses _enemyGodPet. If
                    // that side has none, the case adds nothing but still logs and returns true.
                    var godPet = sender.IsPlayer ? _godPet : _enemyGodPet;
                    if(godPet != null)
                    {
                        var targets = Skill45_GetTargets(sender, pp);
                        foreach(var target in targets)
                        {
                            // The passive guard is checked per target, so one target that already
                            // holds an active Buff45 does not block the others.
                            if(!isPassive || !target.AnyBuff<Buff45>(active:true, passive:false, skillin:true))
                                AddBuff(target, Skill45_CreateBuff(sender, pp, target, godPet));
                        }
                    }
                }
                break;
            case 36: //n라운드 마다 n턴간 m칸 이동
                // Targets are only looked up after Skill46's activation check passes. The numeric
                // arguments to SC_FindTargets are fixed rather than read from pp.
                if(Skill46_GetActivate(sender, pp))
                {
                    var targetsSkill46 = SC_FindTargets(sender, 1, 2, 0, 0);
                    foreach(var target in targetsSkill46)
                        AddBuff(target, Skill46_CreateBuff(sender, pp, target));
                }
                break;
            case 37: //라운드 n - 라운드 m 구간 제외하고 n턴간 m칸 이동
                // Targets are picked and buffed only while Mode.moveRound is below 1. From 1
                // upward the case adds nothing.
                if(Mode.moveRound < 1)
                {
                    var targetsSkill47 = SC_FindTargets(sender, 1, 2, 0, 0);
                    foreach(var target in targetsSkill47)
                        AddBuff(target, Skill47_CreateBuff(sender, pp, target));
                }
                break;
            case 38:
                {
                    // The heal amount is worked out only when at least one pet is affected, so
                    // Skill50_RemoveBuffheal isn't called for an empty target list.
                    var influencedPet = Skill50_GetTargets(sender, pp);
                    if(influencedPet.Count > 0)
                    {
                        float health = Skill50_RemoveBuffheal(sender, pp);
                        // The Kizuna heal boost is added to the base amount rather than multiplied
                        // in. For example, a base of 100 and a boost result of 20 give every
                        // target 120. The amount is computed once and reused for each target.
                        if(sender.kizunaOpen) health += AffectSkill.GetBoost<AffectSkill.Heal>(sender, health);                    
                        foreach(Pet Target_influenced in influencedPet)
                        {
                            // Enemy pets are healed through healOnPet, and all other pets through
                            // healOnPlayer.
                            if(Target_influenced.IsEnemy)
                                healOnPet(health, Target_influenced, true, true);
                            else healOnPlayer(health, Target_influenced);
                            // Remove140 runs per target only for active use. Passive triggers keep
                            // whatever it would remove.
                            if(!isPassive)
                                Remove140(Target_influenced);
                        }
                        // 사망판단
                        WillDeadThisRound();
                    }
                }
                break;
            case 39: // 금지된 색을 강제로 주는 스킬
                foreach(var TargetSkill51 in Skill51_GetTargets(sender, pp))
                    Skill51_OnAdd(sender, pp, TargetSkill51);
                break;
            case 40: //n턴간 강제이동 블록교환 잠금해제
                AddBuff(sender, Skill52_CreateBuff(sender, pp));
                break;
            case 41: //n확률로 펫 콤보수 n% 감소, 콤보3회 이하인 경우만 해당
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill62_CreateBuff(sender, pp, target));
                break;
            case 42: //n 만큼 공격 n% 이하 감소
                foreach(var target in SC_FindTargets(sender, pp))
                    Skill63_BuffAdd(sender, pp, target);
                break;
            case 43:
                {
                    // float value of percent.
                    var condition = Mathf.Clamp01(pp.AffectValues[0].Value / 100f);
                    var checkstate = true;
                    // An AffectFactions[1] ID of 2 compares the opposing side's percent, and any
                    // other ID compares the sender's own side. The condition holds when that
                    // percent is at least the threshold, since CompareTo returns 0 or more.
                    // AffectFactions needs at least two entries.
                    if(sender.IsPlayer)
                        checkstate = pp.AffectFactions[1].ID == 2
                            ? Mode.GetEnemyPercent()   .CompareTo(condition) >= 0
                            : Mode.GetPlayerPercent()  .CompareTo(condition) >= 0;
                    else
                        checkstate = pp.AffectFactions[1].ID == 2
                            ? Mode.GetPlayerPercent()  .CompareTo(condition) >= 0
                            : Mode.GetEnemyPercent()   .CompareTo(condition) >= 0;
                    // Every target gets exactly one buff: Skill64's when the threshold held,
                    // otherwise the fallback buff. The check is made once before the loop, so all
                    // targets get the same kind.
                    foreach(var target in SC_FindTargets(sender, pp))
                    {
                        if(checkstate) AddBuff(target, Skill64_CreateBuff(sender, pp, target));
                        else AddBuff(target, Skill64_FallBackCreateBuff(sender, pp, target));
                    }
                }
                break;
            case 44: //ai값
                // Index 44 deliberately applies nothing here but still reaches the log and returns
                // true.
                break;
            case 45: // 드는 힘에 비례해 공격력 % 증가
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill66_CreateBuff(sender, pp, target));
                break;
            case 46: // 적 중 특정 속성을 가진 적 n명에게 m% 이하 공격력 감소
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill67_CreateBuff(sender, pp, target));
                break;
            case 47: // 적 중 특정 속성을 가진 적 n명에게 n 이상
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill68_CreateBuff(sender, pp, target));
                break;
            case 48: // 상대 n명에게 n점 이상 데이지 소모
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill69_CreateBuff(sender, pp, target));
                break;
            case 49: //n라운드 마다 팀에 n개 공급
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill70_CreateBuff(sender, pp, target));
                break;
            case 50:
                // Unlike the usual guard, this checks passive Buff72 instances and ignores
                // isPassive. The sender receives at most one such passive buff however often the
                // case runs.
                if(!sender.AnyBuff<Buff72>(active:false, passive:true, skillin:true))
                    AddBuff(sender, Skill72_CreateBuff(sender, pp));
                break;
            case 51: //콤보 / 턴 수 이상의 이동 시 n턴 간 펫의 공격력 n% 이상 증가 개별 펫 버프
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill73_CreateBuff(sender, pp));
                break;
            case 52: //특정 블록좌표에 포커스 걸림
                if(!isPassive || !sender.AnyBuff<Buff74>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill74_CreateBuff(sender, pp));
                break;
            case 53: //펫의 속성을 서로 교환하면 상대의 테마가 내 팀에 영향을 미치게 함. 그 역도 마찬가지
                foreach(var target in SC_FindTargets(sender, pp))
                {
                    // Two mirrored buffs are built with sender and target swapped, then linked
                    // through other in both directions before either is added. Each side can then
                    // reach its partner once attached.
                    var restrictSender = Skill75_CreateBuff(sender, pp, target);
                    var restrictTarget =  Skill75_CreateBuff(target, pp, sender);
                    restrictSender.other = restrictTarget;
                    restrictTarget.other = restrictSender;
                    AddBuff(sender, restrictSender);
                    AddBuff(target, restrictTarget);
                }
                break;
            case 54: //전체 블록 i로 바꾸기
                // Every member of the sender's team gets a buff. No duplicate guard is applied.
                foreach(var target in GetTeam(sender.IsPlayer, sender.IsEnemy))
                    AddBuff(target, Skill76_CreateBuff(sender, pp, target));
                break;
            case 55: //남은 글리프 n턴 후 n개 증가
                if(!isPassive || !sender.AnyBuff<Buff77>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill77_CreateBuff(sender, pp));
                break;
            case 56: //전체 n? 0이던순간 n 증가
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill78_CreateBuff(sender, pp, target));
                break;
            case 57: //현재 확률로 가장 많은 펫의 색으로 바꾸기
                // Cases 57 through 66 all follow the same pattern: a single buff on the sender,
                // skipped during passive use if an active, skill-applied buff of that type is
                // already present.
                if(!isPassive || !sender.AnyBuff<Buff79>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill79_CreateBuff(sender, pp));
                break;
            case 58: //현재 확률로 가장 적은 펫의 색으로 바꾸기
                if(!isPassive || !sender.AnyBuff<Buff80>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill80_CreateBuff(sender, pp));
                break;
            case 59: //흰블을 다른 색으로 바꾸기.
                if(!isPassive || !sender.AnyBuff<Buff81>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill81_CreateBuff(sender, pp));
                break;
            case 60: //블록을 xx 투명 블록(깜빡이는)으로 바꾸기, 서버연동 필요.
                if(!isPassive || !sender.AnyBuff<Buff82>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill82_CreateBuff(sender, pp));
                break;
            case 61: //n번째 이동마다 n만큼 공 사라짐.
                if(!isPassive || !sender.AnyBuff<Buff83>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill83_CreateBuff(sender, pp));
                break;
            case 62: //이동할 때 n% x는 y로 바뀜
                if(!isPassive || !sender.AnyBuff<Buff84>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill84_CreateBuff(sender, pp));
                break;
            case 63: //n% 확률로 안쓰는 칸 생성
                if(!isPassive || !sender.AnyBuff<Buff85>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill85_CreateBuff(sender, pp));
                break;
            case 64: //현재 하단 블록 색과 같은 색 우선, n% 확률로 빈칸을 생성.
                if(!isPassive || !sender.AnyBuff<Buff86>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill86_CreateBuff(sender, pp));
                break;
            case 65: //n% 확률로 소멸시키는 블록 색 제한
                if(!isPassive || !sender.AnyBuff<Buff87>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill87_CreateBuff(sender, pp));
                break;
            case 66: //n% 빈칸 우선 배치
                if(!isPassive || !sender.AnyBuff<Buff88>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill88_CreateBuff(sender, pp));
                break;
            case 67: //n개 이상 연결 시 남아서 블록스택 틀로 인식
                foreach(var target in Skill89_GetTargets(sender, pp))
                    AddBuff(target, Skill89_CreateBuff(sender, pp, target));
                break;
            case 68: //이동 시 n% 확률로 다른 종류의 블록 두 개 이상을 이어붙인 블록으로 변경
                if(!isPassive || !sender.AnyBuff<Buff91>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill91_CreateBuff(sender, pp));
                break;
            case 69: //이동 시 n% 확률로 빈 공간이 생김
                if(!isPassive || !sender.AnyBuff<Buff92>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill92_CreateBuff(sender, pp));
                break;
            case 70: //n% 확률로 맨 윗줄을 색이 아니라 폭탄으로 인식.
                if(!isPassive || !sender.AnyBuff<Buff93>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill93_CreateBuff(sender, pp));
                break;
            case 71: //공격패턴 유지 두 툴 가지고 반복
                if(!isPassive || !sender.AnyBuff<Buff94>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill94_CreateBuff(sender, pp));
                break;
            case 72: //팀 전체의 n패턴 공격할때마다 n번 반복.
            // Same guard as the cases above, just indented differently.
            if(!isPassive || !sender.AnyBuff<Buff95>(active:true, passive:false, skillin:true))
                AddBuff(sender, Skill95_CreateBuff(sender, pp));
                break;
            case 73: //게이지를 1 차감하여 스킬 사용  그로기 무시
            if(!isPassive || !sender.AnyBuff<Buff96>(active:true, passive:false, skillin:true))
                AddBuff(sender, Skill96_CreateBuff(sender, pp));
                break;
            case 74: // 그로기 상태의 펫에게 버프 추가. 그로기 상태의 펫 존재 시 n증가
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill97_CreateBuff(sender, pp, target));
                break;
            case 75: //그로기 펫. 그로기 아니었으면 n 스킬쿨 추가.
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill98_CreateBuff(sender, pp, target));
                break;
            case 76: //n라운드 전진시 n번 소모?
                if(!isPassive || !sender.AnyBuff<Buff99>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill99_CreateBuff(sender, pp));
                break;
            case 77: //n%/n d/n p c/n v=n 자신. 자신의 스킬명에 붙여진 태그 n증가
                AddBuff(sender, Skill106_CreateBuff(sender, pp));
                break;
            case 78: //상대보다 공격높으면 n% 회복, 적 전체 hp>ff0000ff&&atk>ff0000ff n%회피 차감 개별 펫 버프.
                foreach(var target in Skill113_GetTargets(sender, pp))
                {
                    var b78 = Skill113_CreateBuff(sender, pp, target);
                    if(b78 != null) AddBuff(target, b78);
                }
                break;
            case 79: //필드 진입시 first move로 시작하는거 아니고, 바로 첫 move. 그 때 적 액티브 캔슬
                {
                    var b79 = Skill114_CreateBuff(sender, pp);
                    AddBuff(sender, b79);
                    // Both flags are set after AddBuff, so they are in force from the moment the
                    // buff is attached rather than set by the builder.
                    b79.FirstMove = b79.FirstRound = true;
                }
                break;
            case 80://n턴 후 n턴간
                {
                    // The first affect value is floored before use, so 2.7 raises each target's
                    // skill cooldown by 2. The true flag is passed on to IncSkillCD.
                    var skillM = Mathf.FloorToInt(pp.AffectValues[0].Value);
                    foreach(var target in Skill115_GetTargets(sender, pp))
                        target.IncSkillCD(skillM, true);
                }
                break;
            case 81: //n스텝 클리어로 바뀜.
                {
                    var b81 = Skill116_CreateBuff(sender, pp);
                    if(b81 != null)
                    {
                        // The buff receives the core, the isPassive flag and FirstRound = false
                        // before it is attached. A null buff skips the whole case.
                        b81.core = this;
                        b81.isPassive = isPassive;
                        b81.FirstRound = false;
                        if(sender.IsPlayer)
                        {
                            // For a player-side sender only, the buff's extra is truncated and
                            // added to the remaining move count before the buff is attached. For
                            // example, 5 remaining moves and an extra of 2.9 give 7.
                            var remain = MoveGetRemain();
                            remain += (int)b81.extra;
                            MoveSetRemain(remain);
                        }
                        AddBuff(sender, b81);
                    }
                }
                break;
            case 82: //리로드본체 스킬CD감소 해당 펫 대상.
                {
                    // Floor, then absolute value, so the cooldown always goes down or stays the
                    // same whatever the sign of the configured value. Both 2.5 and -2.5 come out
                    // as a reduction of 2 and 3 respectively: floor(2.5) is 2, and floor(-2.5) is
                    // -3, whose absolute value is 3.
                    var blockM = Mathf.Abs(Mathf.FloorToInt(pp.AffectValues[0].Value));
                    foreach(var target in Skill118_GetTargets(sender, pp))
                        target.IncSkillCD(-blockM);
                }
                break;
            case 83:
                // Index 83 does nothing besides logging.
                break;
            case 84: // 글리프의 회복블록 감소한 개수만큼 대상 이후 적을 회복
                AddBuff(sender, Skill121_CreateBuff(sender, pp));
                break;
            case 85:// skill122
                foreach(var buffTarget in Skill122_GetTargets(sender, pp))
                    AddBuff(buffTarget, Skill122_CreateBuff(sender, pp, buffTarget));
                break;
            case 86://Skill123
                foreach(var target in Skill123_GetTargets(sender, pp))
                    AddBuff(target, Skill123_CreateBuff(sender, pp, target));
                break;
            case 87: //damage up
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill126_CreateBuff(sender, pp, target));
                break;
            case 88: //닿으면 busy
                foreach(var target in SC_FindTargets(sender, pp))
                {
                    // The IceSeal check is made on each target. The buff is built from sender and
                    // pp alone, so all targets get equivalent buffs.
                    if(!isPassive || !target.AnyBuff<BuffNegative.IceSeal>(true, false, true))
                        AddBuff(target, Skill127_CreateBuff(sender, pp));
                }
                break;
            case 89:// skill - 방어 무시    n은 퍼센트로 입력. 1 체마 기준
                // The targets come from the sender's skill attack in progress. With no current
                // attack nothing is added.
                if(sender.CurrentSkillAttack != null)
                    foreach(var target in sender.CurrentSkillAttack.targets)
                        AddBuff(target, Skill128_CreateBuff(sender, pp, target));
                break;
            case 90: // skill129 체력 감소
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill129_CreateBuff(sender, pp, target));
                break;
            case 91: //턴 시작시 n% 확률로 유닛 pos n 흐트리기
                if(!isPassive || !sender.AnyBuff<Buff130>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill130_CreateBuff(sender, pp));
                break;
            case 92: //턴 시작시 n% 확률로 오른쪽에 있는 유닛인 경우 n칸 이동 불가 턴 시작시 n% 확률로 유닛앞에 있는 유닛이 n칸 이동 불가
                if(!isPassive || !sender.AnyBuff<Buff131>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill131_CreateBuff(sender, pp));
                break;
            case 93: //턴 시작시 n턴간 n% 확률로 랜덤 방향 n칸 이동 불가
                if(!isPassive || !sender.AnyBuff<Buff132>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill132_CreateBuff(sender, pp));
                break;
            case 94: //턴 시작시 n% 확률로 랜덤 방향 n칸 이동 불가.
                if(!isPassive || !sender.AnyBuff<Buff133>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill133_CreateBuff(sender, pp));
                break;
            case 95: //유닛 배열 이동, 확률. 연속 불가.
                if(!isPassive || !sender.AnyBuff<Buff134>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill134_CreateBuff(sender, pp));
                break;
            case 96: //재시작
                return Skill136_GetActivate(sender, pp);
            case 97:
                return Skill137_GetActivate(sender, pp);
            case 98: // skill138 용병 전체에 스킬CD 감소.
                if(!isPassive || !sender.AnyBuff<Buff138>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill138_CreateBuff(sender, pp));
                break;
            case 99: //skill 140
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill140_CreateBuff(sender, pp, target));
                break;
            case 100: // 특정 버프 있는 경우 n만큼 skill141
                {
                    // Slot 0 of pp names the buff type that must already exist. The later loop
                    // reads its buff IDs from slots 1 to 3.
                    var buffID = PP_WhereS(pp, 0,0);
                    var buffType = BuffTypeFromID(buffID);
                    var checkbuff = false;
                    // The scan uses exact type equality, so a buff whose class only derives from
                    // buffType does not count. The loop stops at the first match.
                    foreach(var lhs in GetAllBuffs<Status_Buff>(true, true, true, true, true, true))
                    {
                        if(lhs.GetType() == buffType)
                        {
                            checkbuff = true;
                            break;
                        }
                    }
                    if(checkbuff)
                    {
                        // Turn and timing are read once from fixed positions and applied to every
                        // buff this case creates.
                        var turn = (int)PP_WhereV(pp, 3,1);
                        var timing = PP_WhereU(pp, 3,4);

                        // Up to three extra buffs are configured. Pass i reads its buff ID from
                        // slot i+1 but its faction, max, direction, count and values from slot i.
                        // IDs of 0 or less and 999 are skipped.
                        for(int i = 0; i < 3; i++)
                        {
                            buffID = PP_WhereS(pp, i + 1,0);
                            if(buffID > 0 && buffID != 999)
                            {
                                var faction = PP_WhereF(pp, i,1);
                                var max = PP_WhereM(pp, i,2);
                                var isForward = PP_WhereP(pp, i,0);
                                var count = PP_WhereC(pp, i,0);
                                var addV =  PP_WhereV(pp, i,1);
                                var addU  = PP_WhereU(pp, i,1);
                                
                                foreach(var target in SC_FindTargets(sender, faction, max,isForward,count))
                                {
                                    var buff = BuffFromID(sender, target, buffID, addV, addU);
                                    // SetTiming is applied before the buff is handed to AddBuff,
                                    // so the recipient gets it already scheduled.
                                    buff.SetTiming(turn, timing);
                                    AddBuff(target, buff);
                                }
                            }
                        }
                    }
                }
                break;
            case 101:// 공격력에 비례해 yy% 회복 skill 142
                // Cases 101 to 103 use positional arguments, but the guard is the same: during
                // passive use, skip if an active, skill-applied buff of that type is on the
                // sender.
                if(!isPassive || !sender.AnyBuff<Buff142>(true, false, true))
                                AddBuff(sender, Skill142_CreateBuff(sender, pp));
                break;
            case 102: // 공격력에 비례해 zz% 회복 skill 143
                if(!isPassive || !sender.AnyBuff<Buff143>(true, false, true))
                                AddBuff(sender, Skill143_CreateBuff(sender, pp));
                break;
            case 103: // 팀별 버프 확인. 최소 개수 이상이면 확인 3이면 1개, 2-3개 확인 4 - 2개 이상...
                if(!isPassive || !sender.AnyBuff<Buff145>(true, false, true))
                                 AddBuff(sender, Skill145_CreateBuff(sender, pp));
                break;
            case 104: // 블록교환 획득한 글리프 xx배.
                if(!isPassive || !sender.AnyBuff<Buff147>(active:true, passive:false, skillin:true))
                    AddBuff(sender, Skill147_CreateBuff(sender, pp));
                break;
            case 105:
                // The Buff149 guard is per target, so each target is checked on its own.
                foreach(var target in Skill149_GetTargets(sender, pp))
                {
                    if(!isPassive || !target.AnyBuff<Buff149>(true, false, true))
                        AddBuff(target, Skill149_CreateBuff(sender, pp, target));
                }
                break;
            case 106: //skill 150. 같은팀에게만 힐.
                // Only pets on the same side as the sender are healed from the stored list.
                if(sender.skill150Targets != null) foreach(var target in sender.skill150Targets)
                    if(sender.IsPlayer == target.IsPlayer)
                        SDC150_Heal(sender, pp, target);
                // The stored target list is cleared whether or not it was used, so each list set
                // on the sender is consumed by at most one run of this case.
                sender.skill150Targets = null;
                break;
            case 107: // skill151 라운드 체크
                if(!isPassive || !sender.AnyBuff<Buff151>(true, false, true))
                    AddBuff(sender, Skill151_CreateBuff(sender, pp));
                break;
            case 108: // 보이드 스톤 여부에 따라 n증가 버프.  skill159
                if(!isPassive || !sender.AnyBuff<Buff159>(true, false, true))
                    AddBuff(sender, Skill159_CreateBuff(sender, pp));
                break;
            case 109: // skill153 / 한줄의 용병 HP가 모두 감소
                if(!isPassive || !sender.AnyBuff<Buff153>(true, false, true))
                    AddBuff(sender, Skill153_CreateBuff(sender, pp, pp.Type.ID.Equals("158")));
                break;
            case 110: //신위치에 HP 감소
                if(!isPassive || !sender.AnyBuff<Buff154>(true, false, true))
                {
                    // Passive use targets the sender itself, while active use takes the first
                    // enemy from SC_FindEnemies. Any exception from the lookup or buff creation is
                    // caught and discarded, so the case then adds nothing and still logs and
                    // returns true.
                    try
                    {
                        Pet targetskill154 = null;
                        if(isPassive) targetskill154 = sender;
                        else targetskill154 = SC_FindEnemies(sender, 2, 1, 0, 0)[0];
                        AddBuff(targetskill154, Skill154_CreateBuff(sender, pp));
                    }
                    catch
                    {
                    }
                }
                break;
            case 111:
                // Every member of the sender's team is checked on its own for an active Buff155.
                // Each buff is built from sender and pp without reference to the receiving pet.
                foreach(var target in GetTeam(sender.IsPlayer, sender.IsEnemy))
                    if(!isPassive || !target.AnyBuff<Buff155>(true, false, true))
                        AddBuff(target, Skill155_CreateBuff(sender, pp));
                break;
            case 112: //해당 라운드 지나면 종료
                AddBuff(sender, Skill156_CreateBuff(sender, pp));
                break;
            case 113: //n라운드 이내 전투 턴 종료.
                AddBuff(sender, Skill157_CreateBuff(sender, pp));
                break;
            case 114: // 속성 있는 지 확인 last
                // Targets are only gathered and buffed when Skill160_GetAny reports a match.
                if(Skill160_GetAny(sender, pp))
                {
                    foreach (var target in Skill160_GetTargets(sender, pp))
                        AddBuff(target, Skill160_CreateBuff(sender, pp, target));
                }
                break;
            case 115:// skill162
                {
                    // One random roll, named "Buff162" and using pp's value with 50 as the
                    // default, is made per application. The same result drives both target
                    // selection and every buff built, so all targets share one outcome.
                    var forOnce = _arcR.NextSuccess("Buff162", 100, PP_WhereV(pp, 0, 50f));
                    foreach (var target in Skill162_GetTargets(sender, pp, forOnce))
                        AddBuff(target, Skill162_CreateBuff(sender, pp, target, forOnce));
                }
                break;
            case 116: // skill163 캐스팅 턴 공격.
                foreach (var target in Skill163_GetTargets(sender, pp))
                    AddBuff(target, Skill163_CreateBuff(sender, pp, target));
                break;
            case 117: // skill168 신수와 교감중인 유닛이 속성 블럭 드랍시 신수에게 추가 데이지 획득 / 방해 등.
                foreach(var target in Skill168_GetTargets(sender, pp))
                    foreach(var lhs in Skill168_CreateBuff(sender, pp, target))
                        AddBuff(target, lhs);
                break;
            case 118: // skill170
                foreach(var target in Skill170_GetTargets(sender, pp))
                    AddBuff(target, Skill170_CreateBuff(sender, pp, target));
                break;
            case 119: // skill171
                foreach(var target in Skill171_GetTargets(sender, pp))
                    AddBuff(target, (Status_Buff)Skill171_CreateBuff(sender, pp, target));
                break;
            case 120: // skill172
                foreach(var target in Skill172_GetTargets(sender, pp))
                    AddBuff(target, (Status_Buff)Skill172_CreateBuff(sender, pp, target));
                break;
            case 121: // skill202
                foreach(var target in Skill202_GetTargets(sender, pp))
                    AddBuff(target, (Status_Buff)Skill202_CreateBuff(sender, pp, target));
                break;
            case 122: // skill205 속성의 개수에 비례해 블럭 강화
                foreach(var target in Skill205_GetTargets(sender, pp))
                    AddBuff(target, (Status_Buff) Skill205_CreateBuff(sender, pp, target));
                break;
            case 123: // skill206 회복아님에유의. 적 행동시 n% hp 증발
                {
                    // The sender heals itself. The amount gets the same additive Kizuna boost as
                    // case 38 and is routed to healOnPet for enemies and to healOnPlayer
                    // otherwise.
                    float heal = Skill206_HealAmount(sender, pp);
                    if(sender.kizunaOpen) heal += AffectSkill.GetBoost<AffectSkill.Heal>(sender, heal);
                    if(sender.IsEnemy)
                        healOnPet(heal, sender, true, true);
                    else
                        healOnPlayer(heal, sender);
                    // Remove140 runs only for active use, and the death check follows once the
                    // heal is applied.
                    if(!isPassive) Remove140(sender);
                    // 사망판단
                    WillDeadThisRound();
                }
                break;
            case 124: //skill207 지정된 라운드 숫자만큼 공격력 증가
                foreach(var target in Skill207_GetTargets(sender, pp))
                    AddBuff(target, Skill207_CreateBuff(sender, pp, target));
                break;
            case 125: //208 조건 만족 (라인 만큼 행동) 하면 x회 행동했을시 데미지 증가
                foreach(var target in Skill208_GetTargets(sender, pp))
                {
                    var b125 = Skill208_CreateBuff(sender, pp, target);
                    if(b125 != null)
                    {
                        // CheckOver runs only after the buff is attached, so its first evaluation
                        // sees the target with the buff in place. Null buffs are skipped entirely.
                        AddBuff(target, b125);
                        b125.CheckOver();
                    }
                }
                break;
            case 126: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o buff data skill 209
                // The same fixed SC_FindTargets arguments as in cases 36 and 37 are used here
                // instead of values from pp.
                foreach(var target in SC_FindTargets(sender, 1, 2, 0, 0))
                    AddBuff(target, Skill209_CreateBuff(sender, pp, target));
                break;
            case 127: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o. skill 210
                AddBuff(sender, Skill210_CreateBuff(sender, pp));
                break;
            case 128: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o. skill 211
                {
                    var b128 = Skill211_CreateBuff(sender, pp);
                    if(b128 != null)
                        AddBuff(sender, b128);                    
                    
                }
                break;
            case 129:
                {
                    var b129 = Skill212_CreateBuff(sender, pp);
                    if(b129 != null)
                        AddBuff(sender, b129);
                }
                break;
            case 130: //213 체력 소모 또는 획득 skll
                foreach(var target in Skill213_GetTargets(sender, pp))
                    Skill213_OnAdd(sender, pp, target);
                break;
            case 131: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o. skill214
                foreach(var target in Skill214_GetTargets(sender, pp))
                    AddBuff(target, Skill214_CreateBuff(sender, pp, target));
                break;
            case 132: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o. skill215
                foreach(var target in SC_FindTargets(sender, pp))
                    AddBuff(target, Skill215_CreateBuff(sender, pp, target));
                break;
            case 133: //tm/tw/tic/tf/tbr/tb/tl/c/a/m/i/p/o. skill216
                foreach(var target in Skill216_GetTargets(sender, pp))
                    Skill216_OnAdd(sender, pp, target);
                break;
            case 134: //401
                // Cases 134 to 165 each add one buff to the sender without a duplicate guard. From
                // index 141 the builders take pp alone, or pp before sender, so watch the argument
                // order when editing.
                AddBuff(sender, Skill401_CreateBuff_Activate(sender, pp));
                break;
            case 135: //402
                AddBuff(sender, Skill402_CreateBuff_Activate(sender, pp));
                break;
            case 136: //403
                AddBuff(sender, Skill403_CreateBuff_Activate(sender, pp));
                break;
            case 137: //404
                AddBuff(sender, Skill404_CreateBuff(sender, pp));
                break;
            case 138: //405
                AddBuff(sender, Skill405_CreateBuff(sender, pp));
                break;
            case 139: //406
                AddBuff(sender, Skill406_CreateBuff(sender, pp));
                break;
            case 140: //407
                AddBuff(sender, Skill407_CreateBuff(sender, pp));
                break;
            case 141: //408
                AddBuff(sender, Skill408_CreateBuff(pp));
                break;
            case 142: //409
                AddBuff(sender, Skill409_CreateBuff(pp));
                break;
            case 143: //410
                AddBuff(sender, Skill410_CreateBuff(pp));
                break;
            case 144: //411
            {
                // Skill411's builder can return null, and then nothing is added.
                var buff = Skill411_CreateBuff(pp, sender);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 145: //412
                // The activation result is returned directly, skipping the log, as in cases 22 to
                // 24, 96 and 97.
                return Skill412_GetActivate(pp, sender);
            case 146: //413
                AddBuff(sender, Skill413_CreateBuff(pp, sender));
                break;
            case 147: //414
                AddBuff(sender, Skill414_CreateBuff(pp, sender));
                break;
            case 148: //415
                AddBuff(sender, Skill415_CreateBuff(pp, sender));
                break;
            case 149: //416
                AddBuff(sender, Skill416_CreateBuff(pp, sender));
                break;
            case 150: //417
                AddBuff(sender, Skill417_CreateBuff(pp, sender));
                break;
            case 151: //418
                AddBuff(sender, Skill418_CreateBuff(pp, sender));
                break;
            case 152: //419
                AddBuff(sender, Skill419_CreateBuff(pp, sender));
                break;
            case 153: //420
                AddBuff(sender, Skill420_CreateBuff(pp, sender));
                break;
            case 154: //421
                AddBuff(sender, Skill421_CreateBuff(pp, sender));
                break;
            case 155: //422
                AddBuff(sender, Skill422_CreateBuff(pp));
                break;
            case 156: //423
                AddBuff(sender, Skill423_CreateBuff(pp));
                break;
            case 157: //424
                AddBuff(sender, Skill424_CreateBuff(pp));
                break;
            case 158: //425
                AddBuff(sender, Skill425_CreateBuff(pp));
                break;
            case 159: //426
                AddBuff(sender, Skill426_CreateBuff(pp));
                break;
            case 160: //427
                AddBuff(sender, Skill427_CreateBuff(pp));
                break;
            case 161: //428
                AddBuff(sender, Skill428_CreateBuff(pp));
                break;
            case 162: //429
                AddBuff(sender, Skill429_CreateBuff(pp));
                break;
            case 163: //430
                AddBuff(sender, Skill430_CreateBuff(pp));
                break;
            case 164: //431
                AddBuff(sender, Skill431_CreateBuff(pp));
                break;
            case 165: //432
                AddBuff(sender, Skill432_CreateBuff(pp));
                break;
            case 166: //700
                AddBuff(sender, Skill700_CreateBuff(sender, pp));
                break;
            case 167: //701
                AddBuff(sender, Skill701_CreateBuff(sender, pp));
                break;
            case 168: //702
                AddBuff(sender, Skill702_CreateBuff(sender, pp));
                break;
            case 169: //703
                // The only case in the 700 block that selects targets. Each one gets its own
                // Skill703 buff.
                foreach(var target in Skill703_GetTargets(sender, pp))
                    AddBuff(target, Skill703_CreateBuff(sender, pp, target));
                break;
            case 170: //704
                if(!isPassive || !sender.AnyBuff<Buff704>(true, false, true))
                    AddBuff(sender, Skill704_CreateBuff(sender, pp));
                break;
            case 171: //705
                // Each of the three NoDamage variants is guarded by its own type, so holding one
                // does not block adding another.
                if(!isPassive || !sender.AnyBuff<BuffPositive.NoDamage.Both>(true, false, true))
                    AddBuff(sender, Skill705_CreateBuff(sender, pp));
                break;
            case 172: //706
                if(!isPassive || !sender.AnyBuff<BuffPositive.NoDamage.NormalOnly>(true, false, true))
                    AddBuff(sender, Skill706_CreateBuff(sender, pp));
                break;
            case 173: //707
                if(!isPassive || !sender.AnyBuff<BuffPositive.NoDamage.SkillOnly>(true, false, true))
                    AddBuff(sender, Skill707_CreateBuff(sender, pp));
                break;
            case 174: //708
                if(!isPassive || !sender.AnyBuff<BuffPositive.PoisonReduce>(true, false, true))
                    AddBuff(sender, Skill708_CreateBuff(sender, pp));
                break;
            case 175: //709
                if(!isPassive || !sender.AnyBuff<BuffPositive.BurnReduce>(true, false, true))
                    AddBuff(sender, Skill709_CreateBuff(sender, pp));
                break;
            case 176: //710
                // Skill710 acts directly and does not go through the AddBuff callback.
                Skill710_ActiveOnce(sender, pp);
                break;
            case 177:
            {
                // Cases 177 to 179 build an optional buff for the sender and attach it only when
                // the builder returns one.
                var buff = Skill801_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 178:
            {
                var buff = Skill802_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 179:
            {
                var buff = Skill803_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 180:
                if(!isPassive || !sender.AnyBuff<Buff804>(true, false, true))
                    AddBuff(sender, Skill804_CreateBuff(sender, pp));
                break;
            case 181:
            {
                // Buff805 is created directly with its default settings, with nothing taken from
                // pp.
                var buff = new Buff805();
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 182:
                // This guard checks active and passive Buff806 alike and ignores isPassive, so the
                // sender never holds two.
                if(!sender.AnyBuff<Buff806>(true, true, true))
                    AddBuff(sender, Skill806_CreateBuff(sender, pp));
                break;
            case 183:
                if(!isPassive || !sender.AnyBuff<Buff807>(true, false, true))
                {
                    var b1 = new Buff807();
                    AddBuff(sender, b1);
                    // The sender's buff status is re-evaluated right after the new Buff807 is
                    // attached.
                    sender.CheckBuffStatus();
                }
                break;
            case 184:
                if(!isPassive || !sender.AnyBuff<Buff808>(true, false, true))
                    AddBuff(sender, Skill808_CreateBuff(sender, pp));
                break;
            case 185:
                if(!isPassive || !sender.AnyBuff<Buff809>(true, false, true))
                    AddBuff(sender, Skill809_CreateBuff(sender, pp));
                break;
            case 186:
                if(!isPassive || !sender.AnyBuff<Buff810>(true, false, true))
                    AddBuff(sender, Skill810_CreateBuff(sender, pp));
                break;
            case 187:
            {
                var b811 = new Buff811();
                // The first affect value is cast to float and then truncated to int, so 3.9 sets
                // the value to 3.
                b811.deadAttack.Value = (int)(float)pp.AffectValues[0].Value;
                AddBuff(sender, b811);
                break;
            }
            case 188:
            {
                var b812 = new Buff812();
                // The same truncation as case 187 is applied, this time to the each value of
                // Buff812.
                b812.each.Value = (int)(float)pp.AffectValues[0].Value;
                AddBuff(sender, b812);
                break;
            }
            case 189:
                if(!isPassive || !sender.AnyBuff<Buff813>(true, false, true))
                    AddBuff(sender, Skill813_CreateBuff(sender, pp));
                break;
            case 190:
                if(!isPassive || !sender.AnyBuff<Buff814>(true, false, true))
                    AddBuff(sender, Skill814_CreateBuff(sender, pp));
                break;
            case 191:
            {
                var buff = Skill815_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 192:
                if(!isPassive || !sender.AnyBuff<Buff816>(true, false, true))
                    AddBuff(sender, Skill816_CreateBuff(sender, pp));
                break;
            case 193:
            {
                var buff = Skill817_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 194:
                AddBuff(sender, Skill818_CreateBuff(sender, pp));
                break;
            case 195:
                AddBuff(sender, Skill819_CreateBuff(sender, pp));
                break;
            case 196:
                AddBuff(sender, Skill820_CreateBuff(sender, pp));
                break;
            case 197:
                AddBuff(sender, Skill821_CreateBuff(sender, pp));
                break;
            case 198:
            {
                var buff = Skill822_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 199:
            {
                var buff = Skill823_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 200:
                // Three separate buffs, A, B and C, are all attached to the sender in that order.
                AddBuff(sender, Skill824A_CreateBuff(sender, pp));
                AddBuff(sender, Skill824B_CreateBuff(sender, pp));
                AddBuff(sender, Skill824C_CreateBuff(sender, pp));
                break;
            case 201:
                // The buff is applied only in the round the pet entered, checked by roundTotal
                // matching petEntryRound. Later runs add nothing.
                if(Mode.roundTotal == sender.petEntryRound)
                    AddBuff(sender, Skill825_CreateBuff(sender, pp));
                break;
            case 202:
            {
                var buff = Skill826_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 203: //827
            {
                var buff = Skill827_CreateBuff(sender, pp);
                if(buff != null)
                    AddBuff(sender, buff);
                break;
            }
            case 204: //828
                // Single unconditional buff on the sender.
                AddBuff(sender, Skill828_CreateBuff(sender, pp));
                break;
            case 205: //829
                // Same entry-round check as case 201, applied to Skill829.
                if(Mode.roundTotal == sender.petEntryRound)
                    AddBuff(sender, Skill829_CreateBuff(sender, pp));
                break;
            case 206: //830
                AddBuff(sender, Skill830_CreateBuff(sender, pp));
                break;
            case 207: //833
                // Skill833 works through OnAdd on the sender alone.
                Skill833_OnAdd(sender, pp);
                break;
            case 208: //834
            {
                // Gathers buffs across the field and keeps the positive ones. AddUnqiue is given
                // the owners of those buffs to add to the pets list.
                var allBuff = GetAllBuffs<Status_Buff>(true, false, true, false, true, true);
                var positve = allBuff.Where(x => x.isPositive);
                var pets = new List<Pet>();
                pets.AddUnqiue(positve.Select(x => x.pet));
                // The pet list is shuffled with a fixed name and the current round, then the first
                // N are taken, where N is the truncated first value. For example, 5 pets and a
                // value of 2 give 2 pets, and a value of 0 or less takes none.
                pets = ShuffleList(pets, "skill834" , Mode.round);
                var on = pets.Take((int)PP_WhereV(pp, 0,0.0f));
                foreach(var target in on)
                {
                    if(target != null)
                    {
                        var changeBuffs = target.GetAllBuffs<Status_Buff>(true, true, true);
                        // Only the first positive buff that is neither passive nor glyph-sourced
                        // is taken from each chosen pet. Pets without one are left as they are.
                        var buff = changeBuffs.FirstOrDefault(x => x.isPositive && !x.isPassive && !x.isGlyphEffect);
                        if(buff != null)
                        {
                            // The buff is moved rather than copied. It is removed from the target,
                            // set up again with sender as its owner, its readyDisplayed flag is
                            // reset, and it is added directly to the sender and activated. This
                            // path bypasses the AddBuff callback.
                            target.RemoveBuff(buff);
                            buff.Setup(buff.core, sender, false);
                            buff.readyDisplayed = false;
                            sender.AddBuff(buff, true, true);
                            buff.ActiveBuff(true);
                        }
                    }
                }
            }
            break;
            case 209: //2010
                Skill2010_OnAdd(sender, pp);
                break;
            case 210: //2012
                Skill2012_OnAdd(sender, pp);
                break;
            case 211: //2021
                {
                    var buff = Skill2021_CreateBuff(sender, pp);
                    // FirstRound is cleared before the buff is attached.
                    buff.FirstRound = false;
                    AddBuff(sender, buff);
                }
                break;
            case 212://2022
            {
                var buff = Skill2022_CreateBuff(sender, pp);
                // Cases 212, 213 and 215 hand their buffs to AddBlockDestroyBuff with isPassive
                // instead of the AddBuff callback.
                AddBlockDestroyBuff(buff, isPassive);
                break;
            }
            case 213://2023
            {
                var buff = Skill2023_CreateBuff(sender, pp);
                AddBlockDestroyBuff(buff, isPassive);
                break;
            }
            case 214: //9999

                foreach(var target in Skill9999_GetTargets(sender, pp))
                {
                    // isPassive is passed into the builder, and a null result means the target
                    // gets nothing.
                    var buff = Skill9999_CreateBuff(sender, pp, target, isPassive);
                    if(buff != null)
                        AddBuff(target, buff);
                }
                break;
            case 215:
            {
                var buff = Skill98009201_CreateBuff(sender, pp);
                AddBlockDestroyBuff(buff, isPassive);
                break;
            }
        }
        // Every path that leaves the switch normally is recorded by affect ID. That includes
        // unmatched IDs and cases that added nothing. The early-return cases never get here.
        if(sender.skillWriter != null)
        {
            sender.skillWriter.affect.Add(new BattleSkillWriter.Affect()
            {
                id = pp.Type.ID
            });
        }
        // Reaching the end always means success. Only the early returns inside the switch can
        // report false.
        return true;
    }

}
