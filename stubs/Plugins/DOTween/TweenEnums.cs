// Stands in for DOTween's enums (DG.Tweening): the eases, loop types, path types and axis
// constraints that the game names.
namespace DG.Tweening
{
    /// <summary>The easing curves the game names, and OutQuad, DOTween's default ease.</summary>
    public enum Ease
    {
        Linear,
        InSine,
        OutSine,
        OutQuad,
        InOutCubic,
        InOutQuart
    }

    public enum LoopType
    {
        /// <summary>Each loop starts again from the start value.</summary>
        Restart,
        /// <summary>Each loop plays back and forth.</summary>
        Yoyo,
        /// <summary>Each loop carries on from where the last one ended.</summary>
        Incremental
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    [System.Flags]
    public enum AxisConstraint
    {
        None = 0,
        X = 2,
        Y = 4,
        Z = 8
    }
}
