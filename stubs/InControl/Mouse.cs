// Stand-in for InControl's Mouse enum (mouse buttons and movement directions for MouseBindingSource).
namespace InControl
{
	public enum Mouse
	{
		NegativeX,
		PositiveX,
		NegativeY,
		PositiveY,
		LeftButton,
		RightButton,
		MiddleButton
	}
}
