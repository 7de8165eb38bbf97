/*
 * Gives the local player in a debug build number-pad keys that ask the server to grant an attack
 * power-up or change the player's level. Update reads keys only on the local player and goes
 * through the CallCmd wrappers, which send the commands by name. Each Cmd method checks for a
 * debug build again on the server before changing PlayerInfo. Keypad1 also shows a sample kill log
 * entry and a kill-point popup on this client only.
 */
using UnityEngine;
using UnityEngine.Networking;

/// 서버에게 치트 명령
public class Cheat : NetworkBehaviour {
    
    private float lastSpeedCheckTime = 0;

    private void Start() {
        // Disabling the component in a non-debug build stops Update from running, so no key is
        // read.
        if(Debug.isDebugBuild == false) {
            this.enabled = false;
        }
    }
    private void Update() {
        // Only the owning client's copy reacts to input; other players' copies of this component
        // do nothing.
        if(!isLocalPlayer) {
            return;
        }

        if(Input.GetKeyDown(KeyCode.Keypad1)) {
            CallCmdAttackPowerUp();

            // Sample kill-log entry with fixed values; it is shown locally and not sent to the
            // server.
            GameScene.instance.OnKillLog(
                new KillLogMessage {
                    attackerLevel = 15,
                    attackerName = "김아무개김김",
                    defenderLevel = 20,
                    defenderName = "간장아무개간장",
                    defenderPosition = new Vector3(500, 0, 500),
                }
            );

            if(PlayerInfo.local != null) {
                var text = StringConstants.KillPointUpText + (10).ToString();
                Norritec.UltimateTextDamage.UltimateTextDamageManager.instance.Add(text, PlayerInfo.local.hud.transform, StringConstants.KillPointKey);
            }
        }
        if(Input.GetKeyDown(KeyCode.Keypad2)) {
            var curLevel = GetComponent<PlayerInfo>().level;
            // Level 1 jumps straight to 10, and any other level goes up by 10. For example, 1
            // becomes 10 and 10 becomes 20.
            CallCmdSetLevel(curLevel == 1 ? 10 : curLevel + 10);
        }
        if(Input.GetKeyDown(KeyCode.Keypad3)) {
            CallCmdSetLevel(GetComponent<PlayerInfo>().level - 10);
        }
        if(Input.GetKeyDown(KeyCode.Keypad5)) {
            var curLevel = GetComponent<PlayerInfo>().level;
            CallCmdSetLevel(curLevel + 1);
        }
        if(Input.GetKeyDown(KeyCode.Keypad6)) {
            var curLevel = GetComponent<PlayerInfo>().level;
            CallCmdSetLevel(curLevel - 1);
        }
    }
    [Command]
    public void CmdAttackPowerUp() {
        // The server repeats the check, because a command arrives regardless of the client's own
        // Start check.
        if(Debug.isDebugBuild == false) {
            return;
        }
        GetComponent<PlayerInfo>().isOnAttackPowerUp = true;
    }
    [Command]
    public void CmdSetLevel(int newLevel) {
        if(Debug.isDebugBuild == false) {
            return;
        }
        GetComponent<PlayerInfo>().SetLevel(newLevel);
    }
    public void CallCmdAttackPowerUp() {
        // The command is sent by its method name, so that name must match CmdAttackPowerUp
        // exactly.
        SendCommandByName("CmdAttackPowerUp");
    }
    public void CallCmdSetLevel(int newLevel) {
        SendCommandByName("CmdSetLevel", newLevel);
    }
}
