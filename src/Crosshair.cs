/*
 * Drives a crosshair's look through property setters that write straight to its material,
 * transform and a paused "ScaleFixed" animation state. Alpha and Visibility multiply together into
 * the material's alpha. Size and DistanceSize multiply into one effective size: above 1 it scales
 * the transform, and at or below 1 it scrubs the paused animation instead. Awake must run before
 * any setter, since every setter uses the cached components. Recoil replaces the whole local
 * position, while Distance changes only its z.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour 
{
	protected Transform myTransform;
	protected Material myMaterial;
	protected Animation myAnimation;
	protected AnimationState myAnimationState;
	
	
	protected Vector3 recoilValue;
	protected float alpha = 1;
	protected float visibility = 1;
	protected float size = 1;
	protected float distanceSize = 1;
	
	public virtual float Alpha
	{
		get
		{
			return this.alpha;
		}
		
		set
		{
			this.alpha = value;
            Color color = this.myMaterial.color;
            // With alpha 0.8 and visibility 0.5, the material alpha becomes 0.4.
            color.a = this.alpha * this.visibility;
            this.myMaterial.color = color;
		}
	}
	
	public virtual float Visibility
	{
		get
		{
			return this.visibility;
		}
		
		set
		{
			this.visibility = value;
            Color color = this.myMaterial.color;
            color.a = this.alpha * this.visibility;
            this.myMaterial.color = color;
		}
	}
	
	public virtual float Size
	{
		get
		{
			return this.size;
		}
		
		set
		{
			this.size = value;
			float realSize = this.size * this.distanceSize;
			// For example, size 2 times distanceSize 0.75 gives 1.5: scale 1.5 and animation time
			// 0. Size 0.5 times 1 gives scale 1 and animation time 0.5.
			if (realSize > 1)
			{
				this.myAnimationState.normalizedTime = 0;
				this.myTransform.localScale = new Vector3(realSize, realSize, 1);
			}
			else
			{
				this.myAnimationState.normalizedTime = 1 - realSize;
				this.myTransform.localScale = Vector3.one;
			}
		}
	}
	
	public virtual float DistanceSize
	{
		get
		{
			return this.distanceSize;
		}
		
		set
		{
			this.distanceSize = value;
            float realSize = this.size * this.distanceSize;
            if (realSize > 1)
            {
                this.myAnimationState.normalizedTime = 0;
                this.myTransform.localScale = new Vector3(realSize, realSize, 1);
            }
            else
            {
                this.myAnimationState.normalizedTime = 1 - realSize;
                this.myTransform.localScale = Vector3.one;
            }
		}
	}
	
	/// <summary>
	/// Returns the same product that the Size and DistanceSize setters use as the effective size.
	/// </summary>
	public virtual float RealDistance
	{
		get
		{
			return this.size * this.distanceSize;
		}
	}
	
	public virtual float Distance
	{
		get
		{
			return this.myTransform.localPosition.z;
		}
		
		set
		{
			Vector3 thisPosition = this.myTransform.localPosition;
			thisPosition.z = value;
			this.myTransform.localPosition = thisPosition;
		}
	}
	
	public virtual Vector3 Recoil
	{
		get
		{
			return this.recoilValue;
		}
		
		set
		{
			this.recoilValue = value;
            // The whole local position is overwritten, including z, so this replaces any value set
            // through Distance.
            this.myTransform.localPosition = value;
		}
	}
	
	protected virtual void Awake()
	{
		this.myTransform = this.GetComponent<Transform>();
		this.myMaterial = this.GetComponent<Renderer>().material;
		this.myAnimation = this.GetComponent<Animation>();
		this.myAnimationState = this.myAnimation["ScaleFixed"];

		// Speed 0 freezes the state, so only the setters move it through normalizedTime; Sample
		// applies the starting pose at once.
		this.myAnimationState.normalizedTime = 0;
		this.myAnimationState.speed = 0;
		this.myAnimationState.enabled = true;
		this.myAnimationState.weight = 1;
		this.myAnimation.Sample();
	}
	
	/// <summary>
	/// Applies size directly, without updating the stored size or distanceSize, and replaces the
	/// whole color, so the stored alpha and visibility are not reapplied.
	/// </summary>
	public virtual void SetSizeAndColor(float size, Color color)
	{
		if (size > 1)
		{
			this.myAnimationState.normalizedTime = 0;
			this.myTransform.localScale = new Vector3(size, size, 1);
		}
		else
		{
			this.myAnimationState.normalizedTime = 1 - size;
			this.myTransform.localScale = Vector3.one;
		}
		this.myMaterial.color = color;
	}
}
