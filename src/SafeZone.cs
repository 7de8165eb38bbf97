using UnityEngine;

//캐릭터 및 NPC 스폰영역
public class SafeZone : MonoBehaviour {
	public                 bool                    isButtonDisable;   //버튼 비활성화
	public                 ButtonType              disableButtonType; //비활성화 시킬 버튼 종류
	public                 bool                    isHudDisable;      //내 캐릭터 및 남 캐릭터 HUD 숨기기
	public                 bool                    isUnhitable;       //데미지 안들어감

	private                Button                  button;

	/// <summary>
	/// Only the local player's own collider reacts, so each client toggles its own buttons and HUD.
	/// </summary>
	private                void                    OnTriggerEnter(Collider other) {
		PlayerInfo             player                  = other.GetComponent<PlayerInfo>();
		if(player == null || !player.isLocalPlayer)    return; //내 캐릭터만 사용

		if(isButtonDisable) { //채팅, 핑 버튼 비활성화
			// The button is looked up on first use and kept, so disableButtonType should not
			// change after that.
			if(button == null) button = Util.UI.GetButton(disableButtonType);
			button.DeactiveButton();
		}

		if(isHudDisable) player.SetHudHide(true); //내 캐릭터 HUD 비활성화

		// Hit immunity goes through a command call rather than being set locally, and
		// OnTriggerExit sends the matching Hitable call.
		if(isUnhitable) player.CallCmdSetUnhitableType(UnhitableType.Unhitable); //내 캐릭터 무적상태(데미지 안들어감) 활성화
	}

	/// <summary>
	/// Mirrors OnTriggerEnter, so each flag must stay unchanged between entry and exit or the state
	/// is left switched.
	/// </summary>
	private                void                    OnTriggerExit(Collider other) {
		PlayerInfo             player                  = other.GetComponent<PlayerInfo>();
		if(player == null || !player.isLocalPlayer)    return; //내 캐릭터만 사용

		if(isButtonDisable) { //채팅, 핑 버튼 활성화
			if(button == null) button = Util.UI.GetButton(disableButtonType);
			button.ActiveButton();
		}

		if(isHudDisable) player.SetHudHide(false); //내 캐릭터와 남 캐릭터 HUD 활성화

		if(isUnhitable) player.CallCmdSetUnhitableType(UnhitableType.Hitable); //내 캐릭터 무적상태(데미지 안들어감) 비활성화
	}
}
