/*
 * Declares data-only types: license-check outcomes, a license record, a block index and a session
 * store holding private state, and a serializable key struct. None of them has methods, so nothing
 * here reads or changes these fields.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Members carry explicit values listed out of order; Ok is 0, so an uninitialized LicenseStatus
/// reads as Ok.
/// </summary>
public enum LicenseStatus
{
    AlreadyUsed = 6,
    Expired = 8,
    BadCode = 5,
    Banned = 3,
    NotAvailable = 9,
    SerialUnknown = 7,
    BadReply = 2,
    Ok = 0,
    Corrupted = 4,
    NoConnection = 1
}
public class LicenseInfo
{
    public DateTime IssuedOn;
    public int Version;
    public DateTime ExpiresOn;
    public byte[] Signature;
    public string LicenseKey;
    public string OwnerName;
    public LicenseTier LicenseTier;
}
public enum LicenseTier
{
}
public class BlockIndex
{
    private readonly List<uint> blocks;
    private readonly int blockSize;
    /// <summary>
    /// Idle is 0, so an unset BlockState defaults to Idle.
    /// </summary>
    private enum BlockState
    {
        Locked = 3,
        Reading = 1,
        Writing = 2,
        Idle = 0
    }
}
public class SessionStore
{
    private SessionToken token;
    private readonly Dictionary<string, uint> counters;
    private long lastActivity;
}
public class SessionToken
{
}
[Serializable]
internal struct KeyPair
{
    private readonly int sign;
    private readonly uint[] words;
    private static readonly KeyPair First;
    private static readonly KeyPair Second;
    private static readonly KeyPair Third;
    private static readonly KeyPair Fourth;
}
