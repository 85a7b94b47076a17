/*
 * Reports its removal once to whoever assigned OnObjectKilled, whether the object is destroyed or
 * gets OnObjectGotKilled; isObjectKilled keeps the second path from reporting again.
 */
using UnityEngine;

public class KillableMissionObject : MonoBehaviour
{
	public delegate void ObjectKilledDelegate();
	public ObjectKilledDelegate OnObjectKilled;
	
	private KillableMissionObjectsController objectsCounter;	

	bool isObjectKilled = false;
	
	void OnDestroy ()
	{
		if(OnObjectKilled != null && !isObjectKilled)
		{
			OnObjectKilled();
			isObjectKilled = true;
		}	
	}

	void OnObjectGotKilled ()
	{
		if(OnObjectKilled != null && !isObjectKilled)
		{
			OnObjectKilled();
			isObjectKilled = true;
		}	
	}
}
