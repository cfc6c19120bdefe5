/*
 * Drives one pet icon. setupIcon fills the sprites, level, stars and in-use label from the pet
 * data and the display mode. OnClick turns a tap into a selection toggle or a plain click through
 * the delegates the owner set. The battle values (cooldown, charge, element, ready) are separate
 * state, and only the cooldown reaches the screen. selectLocked, set through unlockSelectMode,
 * swallows taps while in select mode.
 */
using System.Collections.Generic;
using GameEngine_Pet;
using UnityEngine;

/// <summary>A player pet's icon under the board: its skill cooldown, attack charge, element and skill-ready mark.</summary>
public partial class PetIconController_v2 : MonoBehaviour
{
    public UILabel cdLabel;
    public int SkillCD { get; private set; }
    public int AttackCharge { get; private set; }
    public bool SkillReady { get; private set; }
    public BlockType Property { get; private set; }

    public void SetSkillCDValue(int cd, int max)
    {
        SkillCD = cd;
        if (cdLabel != null) cdLabel.text = cd.ToString();
    }

    public void SetAttackChargeValue(int value, bool animation) { AttackCharge = value; }
    public void SetProperty(BlockType property) { Property = property; }
    public void SetSkillReady(bool ready) { SkillReady = ready; }

    public enum Mode
    {
        Normal,
        CanSummon,
        PetNonSummon,
        PetDetailIcon,
        DeathMatchMode,
        PvpPowerPetPoolMode,
        SpiritExchange,
    }

    public delegate void IconClickedDelegate(PetIconController_v2 icon);
    public delegate void SelectedDelegate(PetIconController_v2 icon, bool isSelected, bool silent);

    public IconClickedDelegate _iconClicked;
    public IconClickedDelegate longPressed;
    public SelectedDelegate selected;

    public UIWidget PetIconWidget;
    public UISprite IconSprite;
    public UISprite propertySprite;
    public UISprite rarity;
    public UISprite selectedMark;
    public UILabel lb_level;
    public UILabel _isInUseLabel;
    public PromptRoot promptRoot;
    public List<UISprite> starList = new List<UISprite>();

    public bool isSelectMode;
    public bool isSelectExploreTeam;
    bool selectLocked;
    bool isSelected;

    public CharacterBaseInfo_v2 PetData { get; private set; }
    public Mode DisplayMode { get; private set; }

    /// <summary>
    /// The setter also shows or hides selectedMark, so the selection has to change through this
    /// property for the mark to follow.
    /// </summary>
    public bool IsSelected
    {
        get { return isSelected; }
        set
        {
            isSelected = value;
            selectedMark.gameObject.SetActive(value);
        }
    }

    /// <summary>Shows the pet (null: an empty slot) as mode says.</summary>
    public void setupIcon(CharacterBaseInfo_v2 data, Mode mode = Mode.Normal, bool isPVP = false, bool showLevel = true, bool isPVPTower = false)
    {
        PetData = data;
        DisplayMode = mode;
        gameObject.name = data == null ? "PetIcon_empty" : "PetIcon_" + data.pet_id;
        if (data == null)
        {
            IconSprite.spriteName = string.Empty;
            lb_level.gameObject.SetActive(false);
            _isInUseLabel.gameObject.SetActive(false);
            return;
        }
        IconSprite.spriteName = "pet_" + data.pet_id;
        if (data.PropertyList.Count > 0) propertySprite.spriteName = Utility.getPropertySpriteName((BlockType)data.PropertyList[0].ID);
        rarity.spriteName = "rarity_" + data.rarity;
        PetSerializedData_v2 owned = data.SerialPetData;
        // A pet counts as summoned only when it is owned and its star ID is not negative.
        // Otherwise the level label is hidden and no stars show.
        bool summoned = owned != null && owned.starData.ID >= 0;
        lb_level.gameObject.SetActive(showLevel && summoned);
        if (summoned) lb_level.text = "Lv." + owned.currentLv;
        else if (mode == Mode.CanSummon || mode == Mode.PetNonSummon || mode == Mode.SpiritExchange) lb_level.text = data.starSoul.ToString();
        int stars = summoned ? owned.starData.ID : 0;
        // The first starData.ID sprites are turned on, so ID 3 with five sprites shows three. An
        // ID larger than the list shows them all.
        for (int i = 0; i < starList.Count; i++) starList[i].gameObject.SetActive(i < stars);
        // The in-use mark appears only for a summoned team pet in Normal mode.
        _isInUseLabel.gameObject.SetActive(summoned && owned.IsTeamPet && mode == Mode.Normal);
        // Every setup resets the cooldown and its label to 0.
        SetSkillCDValue(0, 0);
    }

    /// <summary>Set while the icon is the target of a tutorial step.</summary>
    public bool isTutorial;

    /// <summary>
    /// Shows the pet (null: an empty slot) with the tap, long press and select handlers given;
    /// showLevel as in the other setupIcon, label a text shown on the in-use label (null: none).
    /// </summary>
    public void setupIcon(CharacterBaseInfo_v2 data, IconClickedDelegate clicked, IconClickedDelegate longPress, SelectedDelegate onSelected, bool showLevel, string label)
    {
        _iconClicked = clicked;
        longPressed = longPress;
        selected = onSelected;
        // Runs the other overload in Normal mode, which may already show the in-use label. A
        // non-null label then replaces its text and forces it visible.
        setupIcon(data, Mode.Normal, false, showLevel);
        if (label != null)
        {
            _isInUseLabel.text = label;
            _isInUseLabel.gameObject.SetActive(true);
        }
    }

    /// <summary>Shows the icon as an empty slot, not selected.</summary>
    public void Reset()
    {
        setupIcon(null);
        // Goes through IsSelected so the selected mark is hidden as well.
        IsSelected = false;
    }

    /// <summary>Lets a tap select the icon (true) or not.</summary>
    public void unlockSelectMode(bool unlock)
    {
        // Stored inverted, so passing true clears the lock.
        selectLocked = !unlock;
    }

    void OnClick()
    {
        // Empty slots ignore taps.
        if (PetData == null) return;
        // In select mode, a tap flips the selection and reports the new state, unless the lock is
        // on, in which case the tap does nothing. Outside select mode, the select handler wins
        // over the click handler when it is set. It is told the icon is selected, but IsSelected
        // is left unchanged.
        if (isSelectMode && selected != null)
        {
            if (selectLocked) return;
            IsSelected = !IsSelected;
            selected(this, IsSelected, false);
        }
        else if (selected != null) selected(this, true, false);
        else if (_iconClicked != null) _iconClicked(this);
    }
}
