/*
 * Enumerates the message types exchanged between peers, plus identifiers and kinds for objects
 * shared in a room. Weapons register handlers for their shot and empty-shot types and write the
 * matching type when sending.
 */
namespace Oblerio
{
    /// <summary>
    /// Members carry implicit sequential values starting at Direct = 0. Inserting, removing or
    /// reordering a member therefore shifts every later value, and peers built with different
    /// orders would disagree wherever a type is sent as its number.
    /// </summary>
    public enum NetworkMessageType
    {
        Direct,

        LoadScene,
        ClientInfo,
        JoinRoom,
        LeaveRoom,
        OnlinePlayersCount,
        OnlineClientsCount,
        InviteToMultiplayer,
        IncompatibleClient,
        DisconnectRemote,

        //---------------------------
        GameSessionStart,
        GameSessionWin,
        GameSessionFail,

        StartMatch,
        StopMatch,
        AddMatchTime,
        DeviceHealth,

        JoinTeam,

        SpawnObjects,
        RegisterSpawner,
        FlagState,
        
        FlagDroped,
        FlagReturned,
        FlagDelivered,

        TransformRemote,

        Test1,

        //---------------------------
        // other
        ApplyHit,
        BoxApplyHit,
        BoxPosition,
        BoxPositionStop,

        ServerOn,
        ServerOff,

        PlayerSpawn,
        PlayerPosition,
        PlayerShoot,
        PlayerDead,
        PlayerRespawn,
        PlayerGrounded,

        SpawnObject,
        ChangeOwner,

        AmmoSpawn,
        PickupReset,
        PickupRequest,
        PickupCommit,
        PickupReject,

        ScoresInit,
        ScoresUpdate,

        // weapons
        ShootAssaultRifle,
        ShootAssaultRifleEmpty,

        ShootHeavyRifle,
        ShootHeavyRifleEmpty,

        ShootShootgun,
        ShootShootgunEmpty,

        //---------------------------
        SceneLoaded,

        ChangeScene,

    }

    /// <summary>
    /// These values also follow declaration order, with None = 0; Player1..Player10, Ammo1..Ammo9,
    /// Team1..Team4, the flag bases and the flags form consecutive ranges.
    /// </summary>
    public enum RoomObjectID
    {
        None,
        GameSession,
        Player1,
        Player2,
        Player3,
        Player4,
        Player5,
        Player6,
        Player7,
        Player8,
        Player9,
        Player10,
        Ammo1,
        Ammo2,
        Ammo3,
        Ammo4,
        Ammo5,
        Ammo6,
        Ammo7,
        Ammo8,
        Ammo9,
        Team1,
        Team2,
        Team3,
        Team4,
        FlagBase1,
        FlagBase2,
        FlagBase3,
        FlagBase4,
        Flag1,
        Flag2,
        Flag3,
        Flag4,
        SpectatorTeam,
    }

    public enum RoomObjectType
    {
        None,
        Ammo,
        Point,
        Flag,
    }

}
