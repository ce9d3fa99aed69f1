/*
 * Draws a blade as a camera-facing quad between the start and end transforms, rebuilt every frame
 * in Update from reused arrays. Holster and Unholster move the end transform along the stored
 * start-to-end direction over holsterTime. Holstering shrinks the blade to its start and hides the
 * renderer, and unholstering grows it back. The camera is looked up in Awake and again from Update
 * while none is found.
 */
using UnityEngine;

public class SabreEffect : MonoBehaviour
{
		public float lineWidth = 0.5f;

		private Mesh 		_Mesh;
		private Camera 		_Camera;

		public 	Transform	start;
		public 	Transform	end;
		public 	Material	sabreMaterial;
		public 	Color 		sabreColor;
		private Color[] 	_colors;

		private Vector2[] 	_uvs = new Vector2[4];
		/// <summary>
		/// Two triangles, 0-1-2 and 3-2-1, share the edge between vertices 1 and 2 to cover the
		/// quad.
		/// </summary>
		private int[] 		_tris = new int[]{ 0,1,2,3,2,1 };
		private Vector3[] 	_verts = new Vector3[4];

		private MeshFilter 	_MeshFilter;
		private MeshRenderer _MeshRenderer;

		private bool 		_holstered;
		public	 float 		holsterTime = 0.2f;
		private float 		_lineLength;
		private Vector3 	_lineDirection;

		private float 		_animStartTime;
		private bool 		_animatingHolster;


        public bool _pIsHolstered
        {
            get { return _holstered; }
        }

		private void Awake()
		{
				_lineLength 	= Vector3.Distance( start.position, end.position );
				// Kept in local space, so the animation follows the blade when the object rotates.
				_lineDirection 	= transform.InverseTransformDirection( end.position - start.position );
				_lineDirection.Normalize();

				FindCamera();

				_Mesh = new Mesh();

				_MeshFilter = gameObject.AddComponent<MeshFilter>();
				_MeshRenderer = gameObject.AddComponent<MeshRenderer>();
				_MeshRenderer.sharedMaterial = sabreMaterial;

				// U runs along the blade from start to end, and V runs across its width.
				_uvs[0] = new Vector2(0, 0);
				_uvs[1] = new Vector2(0, 1);
				_uvs[2] = new Vector2(1, 0);
				_uvs[3] = new Vector2(1, 1);

				_colors = new Color[4];
				for ( int i = 0; i < 4; i++ )
				{
						_colors[i] = sabreColor;
				}
		}

		public void Holster()
		{
				if ( _holstered || _animatingHolster )	{ return; }

				// Sampled again so the retract starts from the blade's current extent; Unholster
				// reuses these values.
				_lineLength 	= Vector3.Distance( start.position, end.position );
				_lineDirection 	= transform.InverseTransformDirection( end.position - start.position );
				_lineDirection.Normalize();

				_holstered = true;
				_animStartTime = Time.time;
				_animatingHolster = true;
		}

		public void Unholster()
		{	if ( !_holstered || _animatingHolster ) { return; }

				_holstered = false;
				_animStartTime = Time.time;
				// Re-enabled before growing, since a finished holster hides the renderer.
				_MeshRenderer.enabled = true;
				_animatingHolster = true;
		}

		private void FindCamera()
		{

				// If the player object exists but has no camera child, _Camera stays unset and
				// Update keeps retrying.
				GameObject player = GameObject.Find( "PlayerCharacter(Clone)" );

				if ( player != null )
				{
						Transform cam = player.transform.FindChild( "Main Camera" );
						if ( cam != null)
						{
								_Camera = cam.camera;
						}
				}
				else
				{
						_Camera = Camera.main;
				}
		}

		private Vector3[] MakeQuad(Vector3 startPos, Vector3 endPos, float width)
		{
				width /= 2;

				// Create an array of 4 vertices based on start point, end point, camera position and chosen width, then return it
				Vector3[] verts = _verts;

				// The width direction is perpendicular to both the blade and the camera-to-start
				// line, turning the flat side toward the camera around the blade axis; each side
				// sits half the width away.
				Vector3 vpStart 	= startPos 	- _Camera.transform.position;
				Vector3 lineVector 	= startPos 	- endPos;
				
				Vector3 n = Vector3.Cross( lineVector, vpStart );
				n.Normalize();
				Vector3 norm = n;
				norm.Normalize();
				
				// Converted to local space because the mesh is drawn in this object's space.
				verts[0] = transform.InverseTransformPoint(startPos + norm*width);
				verts[1] = transform.InverseTransformPoint(startPos + norm*-width);
				verts[2] = transform.InverseTransformPoint(endPos + norm*width);
				verts[3] = transform.InverseTransformPoint(endPos + norm*-width);
				
				return verts;
		}

		private void Update()
		{
				if ( _Camera == null )
				{
					FindCamera();
					if(_Camera == null)
						return;
				}

				// Colours are refreshed only when sabreColor changes, checked on the first entry.
				if ( _colors[0] != sabreColor ) 
				{
						for ( int i = 0; i < 4; i++ )
						{
								_colors[i] = sabreColor;
						}
				}

				if ( _animatingHolster )
				{
						if ( _holstered )
						{
								// With holsterTime 0.2, 0.05 seconds after Holster this gives 1 -
								// 0.25 = 0.75, putting end three quarters of the stored length
								// from start. When it reaches 0 the renderer hides.
								float time = 1 - Mathf.Clamp01( ( Time.time - _animStartTime )/holsterTime );
								Vector3 ep = start.position + transform.TransformDirection( _lineDirection )*_lineLength*time;
								end.position = ep;

								if ( time == 0 )
								{	
									_MeshRenderer.enabled = false;
									_animatingHolster = false; 
								}
						}
						else
						{	float time = Mathf.Clamp01( ( Time.time - _animStartTime )/holsterTime );
								Vector3 ep = start.position + transform.TransformDirection( _lineDirection )*_lineLength*time;
								end.position = ep;

								if ( time == 1 )
								{	_animatingHolster = false; }
						}
				}
				
				Vector3[] verts = MakeQuad(start.position, end.position, lineWidth);

				_Mesh.vertices = verts;
				_Mesh.triangles = _tris;
				_Mesh.uv = _uvs;
				_Mesh.colors = _colors;
				
				_Mesh.RecalculateBounds();
				_MeshFilter.mesh = _Mesh;
		}

		void OnDrawGizmos()
		{
				if ( start != null && end != null )
				{
						Debug.DrawLine( start.position, end.position, sabreColor );
				}
		}
}
