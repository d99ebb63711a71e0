using UnityEngine;

/// <summary>
/// Per-unit collider proxy, spawned and pooled by ColliderSpawn. Trans is the soldier this object
/// currently stands in for (null while the object is parked as a spare).
/// </summary>
public class UnitIndividual : MonoBehaviour {

	public CharacterRenderer.CharacterTransform Trans;
}
