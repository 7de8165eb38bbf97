/*
 * Sends short text commands over a local named pipe, opened under the port taken from the
 * command-line arguments, to accept or remove player sessions, end the game session and report
 * health with this process id once per second. Each request runs as its own coroutine. The
 * coroutine opens a fresh duplex client, writes "command:param" and waits for the pipe to drain.
 * It retries every 0.1 s for up to 5 s, and drops the message silently if it never connects.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class GameLiftPipeClient : MonoBehaviour
{
    public static GameLiftPipeClient instance;
    private string processId;

    private string acceptCommand = "Accept";
    private string removeCommand = "Remove";
    private string terminateCommand = "Terminate";
    private string healthCommand = "Health";

    /// <summary>
    /// Upper bound in seconds on retrying one message, measured on the wall clock.
    /// </summary>
    private static float sendMessageTimeout = 5.0f;
    private static WaitForSeconds messageSendTryTerm = new WaitForSeconds(0.1f);

    private string port = Util.Get.PortFromCommandLineArgs().ToString();

    private float healthCheckTerm = 1.0f;
    /// <summary>
    /// MinValue makes the very first Update send a health check at once.
    /// </summary>
    private DateTime lastHealthCheckTime = DateTime.MinValue;

    void Awake()
    {
        instance = this;

        processId = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
    }

    public void AcceptPlayerSession(string playerSessionId)
    {
        StartCoroutine(SendMessage(acceptCommand, playerSessionId));
    }

    public void RemovePlayerSession(string playerSessionId)
    {
        StartCoroutine(SendMessage(removeCommand, playerSessionId));
    }

    public void TerminateGameSession()
    {
        StartCoroutine(SendMessage(terminateCommand, string.Empty));
    }

    private void Update()
    {
        var elapsed = (DateTime.Now - lastHealthCheckTime).TotalSeconds;
        if (elapsed > healthCheckTerm)
        {
            // Each check starts a separate coroutine, so while sends keep retrying, several may
            // run at the same time.
            StartCoroutine(SendMessage(healthCommand, processId));
            lastHealthCheckTime = DateTime.Now;
        }
    }

    private IEnumerator SendMessage(string command, string param)
    {
        bool success = false;
        DateTime startTime = DateTime.Now;
        while ((DateTime.Now - startTime).TotalSeconds < sendMessageTimeout)
        {
            // A new client is made for each attempt and disposed by the using block whether or not
            // it connected.
            using (var client = NamedPipe.CreateClient(port, PipeDirection.PIPE_ACCESS_DUPLEX))
            {
                if (client != null && client.IsConnected)
                {
                    var body = new StringBuilder();
                    // For example, Accept with "abc" gives "Accept:abc", and Terminate gives
                    // "Terminate:".
                    body.Append(command).Append(":").Append(param);

                    client.WriteString(body.ToString());
                    client.WaitForPipeDrain();

                    success = true;
                }
            }

            if (success)
                yield break;
            else
                yield return messageSendTryTerm;
        }
    }
}
