/*
 * Three senses numbered 0 to 2, with INVALID as 3 after them.
 */
namespace KnowledgeSystem
{
	public enum SENSE
	{
		TOUCH = 0,
		VISION,
		HEARING,
		INVALID,
	}
}
