/*
 * Returns a unit vector perpendicular to the direction, built from the candidate by two cross
 * products. The result lies in the plane of the direction and the candidate.
 */
using RALRORIO.Framework;

namespace RALRORIO.PmdImporter
{
	public static class Helper
	{
		public static Vector3 GetVertical( this Vector3 direction, Vector3 verticalCandidate )
		{
			direction.Normalize();
			verticalCandidate.Normalize();
			float dot;
			Vector3.Dot( ref direction, ref verticalCandidate, out dot );
			// The squared dot test ignores sign, so a candidate within 60 degrees of the direction
			// or of its opposite has its components cycled. For example, (1,0,0) becomes (0,0,1).
			if ( dot * dot >= ( 0.5f * 0.5f ) )
			{
				var x = verticalCandidate.X;
				verticalCandidate.X = verticalCandidate.Y;
				verticalCandidate.Y = verticalCandidate.Z;
				verticalCandidate.Z = x;
			}

			Vector3 u;
			Vector3.Cross( ref direction, ref verticalCandidate, out u );
			u.Normalize();
			Vector3.Cross( ref u, ref direction, out verticalCandidate );
			return verticalCandidate;
		}
	}
}
