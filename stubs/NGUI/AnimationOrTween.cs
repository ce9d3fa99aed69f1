// Stand-in for NGUI's AnimationOrTween enums (Tasharen NGUI): the direction a tween plays in.
namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle,
		Forward = 1
	}
}
