/// <summary>
/// PlayerSocial.cs: 플레이어 채팅
/// </summary>
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// PlayerSocial 컴포넌트 (채팅)
/// </summary>
public class PlayerSocial : NetworkBehaviour
{
    //------------------------------------------------------------
    // static 멤버 변수
    //------------------------------------------------------------
    /// <summary>
    /// 로컬 플레이어
    /// </summary>
    public static PlayerSocial local;

    //------------------------------------------------------------
    // public 멤버 변수
    //------------------------------------------------------------
    /// <summary>
    /// HUD 스크립트
    /// </summary>
    public PlayerHud hud;

    //------------------------------------------------------------
    // 내장 메서드
    //------------------------------------------------------------
    /// <summary>
    /// [현재 클라이언트에서만 호출됨] 초기화
    /// </summary>
    public override void OnStartLocalPlayer()
    {
        // Only the local player's instance is stored here, so other players' copies never
        // overwrite it; it stays unset until the local player has spawned.
        local = this;
    }

    //------------------------------------------------------------
    // public 메서드
    //------------------------------------------------------------
    /// <summary>
    /// 채팅 버튼
    /// </summary>
    /// <param name="chatIndex">채팅 인덱스</param>
    public void OnChatButtonClicked(int chatIndex)
    {
        // 현재 클라이언트에서만 호출됨
        if (isLocalPlayer)
        {
            // 채팅 메시지 표시 ==> CmdPopupChat() ==> RpcOnPopupChat()
            CallCmdPopupChat((char)chatIndex);
        }
    }

    //------------------------------------------------------------
    // 클라이언트 ==> 서버
    //------------------------------------------------------------
    /// <summary>
    /// [Client ==> Server] 채팅 메시지 표시
    /// </summary>
    /// <param name="chatIndex">채팅 인덱스</param>
    [Command]
    public void CmdPopupChat(char chatIndex)
    {
        // [Server ==> Client] 채팅 메시지 표시
        CallRpcOnPopupChat(chatIndex);
    }

    //------------------------------------------------------------
    // 서버 ==> 클라이언트
    //------------------------------------------------------------
    /// <summary>
    /// [Server ==> Client] 채팅 메시지 표시
    /// </summary>
    /// <param name="chatIndex">채팅 인덱스</param>
    [ClientRpc]
    public void RpcOnPopupChat(char chatIndex)
    {
        // 채팅 메시지 표시
        hud.PopupChat(chatIndex);
    }

    public void CallCmdPopupChat(char chatIndex)
    {
        SendCommandByName("CmdPopupChat", chatIndex);
    }

    public void CallRpcOnPopupChat(char chatIndex)
    {
        SendRpcByName("RpcOnPopupChat", chatIndex);
    }
}
