/// <summary>
/// Applies the values in a DeepThought.Neuron node onto the implementing object.
/// </summary>
public interface IOverridable
{
	void Override(DeepThought.Neuron node);
}
