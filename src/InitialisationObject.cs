using UnityEngine;

// An object that initialises over several frames: it is started on its first frame, then updated each frame until
// updateInitialisation reports it has finished. Subclasses override the two to do their work.
public class InitialisationObject : MonoBehaviour
{
	protected InitialisationState _currentState = InitialisationState.WAITING_TO_START;

	public virtual void startInitialising()
	{
		_currentState = InitialisationState.INITIALISING;
	}

	public virtual InitialisationState updateInitialisation()
	{
		_currentState = InitialisationState.FINISHED;
		return _currentState;
	}

	// LateUpdate, as subclasses keep Start and Update for themselves
	private void LateUpdate()
	{
		if (_currentState == InitialisationState.WAITING_TO_START)
		{
			startInitialising();
		}
		if (_currentState != InitialisationState.FINISHED)
		{
			_currentState = updateInitialisation();
		}
	}

	protected virtual void OnDestroy()
	{
	}
}
