/*
 * Plain serializable sphere for hit tests, a centre transform and radius. The owning manager
 * stamps owner id, box type and attack sub type at startup.
 */
using UnityEngine;

[System.Serializable]
public class HitBox {

	public Transform _centre;
	public float _radius = 1.0f;

	private int _ownerId = -1;
	private EHitBoxType _type = EHitBoxType.ATTACK;
	private EAttackBoxSubType _attackSubType;
	
	public int _pOwnerId { set {_ownerId = value;} get {return _ownerId;} }
	public EHitBoxType _pType { set {_type = value;} get {return _type;} }
	public EAttackBoxSubType _pAttackSubType { set {_attackSubType = value;} get {return _attackSubType;} }
}
