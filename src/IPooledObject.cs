/// <summary>
/// A component of an ObjectPooler object, told each time the object is taken from its pool.
/// </summary>
public interface IPooledObject
{
	void OnObjectSpawn();
}
