/*
 * Holds a fighter in place: every update asks the owner brain, when one is present, to stop all
 * movement, and the debug GUI shows a fixed label.
 */
using UnityEngine;

public class BehaveMoveStandStill : BehaveBase
{
    public override int _pBehaviourType
    {
        get { return (int)EBehaviours.MOVE_STANDSTILL; }
    }

    public BehaveMoveStandStill()
    {
    }

    public override void InitialiseData() 
    {
    }

    protected override void OnUpdate()
    {
        // The stop is issued every frame rather than only on entry, so it is reapplied continually
        // while this behaviour runs.
        if (_pOwnerBrain != null) { _pOwnerBrain.StopAllMovement(true); }
    }
    protected override void OnFixedUpdate() { }
    protected override void OnLateUpdate() { }

    protected override void OnShutdown() { }
    protected override void OnPause() { }

    protected override void OnUnPause() { }

    public override void OnDrawGizmos() { }

    public override void OnGUI(int width, ref Vector2 textPos, ref GUIStyle style)
    {
        GUI.Box(new Rect((int)textPos.x, (int)textPos.y, width, 25), "STANDING STILL", style);
        textPos.y += 25.0f;
    }
}
