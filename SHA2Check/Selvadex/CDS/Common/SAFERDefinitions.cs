/*
 * Declares unsigned enumerations for token behaviour flags, an open flag, a level scope and trust
 * levels; the token behaviour members other than Default are separate bits and can be combined.
 */
using System.Security.Permissions;
using System.Runtime.ConstrainedExecution;

namespace Selvadex.CDS.Common
{
    public enum SaferTokenBehaviour : uint
    {
        Default = 0x0,
        NullIfEqual = 0x1,
        CompareOnly = 0x2,
        MakeInert = 0x4,
        WantFlags = 0x8,
    }

    public enum SaferOpen : uint
    {
        Open = 0x1
    }


    public enum SaferLevelScope : uint
    {
        Machine = 0x1,
        User = 0x2,
    }

    /// <summary>
    /// Values increase with the member order, from Disallowed at zero up to FullyTrusted at
    /// 0x40000.
    /// </summary>
    public enum SaferLevel : uint
    {
        Disallowed = 0x0,
        Untrusted = 0x1000,
        Constrained = 0x10000,
        NormalUser = 0x20000,
        FullyTrusted = 0x40000,
    }
}
