/*
 * Declares a parameterless constructor, CastSpeel and Update, each with an empty body.
 */
using UnityEngine;

public class HeroMagicManager
{
	public HeroMagicManager()
	{
	}
	
	public void CastSpeel()
	{
	}
	
	
	public void Update()
	{
		
	}
}
