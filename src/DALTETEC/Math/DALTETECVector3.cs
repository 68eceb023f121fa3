/*
 * Returns a newly built zero vector each time the property is read.
 */
using UnityEngine;

namespace DALTETEC.Math
{
	public static class DALTETECVector3
	{
		public static Vector3 zero
		{
			get { return new Vector3(0.0f, 0.0f, 0.0f); }
		}
	}
}
