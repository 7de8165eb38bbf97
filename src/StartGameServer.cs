/*
 * Decides at startup whether this process is the dedicated game server and, if so, starts it. A
 * "-server" command-line argument or running in the Windows editor sets the static isServer, which
 * other code can read; the listening port is taken from the command line.
 */
using System;
using UnityEngine;

public class StartGameServer : MonoBehaviour
{
    public static bool isServer = false;

    void Start()
    {
        String[] arguments = Environment.GetCommandLineArgs();
        if (arguments != null)
        {
            for (int i = 0; i < arguments.Length; i++)
            {
                if (arguments[i] == "-server")
                {
                    isServer = true;
                    break;
                }
            }
        }

        if (Application.platform == RuntimePlatform.WindowsEditor)
            isServer = true;

        if (isServer)
        {
            MyNetworkManager.instance.networkPort = Util.Get.PortFromCommandLineArgs();
            MyNetworkManager.instance.StartServer(Util.Get.NetworkConnectionConfig(true), 200);
        }
    }
}
