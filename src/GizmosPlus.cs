using UnityEngine;

public static class GizmosPlus
{
	// the 12 edges of the box, turned by rotation and moved by position
	public static void DrawBoundingBox(Vector3 position, Quaternion rotation, Bounds bounds)
	{
		Vector3 ext = bounds.extents;
		Vector3[] corners = new Vector3[8];
		for (int i = 0; i < 8; i++)
		{
			corners[i] = position + rotation * (bounds.center + new Vector3((i & 1) == 0 ? -ext.x : ext.x, (i & 2) == 0 ? -ext.y : ext.y, (i & 4) == 0 ? -ext.z : ext.z));
		}
		for (int i = 0; i < 8; i++)
		{
			for (int axisBit = 1; axisBit < 8; axisBit <<= 1)
			{
				if ((i & axisBit) == 0)
				{
					Gizmos.DrawLine(corners[i], corners[i | axisBit]);
				}
			}
		}
	}
}
