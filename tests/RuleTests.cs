/*
 * Checks the rules the jobs rest on: time estimates per instruction and form, where a program ends
 * and which way it faces, refused moves, and which input wins within one frame. It also covers
 * enemy health and knockback, shots and their lifetimes, grabbing, jumping, firing windups, comet
 * flight, and the camera's dead zone. Most tests set a unit's state or a level flag directly, then
 * step frames and read the result.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on.
/// </summary>
public class RuleTests : Game
{
	[Fact]
	public void TimeEstimatesFollowTheInstructionAndTheFormItRunsIn()
	{
		FairyInstruction move = new FairyInstruction(FairyInstructionType.Move, new Vector2(3f, 0f), Vector2.zero);
		// Three units at 1.5 units a second take 2 s in Basic form.
		Assert.Equal(2f, move.GetTimeEstimate());
		PlayerFairy.program.AddLast(new FairyInstruction(FairyInstructionType.Transform, FairyForm.Shield));
		// Outside the program, the move takes the last planned form, Shield, and its estimate
		// doubles to 4.
		Assert.Equal(4f, move.GetTimeEstimate());
		PlayerFairy.program.AddFirst(move);
		// Placed first, the move runs before the transform, in Basic form again.
		Assert.Equal(2f, move.GetTimeEstimate());
		// A move built without a start position estimates 0.
		Assert.Equal(0f, new FairyInstruction(FairyInstructionType.Move, new Vector2(3f, 0f)).GetTimeEstimate());
		Assert.Equal(1.5f, new FairyInstruction(FairyInstructionType.Wait, 1.5f).GetTimeEstimate());
		Assert.Equal(0.25f, new FairyInstruction(FairyInstructionType.Transform, FairyForm.Glow).GetTimeEstimate());
		// A comet transform over the three units from (0, 0) to (3, 0) estimates 0.3.
		FairyInstruction comet = new FairyInstruction(FairyInstructionType.Transform, FairyForm.Comet, null, Vector2.zero, new Vector2(3f, 0f));
		Assert.Equal(0.3f, comet.GetTimeEstimate());
	}
	
	[Fact]
	public void TheProgramEndsAtTheLastPlaceAndFacesItsLastChange()
	{
		Level level = Level.singleton;
		bool facingRight;
		// With an empty program the end is the fairy's start, facing right, in Basic form.
		Assert.Equal("(1.5, 1.2)", level.GetProgramEndLocation(out facingRight).ToString());
		Assert.True(facingRight);
		Assert.Equal(FairyForm.Basic, level.GetLastForm());
		
		Run("click 100 80");
		// The move to x 1.0 goes left from 1.5, so the program ends facing left.
		Assert.Equal("(1.0, 0.8)", level.GetProgramEndLocation(out facingRight).ToString());
		Assert.False(facingRight);
		Run("key Alpha6");
		// The comet carries the end 100 units further left, to x -99.
		Assert.Equal("(-99.0, 0.8)", level.GetProgramEndLocation(out facingRight).ToString());
		Assert.False(facingRight);
		Assert.Equal(FairyForm.Comet, level.GetLastForm());
		
		// The right click undoes the comet. The new move, straight up with no change in x, reads
		// as facing right.
		Run("click 100 80 1", "click 100 150");
		Assert.Equal("(1.0, 1.5)", level.GetProgramEndLocation(out facingRight).ToString());
		Assert.True(facingRight);
	}
	
	[Fact]
	public void MovesThroughWallsOrFieldsOrInAFormThatCannotMoveAreRefused()
	{
		// The click at 650, 50 is refused for a wall and the one at 450, 150 for an electric
		// field, so neither adds a move.
		Run("click 650 50");
		Assert.Equal("You can't move through walls!", Error);
		Run("click 450 150");
		Assert.Equal("An electric field is in the way!", Error);
		Assert.Empty(PlayerFairy.program);
		
		// Alpha2 plans a Bouncy transform, and any move after it is refused until another form is
		// planned.
		Run("key Alpha2", "click 200 100");
		Assert.Equal("You can't move in Bouncy form!\nTransform into another form first.", Error);
		Assert.Single(PlayerFairy.program);
	}
	
	[Fact]
	public void OneFramePlansFormOverWaitOverUndoOverMove()
	{
		// The wait button at 25, 340 plans only the wait, not a move to the clicked point.
		Run("click 25 340");
		Assert.Equal(FairyInstructionType.Wait, PlayerFairy.program.Single().type);
		Run("click 75 340");
		Assert.Empty(PlayerFairy.program);
		
		// A form key held during a click wins. Alpha5 turns a left click into a Shield transform,
		// and Alpha1 turns a middle click into a Basic one, so no move or wait is planned.
		Input.Press(KeyCode.Alpha5);
		Run("click 200 100");
		Input.Release(KeyCode.Alpha5);
		Input.Press(KeyCode.Alpha1);
		Run("click 200 100 2");
		Input.Release(KeyCode.Alpha1);
		Assert.Equal(new[] { FairyForm.Shield, FairyForm.Basic }, PlayerFairy.program.Select(instruction => (FairyForm)instruction.parameter));
	}
	
	[Fact]
	public void EnemyHealthStopsAtZeroAndTheKillerSetsTheKnockback()
	{
		Run("key Space");
		MobEnemy mob = Find<MobEnemy>("Walking mob");
		Projectile shot = Mechanic.Shoot(Mechanic.prefabNormalProjectile, Vector3.zero, new Vector3(-1f, 0f, 0f), 0f);
		mob.maxHealth = 3;
		mob.health = 3;
		mob.TakeHit(shot);
		// A shot of default damage takes one point, from 3 to 2.
		Assert.Equal(2, mob.health);
		Assert.True(mob.alive);
		shot.damage = 5;
		mob.TakeHit(shot);
		// Damage 5 against 2 health stops at 0. The mob dies on the Ignore All layer, pushed the
		// way the shot flew, left.
		Assert.Equal(0, mob.health);
		Assert.False(mob.alive);
		Assert.True(mob.velocity.x < 0f);
		Assert.Equal(LayerMask.NameToLayer("Ignore All"), mob.gameObject.layer);
		
		TurretEnemy turret = Find<TurretEnemy>("Turret");
		turret.health = 0;
		turret.facingRight = false;
		// With no shot, the knockback goes against the facing, so a turret facing left is pushed
		// right.
		turret.TakeHit(null);
		Assert.True(turret.velocity.x > 0f);
	}
	
	[Fact]
	public void ShotsTurnAndExpireAndPlayerAimedOnesPassThroughEnemies()
	{
		MobEnemy mob = Find<MobEnemy>("Walking mob");
		TurretEnemy turret = Find<TurretEnemy>("Turret");
		Run("key Space");
		mob.walkSpeed = 0f;
		// The turret's shot starts at the mob and is not spent on it. It turns, since its
		// direction gains a y part.
		Projectile enemyShot = turret.Shoot(turret.prefabNormalProjectile, mob.transform.position - turret.transform.position, new Vector3(-1f, 0f, 0f), 0.1f);
		Projectile playerShot = Mechanic.Shoot(Mechanic.prefabNormalProjectile, new Vector3(2f, 1.6f, 0f), new Vector3(1f, 0f, 0f), 0f);
		Run("frames 30");
		Assert.True(enemyShot.alive);
		Assert.True(mob.alive);
		Assert.True(enemyShot.direction.y != 0f);
		Assert.True(playerShot.alive);
		// The player's shot, fired right, is alive after 30 frames and gone by 65.
		Run("frames 35");
		Assert.False(playerShot.alive);
		
		// Fired from the mob's own place, the player's shot hits and kills it within a frame.
		playerShot = Mechanic.Shoot(Mechanic.prefabNormalProjectile, mob.transform.position - Mechanic.transform.position, new Vector3(1f, 0f, 0f), 0f);
		Run("frames 1");
		Assert.False(playerShot.alive);
		Assert.False(mob.alive);
	}
	
	[Fact]
	public void TheMechanicGrabsANearGrabbableFairyAndLetsGo()
	{
		Run("key Space");
		Assert.True(Mechanic.AbleToGrab());
		// At x 2.1 the fairy is 0.6 further right than its start and out of reach; Shield form
		// also blocks the grab.
		Fairy.Position = new Vector2(2.1f, 1.2f);
		Assert.False(Mechanic.AbleToGrab());
		Fairy.Position = new Vector2(1.5f, 1.2f);
		Fairy.currentForm = FairyForm.Shield;
		Assert.False(Mechanic.AbleToGrab());
		Fairy.currentForm = FairyForm.Basic;
		
		Run("key C", "frames 30");
		Assert.True(Mechanic.grabbing);
		// Holding on, the mechanic hangs at about (1.4, 1.21).
		AssertNear(1.4f, Mechanic.PositionX);
		AssertNear(1.21f, Mechanic.PositionY);
		// The fairy turning Shield breaks the grab on the next frame. Pressing C twice grabs and
		// lets go again.
		Fairy.currentForm = FairyForm.Shield;
		Run("frames 1");
		Assert.False(Mechanic.grabbing);
		Fairy.currentForm = FairyForm.Basic;
		Run("key C", "key C");
		Assert.False(Mechanic.grabbing);
	}
	
	[Fact]
	public void AJumpIsShortOnAnEarlyRelease()
	{
		Run("key Space", "frames 5");
		float tap = Peak("key Z");
		float held = Peak("hold Z");
		// A tapped jump rises above 0.5, and a held one peaks at least 0.3 higher.
		Assert.True(tap > 0.5f && held > tap + 0.3f);
	}
	
	/// <summary>
	/// Records the highest PositionY over the 60 frames after the command, then releases Z so a
	/// held key does not carry into the next call.
	/// </summary>
	static float Peak(string command)
	{
		Run(command);
		float peak = 0f;
		for (int i = 0; i < 60; i++)
		{
			Run("frames 1");
			peak = Mathf.Max(peak, Mechanic.PositionY);
		}
		Run("release Z");
		return peak;
	}
	
	[Fact]
	public void TheMechanicFiresAfterItsWindupWhenTheLevelAllows()
	{
		Level.singleton.canPlayerAttack = false;
		Run("key Space", "hold X", "frames 60");
		Assert.Empty(Mechanic.ownedProjectiles);
		Level.singleton.canPlayerAttack = true;
		// Once allowed, the held X fires no shot through 38 frames, and the first shot appears by
		// frame 42.
		Run("frames 38");
		Assert.Empty(Mechanic.ownedProjectiles);
		Run("frames 4");
		Assert.NotEmpty(Mechanic.ownedProjectiles);
	}
	
	[Fact]
	public void TheFairyFliesAsACometAndFiresBothWaysInExterminateForm()
	{
		Run("key Alpha6", "key Space", "frames 16");
		float x = Fairy.PositionX;
		Run("frames 2");
		// Two frames add 20/60 to x, so the comet flies at 10 units a second.
		AssertNear(x + 20f / 60f, Fairy.PositionX);
		
		// In Exterminate form with two half-second waits planned, there are no shots after 50
		// frames, and shots going both ways by 60.
		Run("key R", "key Alpha4", "click 150 120 2", "click 150 120 2", "key Space", "frames 50");
		Assert.Empty(Fairy.ownedProjectiles);
		Run("frames 10");
		Assert.Contains(Fairy.ownedProjectiles, shot => shot.direction.x > 0f);
		Assert.Contains(Fairy.ownedProjectiles, shot => shot.direction.x < 0f);
	}
	
	[Fact]
	public void TheCameraKeepsTheMechanicInItsDeadZoneAndTheViewAboveTheOrigin()
	{
		Transform camera = Camera.main.transform;
		Find<BoxCollider>("Goal").enabled = false;
		Run("key Space");
		Mechanic.Position = new Vector2(5f, 0.4f);
		Run("frames 30");
		// At x 5 the focus stops 0.25 short of the mechanic, at 4.75, so the camera sits at 1.55.
		AssertNear(5f - 0.25f - 3.2f, camera.position.x);
		Mechanic.Position = new Vector2(4.6f, 0.4f);
		Run("frames 30");
		// At x 4.6 the mechanic is within 0.25 of that focus, so the camera stays put.
		AssertNear(5f - 0.25f - 3.2f, camera.position.x);
		Mechanic.Position = new Vector2(4f, 0.4f);
		Run("frames 30");
		// At x 4 the focus follows to 4.25 and the camera goes to 1.05.
		AssertNear(4f + 0.25f - 3.2f, camera.position.x);
		Mechanic.Position = new Vector2(0.5f, 0.4f);
		Run("frames 30");
		// At x 0.5 the camera would go below 0, so it stops at the origin.
		Assert.Equal(Vector2.zero.ToString(), ((Vector2)camera.position).ToString());
	}
}
