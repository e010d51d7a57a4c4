/*
 * Drives a SocketClientController against a local SocketServer and checks the client's handshake
 * and reply handling through the server's recorded requests and Host.Log. Scene starts the server
 * before the client exists so that the client can be given its port. The client only moves forward
 * while frames run, so the tests pump frames with RunUntil. The tests show that the client counts
 * as connected only after the Game.Ping reply, that a move is sent as JSON for the server to log,
 * that failed replies are logged as errors and unknown ones are dropped, and that nothing is
 * logged on the server before connecting.
 */
using System;
using System.Linq;
using System.Threading;
using Servers;
using UnityEngine;
using Xunit;

public class OnlineLoggingTests : GameTest
{
    // The scene's network object and test controller, with the socket client pointed at the stand-in.
    private static SocketClientController Scene(SocketServer server, out TestController tester)
    {
        server.Start();
        var controller = new GameObject("SocketClient").AddComponent<SocketClientController>();
        controller.serverUrl = "127.0.0.1";
        controller.serverPort = server.Port;
        tester = new GameObject("Tester").AddComponent<TestController>();
        return controller;
    }

    /// <summary>
    /// Alternates one frame run with a 10 ms sleep so that replies from the server's side can
    /// arrive, and gives up after five seconds of wall-clock time. The result comes from a final
    /// call to done, so a condition met on the last pass still passes.
    /// </summary>
    private static bool RunUntil(Func<bool> done)
    {
        var limit = DateTime.UtcNow.AddSeconds(5);
        while (!done() && DateTime.UtcNow < limit)
        {
            Host.RunFrames();
            Thread.Sleep(10);
        }
        return done();
    }

    private static bool Logged(string text)
    {
        return Host.Log.ToArray().Any(line => line.Contains(text));
    }

    private static NetworkObjectData Move()
    {
        return new NetworkObjectData { fire = true, fire_power = 0.75f, fire_accurracy = 0.5f, currentBullet = 2, root_position_x = 12.5f, waitMilliseconds = 1500 };
    }

    [Fact]
    public void ConnectsOnThePingReplyAndLogsAMoveToTheServer()
    {
        using var server = new SocketServer();
        var controller = Scene(server, out var tester);
        Assert.False(controller.isConnected());
        // The first request the server sees must be the ping, and the client logs its device
        // identifier with the reply.
        Assert.True(RunUntil(controller.isConnected));
        Assert.Equal("Game.Ping", server.Requests[0]);
        Assert.True(Logged("Game.Ping: " + SystemInfo.deviceUniqueIdentifier));

        tester.logPlayerData(null, Move());
        // Waits for both sides: the server holding exactly one logged move, and the client having
        // logged the server's answer. The JSON read below is then complete.
        Assert.True(RunUntil(() => server.Logged.Length == 1 && Logged("Game.LogPlayerData: 1")));
        // The server keeps the raw JSON, so decoding it back into NetworkObjectData checks every
        // field that Move set, with its value intact.
        var logged = JsonUtility.FromJson<NetworkObjectData>(server.Logged[0]);
        Assert.True(logged.fire);
        Assert.Equal(0.75f, logged.fire_power);
        Assert.Equal(0.5f, logged.fire_accurracy);
        Assert.Equal(2, logged.currentBullet);
        Assert.Equal(12.5f, logged.root_position_x);
        Assert.Equal(1500, logged.waitMilliseconds);
    }

    [Fact]
    public void FailedRepliesAreErrorsAndUnknownOnesAreIgnored()
    {
        using var server = new SocketServer();
        var controller = Scene(server, out _);
        Assert.True(RunUntil(controller.isConnected));

        // Replies arrive in order, so once the last one is handled the two before it were too.
        server.Push(false, "Move rejected", "Game", "LogPlayerData", 7);
        server.Push(true, "Whisper", "Chat", "Whisper", "secret");
        server.Push(true, "Notice", "Server", "Message", "done");
        Assert.True(RunUntil(() => Logged("Message: \"done\"")));
        Assert.True(Logged("ERROR! Move rejected"));
        Assert.False(Logged("Game.LogPlayerData:"));
        Assert.False(Logged("secret"));
    }

    [Fact]
    public void NothingIsSentBeforeThePingReply()
    {
        using var server = new SocketServer();
        var controller = Scene(server, out var tester);
        Host.RunFrames();
        tester.logPlayerData(null, Move());
        // The sleep gives any early send time to reach the server, so the empty Logged list below
        // means nothing was sent, not that it is still in transit.
        Thread.Sleep(50);
        Assert.False(controller.isConnected());

        Assert.True(RunUntil(controller.isConnected));
        Host.RunFrames(10);
        Thread.Sleep(50);
        Assert.Empty(server.Logged);
        // Even after connecting and running more frames, the move queued before the ping reply
        // never reaches the server; only pings were requested.
        Assert.All(server.Requests, request => Assert.Equal("Game.Ping", request));
    }
}
