/*
 * A component that exposes its DB info and a GameObject.
 */
using UnityEngine;

namespace GalsaNia.Scripts.Tools
{
	public interface IDatabaseComponent
	{
		IDBInfo GetDBInfo ();
		GameObject GameObject { get; }
	}	
}
