/*
 * Damages each Character that stays in the trigger, at most once per dealDamageTime for each
 * character, and hits on first contact. For example, with a 1 second time it hits at 10.0, skips
 * 10.5 and hits again at 11.0.
 */
using System.Collections.Generic;
using UnityEngine;

public class FireDamage : MonoBehaviour
{
	public SOFireDamage soFireDamage;
	private Dictionary<Character, float> charactersDamageTime = new Dictionary<Character, float>();

	public FireDamage()
	{
	}

	public void OnTriggerStay(Collider other)
	{
		Character character = other.GetComponent<Character>();
		if (character == null)
		{
			return;
		}
		if (this.charactersDamageTime.ContainsKey(character))
		{
			if (Time.fixedTime - this.charactersDamageTime[character] < this.soFireDamage.dealDamageTime)
			{
				return;
			}
			this.charactersDamageTime[character] = Time.fixedTime;
		}
		else
		{
			this.charactersDamageTime.Add(character, Time.fixedTime);
		}
		character.Damage(this.soFireDamage.damage, 0, character);
	}
}
