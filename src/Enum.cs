/// <summary>
/// Four value-only enumerations; none sets explicit numbers, so each member's value follows its
/// declared order from zero.
/// </summary>
public enum TextDirection
{
	left,
	center,
	right
}
public enum BgTileShapeType
{
	FullRectangle,
	Rectangle,
	DiagLeftBottom,
	DiagLeftTop,
	DiagRightBottom,
	DiagRightTop,
	BottomOnly,
	TopOnly,
	RightOnly,
	LeftOnly,
	Diamond
}
public enum GameMissileStatus
{
	Main, Stop, Rising, Rotating, Flying, WaitNext, GameOver
}
public enum RotationDirection
{
	None, Clockwise, CounterClockwise
}
