/*
 * Popup of five battle option switches. Start loads each switch from its Config value, then Setup
 * snapshots the switch states into oldSetting in argument order. On close, OnCloseCallBack
 * compares each switch with its snapshot and, only when at least one differs, writes all five back
 * to Config and saves.
 */
using UnityEngine;

public class BattleConfigurePopupPage : PopupPageContainer
{
	public SwitchButton btnSkillConfirm;
    public SwitchButton btnSkipPetAni;
    public SwitchButton btnSkipGodAni;
    public SwitchButton btnShowStorySwitch;
	public SwitchButton btnSpeedUpAutoConnect;

	private bool[] oldSetting;

    protected override void Start() {
        base.Start();
		
		btnSkillConfirm.SetOn(Config.Notification_SKILL_CONFIRM, false);
        btnSkipPetAni.SetOn(Config.Notification_SHOW_PET_SKILL_ANI, false);
        btnSkipGodAni.SetOn(Config.Notification_SHOW_GOD_SKILL_ANI, false);
        btnShowStorySwitch.SetOn(Config.Notification_PLAY_STORY, false);
		btnSpeedUpAutoConnect.SetOn(Config.Notification_AUTO_NORMAL_SPEED, false);

		// The argument order fixes the oldSetting indices 0 to 4 that OnCloseCallBack reads, so
		// the two must be changed together.
		Setup(btnSkillConfirm, btnSkipPetAni, btnSkipGodAni, btnShowStorySwitch, btnSpeedUpAutoConnect);
		
		onCloseDelegate = delegate() {
			OnCloseCallBack();
		};
    }

	private void Setup(params SwitchButton[] buttons){
		oldSetting = new bool[buttons.Length];
		for(int i=0;i<buttons.Length;i++){
			// Plain assignment replaces any earlier handler, so a toggle only plays the
			// value-change sound and Config is untouched until close.
			buttons[i].OnValueChanged = OnSwitchValueChanged;

			// Taken after the SetOn calls in Start, so the snapshot holds the stored Config
			// values.
			oldSetting[i] = buttons[i].On;
		}
	}

	public void OnSwitchValueChanged(SwitchButton sender){
	   SoundManger.PlaySound(SoundManger.SoundEffectType.btn_valueChange);
	}

	public void OnCloseCallBack(){
		var isChanged = false;
		isChanged |= !(oldSetting[0] == btnSkillConfirm.On);
		isChanged |= !(oldSetting[1] == btnSkipPetAni.On);
		isChanged |= !(oldSetting[2] == btnSkipGodAni.On);
		isChanged |= !(oldSetting[3] == btnShowStorySwitch.On);
		isChanged |= !(oldSetting[4] == btnSpeedUpAutoConnect.On);

		// Unchanged switches are rewritten with their same value. Toggling a switch twice leaves
		// it equal to its snapshot, so nothing is saved.
		if(isChanged){
			Config.Notification_SKILL_CONFIRM = btnSkillConfirm.On;
			Config.Notification_SHOW_PET_SKILL_ANI = btnSkipPetAni.On;
			Config.Notification_SHOW_GOD_SKILL_ANI = btnSkipGodAni.On;
			Config.Notification_PLAY_STORY = btnShowStorySwitch.On;
			Config.Notification_AUTO_NORMAL_SPEED = btnSpeedUpAutoConnect.On;

			Config.saveCurrentSetting();
		}
	}
}
