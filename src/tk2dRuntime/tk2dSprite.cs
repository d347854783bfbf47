/*
 * Shared enums for level phases, fairy instructions and tile flip or rotate bits, plus an
 * interface for objects that rebuild from sprite collections.
 */
using UnityEngine;

public enum LevelMode
{
	Planning,
	Preview,
	Active
}

public enum FairyInstructionType
{
	Wait,
	Move,
	Transform
}

[System.Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 1 << 24,
    FlipY = 1 << 25,
    Rot90 = 1 << 26,
}

namespace tk2dRuntime
{
    public interface ISpriteCollectionForceBuild
    {
        bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection);

        void ForceBuild();
    }
}
