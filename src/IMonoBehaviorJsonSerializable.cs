/// <summary>
/// Contract for objects that convert their state to a JSON string and restore it from one.
/// </summary>
public interface IMonoBehaviorJsonSerializable
{
	string Serialize();
	void Deserialize(string json);
}
