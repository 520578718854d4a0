/*
 * Two-valued enum, Group or Self, flagged with the Obsolete attribute.
 */
using System;

namespace TorsaNor.Foundation
{
    [Obsolete("待移除")]
    public enum FaceInfoEnum
    {
        Group = 0,
        Self = 1
    }
}
