/*
 * Keeps the competition clock and the weather in step between the server and its clients. On a
 * local player that is not the server, a coroutine asks the server for the remaining time every
 * ten seconds. The server answers only that connection with the time scaled to an integer, and the
 * client subtracts half the round trip from it. Weather lives in four fields: it goes from a
 * client command through a client RPC into SetWeather, which stores the values and raises the
 * static change events.
 */
using UnityEngine;
using UnityEngine.Networking;
using NetworkSystem = UnityEngine.Networking.NetworkSystem;
using System.Collections;

public class OnlineGameManager : NetworkBehaviour
{
    /// <summary>
    /// Set in OnStartLocalPlayer, so it refers to the local player's object; OnDestroy clears it
    /// only while it still points at this object.
    /// </summary>
    public static OnlineGameManager Instance { get; private set; }

    /// <summary>
    /// Seconds are multiplied by this before the cast to int, which keeps four decimal places; for
    /// example, 120.5 s is sent as 1205000.
    /// </summary>
    private const float TIME_SYNC_PRECISION = 10000;
    private WaitForSeconds syncInterval = new WaitForSeconds(10f);
    [SyncVar]
    private LevelScene.CompetitionState competitionState;

    private WeatherType sky;
    private short temperature;
    private short windSpeed;
    private short windRotation;

    public delegate void WeatherEvent(short data);
    public static WeatherEvent onSkyChange;
    public static WeatherEvent onWindStrChange;
    public static WeatherEvent onWindDirChange;
    public static WeatherEvent onTemperatureChange;

    public override void OnStartLocalPlayer()
    {
        base.OnStartLocalPlayer();

        Instance = this;

        if (!isServer)
        {
            // Clients register the reply handler and start polling, while the server registers the
            // request handler that answers them.
            NetworkManager.singleton.client.RegisterHandler(NetMessageType.SYNC_COMPETITION_TIME, Client_SyncGameTime);
            StartCoroutine(GameTimeSync());
        }
        else
        {
            NetworkServer.RegisterHandler(NetMessageType.SYNC_COMPETITION_TIME, Server_SyncGameTime);
        }
    }

    private float syncTimeStart;
    public void SyncGameTime()
    {
        if( !NetworkManager.singleton.client.isConnected )
            return;

        if (Game.CurrentCompetition.competitionType != CompetitionType.Free)
        {
            // The send time is kept so that Client_SyncGameTime can measure the round trip when
            // the answer arrives.
            syncTimeStart = Time.time;
            NetworkManager.singleton.client.Send(NetMessageType.SYNC_COMPETITION_TIME, new NetworkSystem.EmptyMessage());
        }
        else
        {
            // Free competitions have no time limit, so no request is sent and the clock is set to
            // the largest float instead.
            Game.CurrentCompetition.timeLeft = float.MaxValue;
        }
    }

    IEnumerator GameTimeSync()
    {
        // The loop stops once the object is inactive in the hierarchy; deactivating the object
        // also halts its coroutines.
        while( gameObject.activeInHierarchy )
        {
            SyncGameTime();
            yield return syncInterval;
        }
    }


    void Client_SyncGameTime(NetworkMessage netMsg)
    {
        if (Game.CurrentCompetition.competitionType != CompetitionType.Free)
        {
            NetworkSystem.IntegerMessage msg = netMsg.ReadMessage<NetworkSystem.IntegerMessage>();
            // Half the round trip is used as the one-way delay. A value of 1205000 gives 120.5 s,
            // and a reply 0.2 s after sending gives 120.5 - 0.1 = 120.4 s. The clamp keeps the
            // result from going below zero.
            Game.CurrentCompetition.timeLeft = Mathf.Clamp((msg.value / TIME_SYNC_PRECISION) - ((Time.time - syncTimeStart) / 2), 0, float.MaxValue);
        }
    }


    void Server_SyncGameTime(NetworkMessage netMsg)
    {
        NetworkSystem.IntegerMessage msg = new NetworkSystem.IntegerMessage();
        // The reply goes only to the connection that sent the request.
        msg.value = (int)(Game.CurrentCompetition.timeLeft * TIME_SYNC_PRECISION);
        NetworkServer.SendToClient(netMsg.conn.connectionId, NetMessageType.SYNC_COMPETITION_TIME, msg);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void SetWeather(WeatherType sky, short temperature, short windStr, short windRotation)
    {
        // When called on an object that is not Instance, the values are also copied into Instance,
        // so reads through Instance's properties see the new weather.
        if (Instance != null && Instance != this)
        {
            // Make sure we sync the running instance (if any)
            Instance.sky = sky;
            Instance.temperature = temperature;
            Instance.windSpeed = windStr;
            Instance.windRotation = windRotation;
        }

        this.sky = sky;
        this.temperature = temperature;
        this.windSpeed = windStr;
        this.windRotation = windRotation;

        // The events fire after every field is updated, in the order temperature, sky, wind
        // strength, wind direction; sky is cast to short to fit the shared delegate.
        if (onTemperatureChange != null)
            onTemperatureChange(temperature);

        if (onSkyChange != null)
            onSkyChange((short)sky);

        if (onWindStrChange != null)
            onWindStrChange(windStr);

        if (onWindDirChange != null)
            onWindDirChange(windRotation);
    }

    [Command]
    public void Cmd_GetServerWeather()
    {
        // Reads from Instance rather than this object, so a request from any player is answered
        // with the weather held on the server's local player.
        CallRpc_RefreshWeather(Instance.sky, Instance.temperature, Instance.windSpeed, Instance.windRotation);
    }

    public void CallCmd_RefreshWeather(WeatherType sky, short temperature, short windStr, short windRotation)
    {
        // Falls back to running the command body directly when SendCommand returns false.
        if (!SendCommand("Cmd_RefreshWeather", sky, temperature, windStr, windRotation)) Cmd_RefreshWeather(sky, temperature, windStr, windRotation);
    }

    [Command]
    public void Cmd_RefreshWeather(WeatherType sky, short temperature, short windStr, short windRotation)
    {
        CallRpc_RefreshWeather(sky, temperature, windStr, windRotation);
    }

    public void CallRpc_RefreshWeather(WeatherType sky, short temperature, short windStr, short windRotation)
    {
        if (SendRpc("Rpc_RefreshWeather", sky, temperature, windStr, windRotation)) Rpc_RefreshWeather(sky, temperature, windStr, windRotation);
    }

    [ClientRpc]
    void Rpc_RefreshWeather(WeatherType sky, short temperature, short windStr, short windRotation)
    {
        SetWeather(sky, temperature, windStr, windRotation);
    }

    public WeatherType Sky { get { return sky; } }
    public short Temperature { get { return temperature; } }
    public short WindSpeed { get { return windSpeed; } }
    public short WindRotation { get { return windRotation; } }
}
