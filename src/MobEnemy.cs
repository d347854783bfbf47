/*
 * Flying enemy that ignores gravity and, while alive and before touching the player, heads for the
 * player mechanic each frame: straight at it when canFly, otherwise sideways at walkSpeed with a
 * constant downward velocity of 2. On trigger contact in Active mode it hits the player and takes
 * hits from live projectiles flagged to hit enemies.
 */
using UnityEngine;

public class MobEnemy : Enemy
{
	public bool canFly = true;
	
	protected override void Awake()
	{
		ignoresGravity = true;
		base.Awake();
	}
	
	public override void AdvanceFrame()
	{
		//Do fun stuff
		if (alive)
			UpdateMovement();
		
		base.AdvanceFrame();
	}
	
	public override void Reset()
	{
		base.Reset();
	}
	
	protected override void UpdateMovement()
	{
		base.UpdateMovement();
		
		if (alive && !hitPlayer)
		{
			//Determine difference in our positions
			Vector2 dif = PlayerMechanic.singleton.Position - Position;
			Vector2 difNormal = dif.normalized;
			
			if (canFly)
			{
				velocity = difNormal * walkSpeed;
			}
			else
			{
				//Apply left/right velocity
				if (dif.magnitude <= 0.0025f)
				{
					velocity.x = 0;
				}
				else if (dif.x > 0)
				{
					velocity.x = walkSpeed;
				}
				else if (dif.x < 0)
				{
					velocity.x = -walkSpeed;
				}
				else
				{
					velocity.x = 0;
				}
				
				//Apply downwards velocity
				velocity.y = -2f;
			}
		}
		else if (alive)
		{
			// Once hitPlayer is set, a live enemy stops in place.
			velocity = Vector2.zero;
		}
	}
	
	protected void OnTriggerEnter(Collider other)
	{
		if (Level.singleton.currentMode == LevelMode.Active)
		{
			//Damage the player on contact
			if (other.GetComponent<PlayerMechanic>() != null && alive)
			{
				PlayerMechanic.singleton.TakeHit(null);
				hitPlayer = true;
			}
			
			if (other.GetComponent<Projectile>() != null)
			{
				Projectile projectile = other.GetComponent<Projectile>();
				
				if (projectile.hitsEnemies && projectile.alive)
				{
					TakeHit(projectile);
				}
			}
		}
	}
}
