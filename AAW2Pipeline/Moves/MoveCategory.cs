/*
 * Flag set classifying a move. Each named value is a distinct power of two, so a move can carry
 * several categories combined with bitwise OR and tested with HasFlag or a mask.
 */
using System;

namespace AAW2Pipeline.Moves
{
    /// <summary>
    /// Category of a specific move
    /// </summary>
    [Flags]
    public enum MoveCategory : long
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is true for every value; test for it with equality
        /// instead.
        /// </summary>
        None = 0,
        QuickGrapple = 1,
        StrongStrike = 2,
        Taunt = 4,
        RunningX = 8,
        Walking = 16,
        Idle = 32,
        Impact = 64,
        PreviewPose = 128,
        QuickGrappleUp = 256,
        StrongStrikeArrows = 512,
        QuickStrike = 1024,
        QuickGrappleDown = 2048,
        QuickGrappleLeft = 4096,
        QuickGrappleRight = 8192,
        StrongGrapple = 16384,
        StrongGrappleUp = 32768,
        StrongGrappleDown = 65536,
        StrongGrappleLeft = 131072,
        StrongGrappleRight = 262144,
        GrappleFinisher = 524288,
        TauntArrows = 1048576,
        RunningXArrows = 2097152,
        DownQuickStrike = 4194304,
        DownStrongStrike = 8388608,
        DownGrappleHead = 16777216,
        DownGrappleFeet = 33554432,
        DownGrappleHeadFinisher = 67108864,
        DownGrappleFeetFinisher = 134217728,
        RunningDownX = 268435456,
        RunningDownXArrows = 536870912,
        RunningDownFinisher = 1073741824,
        /// <summary>
        /// From here on values exceed int.MaxValue (2147483648 is 1 &lt;&lt; 31), which is why the
        /// enum is backed by long and read with ReadInt64.
        /// </summary>
        CornerGrapple = 2147483648,
        TopRopeOpponentUp = 4294967296,
        TopRopeOpponentDown = 8589934592,
        TopRopeFinisher = 17179869184,
        IrishWhip = 34359738368,
        IrishWhipArrows = 68719476736,
        IrishWhipFinisher = 137438953472,
    };
}
