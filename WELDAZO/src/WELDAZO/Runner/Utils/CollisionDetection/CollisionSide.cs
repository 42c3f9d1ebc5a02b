/*
 * Bit flags, three per axis, so sides combine: XLeft with YTop gives 9.
 */
using System;

namespace WELDAZO.Runner.Utils.CollisionDetection
{
  [Flags]
  public enum CollisionSide
  {
    XLeft = 1 << 0,
    XMiddle = 1 << 1,
    XRight = 1 << 2,

    YTop = 1 << 3,
    YMiddle = 1 << 4,
    YBottom = 1 << 5,

    ZAhead = 1 << 6,
    ZNormal = 1 << 7,
    ZBehind = 1 << 8
  }
}
