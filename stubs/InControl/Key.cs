// Stand-in for InControl's Key enum (keyboard keys for KeyBindingSource); only the keys the game binds.
namespace InControl
{
	public enum Key
	{
		LeftShift,
		Escape,
		A,
		C,
		D,
		F,
		I,
		S,
		W,
		Return,
		Space,
		LeftArrow,
		RightArrow,
		UpArrow,
		DownArrow,
		F5
	}
}
