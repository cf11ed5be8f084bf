/*
 * Cutscene item that serves as a path point, reporting its world position, forward direction and
 * time offset; it cannot be resized and has no update behavior of its own.
 */
using UnityEngine;




/// <summary>
/// This UCItem represents a keyframe used for path generation. 
/// Read more in the original uCutscene manual.
/// </summary>
[AddComponentMenu("selrolix-studios/uCutscene/UC Path Keyframe")]
public class UCKeyframe : UCItem, IPathPoint {

    public override string getItemName()
    {
		return "Node";
	}
	
	public override Color getColor()
	{
		return Color.red;
	}
	
	public override bool isResizable() 
	{
		return false;
	}


	public Vector3 getPosition()
	{
		return transform.position;
	}
	
	
	public Vector3 getForwardVector()
	{
		return transform.forward;
	}

    public float getTimeOffset()
    {
		return timeOffset;
	}
	
	
	void OnDrawGizmos()
	{
	}
	

    /// <summary>
    /// Drawn only when selected: a white sphere at the position, a yellow forward line, and blue
    /// markers at the Vector.Down and Vector.Up offsets.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Vector3 pos = transform.position;
        Gizmos.color = Color.white;
        Gizmos.DrawSphere(pos, 0.4f);
        Gizmos.color = Color.yellow;
        Gizmos.DrawLine(pos, pos + transform.forward * 0.7f);
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(pos + Vector.Down, new Vector3(0.2f, 0.05f, 0.2f));
        Gizmos.DrawLine(pos, pos + Vector.Down);
        Gizmos.DrawLine(pos, pos + Vector.Up);
        Gizmos.DrawSphere(pos + Vector.Up, 0.1f);
	}
}
