/*
 * Stores the recoil value but, unlike the base class, never moves the transform.
 */
using UnityEngine;

public class Crosshair3D : Crosshair
{
	public override Vector3 Recoil
	{
		get
		{
			return this.recoilValue;
		}
		
		set
		{
			this.recoilValue = value;
		}
	}
}
