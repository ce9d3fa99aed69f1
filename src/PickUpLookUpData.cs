/// <summary>
/// Plain record of an unlock id, stud count, release number and two flags, all set by the
/// constructor.
/// </summary>
public class PickUpLookUpData
{
	public int _release;

	public int _studs;

	public int _unlockId;

	public bool _marvel;

	public bool _dc;

	public PickUpLookUpData(int unlockId, int studs, int release, bool marvel, bool dc)
	{
		_unlockId = unlockId;
		_release = release;
		_studs = studs;
		_marvel = marvel;
		_dc = dc;
	}
}
