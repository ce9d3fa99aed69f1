/// <summary>
/// Persistent objects load from JSON data, save to a string and report their encryption, scope, key
/// and pending-save flag.
/// </summary>
public interface IPersistent
{
	void Load(LitJson.JsonData data);

	string Save();

	MirevexEncryption encryption { get; }

	bool isGlobal { get; }

	string persistenceKey { get; }

	bool markedForSave { get; set; }
}
