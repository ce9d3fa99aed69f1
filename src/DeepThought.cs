/// <summary>
/// The studio's tree of settings that can override an object's own (IOverridable.Override takes one of its nodes).
/// Nothing in the game reads a node yet, so a node carries nothing.
/// </summary>
public static class DeepThought
{
	public class Neuron
	{
	}
}
