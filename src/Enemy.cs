using UnityEngine;

public class Enemy : Unit
{
	public int maxHealth = 1;
	public int health;
	
	public bool hitPlayer = false;
	
	protected override void Awake()
	{
		base.Awake();
		
		health = maxHealth;
	}
	
	public override void AdvanceFrame()
	{
		base.AdvanceFrame();
	}
	
	/// <summary>
	/// Receives a hit from yonder projectile
	/// </summary>
	/// <param name="source"></param>
	public void TakeHit(Projectile source)
	{
		//Lose health
		if (source != null)
		{
			// Clamped at zero so extra damage cannot drive health negative.
			health = Mathf.Clamp(health - source.damage, 0, maxHealth);
		}
		
		//If we're dead, get knocked back in the direction of the projectile
		if (health <= 0)
		{
			// With no projectile, knockback uses the current facing.
			bool hitFromRight = facingRight;
			if (source != null)
			{
				// A projectile moving left came from the right.
				hitFromRight = (source.direction.x < 0);
			}
			
			TakeDeathKnockback(hitFromRight);
			alive = false;
		}
	}
}
