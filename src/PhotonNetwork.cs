/*
 * Networking enums: who receives a message, which server is connected, property scopes as flags,
 * and view sync modes. PropertyTypeFlag is a set of byte-sized bit flags, so GameAndActor is
 * Game|Actor, which equals 3.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using ExitGames.Client.Photon;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using SupportClass = ExitGames.Client.Photon.SupportClass;
using Photon;

public enum ReceiverGroup : byte
{
    Others,
    All,
    MasterClient
}

public enum ServerConnection
{
    MasterServer,
    GameServer,
    NameServer
}

[Flags]
public enum PropertyTypeFlag : byte
{
    None = 0x00,
    Game = 0x01,
    Actor = 0x02,
    GameAndActor = Game|Actor
}

public enum ViewSynchronization { Off, ReliableDeltaCompressed, Unreliable, UnreliableOnChange }
