/*
 * Base link of a script chain: FireAction does a step's work, then FireNext calls the next
 * script's FireAction, stopping at a null nextScript.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Tree Util/Tools/TreeBaseScript")]
public class TSBaseScript : MonoBehaviour
{
	
	public TSBaseScript	nextScript;

	[HideInInspector]
	public Color backgroundEditorColor = Color.black;

	public virtual void FireAction()
	{
		FireNext();
	}
	
	protected void FireNext()
	{
		if(nextScript != null)
		{
			nextScript.FireAction();
		}
	}
}
