/*
 * Targets whose initialisation runs through a single parameterless Initialize call.
 */
namespace PrinoLix
{
	public interface IManagedInitTarget
	{
		void Initialize();
	}
}
