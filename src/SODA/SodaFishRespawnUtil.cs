/*
 * Small data holders for a board position, a fish target position with a jam flag, and a reusable
 * cached tile object that can destroy its GameObject.
 */
using UnityEngine;

namespace SODA
{
	public class TILEPOINT
	{
		public Vector3 pos;
	}

	public class FISHTARGETINFO
	{
		public Vector3 pos;
		public bool bJamFish;
	}

	public class CACHETILE
	{
		public bool bUsed;

		public GameObject go;

		public void destroy()
		{
			Object.DestroyObject(go);
		}

	}
}
