/// <summary>
/// How a tween repeats: once, looping from the start, or back and forth.
/// </summary>
public enum TweenType {
	/// <summary>
	/// ONCE is first, so it is the enum's default value 0.
	/// </summary>
	ONCE,
	LOOP,
	PINGPONG
}
