/*
 * Keeps a socket client connected to a game server and reports to it. Start builds the client from
 * the device identifier and, one frame later, starts it with a callback that logs failed responses
 * and routes the rest to OnServerMessage. Update pings the server about every 5 seconds. The
 * connected flag becomes true only when a ping reply arrives, and LogPlayerData sends nothing
 * until then. Sends run on newly started threads rather than the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Random = System.Random;

using UnityEngine;
using SocketClient.Library;
using SocketClient.Library.Responses;

public class SocketClientController : MonoBehaviour
{
    Client client;
    bool _isConnected = false;
    public string serverUrl = "sockets.game.example";
    public int serverPort = 7001;
    /// <summary>
    /// Set in Awake, so the most recently awakened instance wins.
    /// </summary>
    public static SocketClientController Instance { get; set; }

    /// <summary>
    /// Starting at 5 makes the first frame's ping due at once, since 5 plus any positive frame time
    /// exceeds 5.
    /// </summary>
    float timeElasped = 5;
    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
        client = new Client(SystemInfo.deviceUniqueIdentifier);
        client.Name = "Guest";

        StartCoroutine(StartUpClient());
    }

    IEnumerator StartUpClient()
    {
        yield return 0;
        bool status = client.StartClient(serverUrl, serverPort, (data) =>
        {
            if (!data.Status)
            {
                WriteError(data.Message);
                return;
            }

            OnServerMessage(data);
        });

        if (!status)
            Debug.Log("Unable to start client.");
    }

    #region Service Methods
    public bool isConnected()
    {
        return _isConnected;
    }
    #endregion

    private void Update()
    {
        // A new Ping coroutine starts each frame; its body runs up to its single yield at once, so
        // the time check happens within this frame.
        StartCoroutine(Ping());
    }

    /// <summary>
    /// Frame time accumulates here, and the counter is reset here when a ping is due, so pings go
    /// out roughly every 5 seconds; only the send runs on its own thread.
    /// </summary>
    IEnumerator Ping()
    {
        timeElasped += Time.deltaTime;
        if (timeElasped > 5)
        {
            timeElasped = 0f;
            Thread thread = new Thread(x =>
            {
                client.SendRequest(client.ID, "Ping", "Game");
            });
            thread.Start();
        }
        yield return 0;
    }

    public IEnumerator LogPlayerData(CannonPlayerState playerState, NetworkObjectData data)
    {
        Thread thread = new Thread(x =>
        {
            if (_isConnected)
            {
                client.SendRequest(data.ToJsonString(), "LogPlayerData", "Game");
            }
        });
        thread.Start();
        yield return 0;
    }

    #region Mesages

    void WriteError(string message)
    {
        print($"ERROR! {message}");
    }

    void WriteMessage(string message)
    {
        print(message);
    }
    #endregion Message
    #region Callback

    void OnServerMessage(SocketResponse responseObj)
    {
        var data = responseObj.Data;
        // Example: service "Game" and method "Ping" become "game.ping"; names not in the table are
        // ignored.
        string method = $"{responseObj.Service}.{responseObj.Method}".ToLower();
        var methods = new Dictionary<string, Action<object>>();

        methods.Add("game.ping", (payload) => { _isConnected = true; WriteMessage($"Game.Ping: {payload}"); });
        methods.Add("game.logplayerdata", (payload) => { WriteMessage($"Game.LogPlayerData: {payload}"); });
        methods.Add("server.message", (payload) => { WriteMessage($"Message: {payload.ToJsonString()}"); });

        if (methods.ContainsKey(method))
        {
            methods[method](data);
        }
    }
    #endregion Callback
}
