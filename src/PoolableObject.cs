using UnityEngine;

// Marks an object that a pool keeps for reuse. Only the type is used (ActorBaseProject._poolableObject).
public class PoolableObject : MonoBehaviour
{
}
