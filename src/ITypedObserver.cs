/// <summary>
/// An observer that can be notified either with a value of type K or with no value.
/// </summary>
public interface ITypedObserver<K>
{
	void Notify(K data);

	void Notify();
}
