// Stand-in for HOTween's enums (EaseType, LoopType, UpdateType, CallbackType, PathType): the members the game names.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseInQuad,
        EaseOutQuad,
        EaseInCubic,
        EaseOutCubic,
        EaseInOutCubic,
        EaseInQuint,
        EaseInCirc,
        EaseOutCirc,
        EaseInBack,
        EaseOutBack,
        EaseInOutBack,
        EaseOutBounce
    }

    // YoyoInverse plays every second loop backwards with the ease mirrored.
    public enum LoopType
    {
        Restart,
        YoyoInverse
    }

    // Update steps by Time.deltaTime, TimeScaleIndependentUpdate by Time.unscaledDeltaTime.
    public enum UpdateType
    {
        Update,
        TimeScaleIndependentUpdate
    }

    public enum CallbackType
    {
        OnComplete
    }

    public enum PathType
    {
        Curved
    }
}
