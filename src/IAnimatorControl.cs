/// <summary>
/// An object whose animation can be paused and resumed.
/// </summary>
public interface IAnimatorControl
{
	void PauseAnimator();
	void ResumeAnimator();
}
