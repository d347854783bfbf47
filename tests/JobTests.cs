/*
 * Plays each job as a player would: keys, holds and clicks, with frames stepped at 1/60 s. After
 * each step the test checks the program the fairy is given, the units' positions, the level's mode
 * and the texts on screen. Pixel clicks land in world units through the camera, which starts at
 * the origin. Several tests move a unit or change a level setting first, to reach a case quickly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job of design.md, typed as a player would at the example's start.
/// </summary>
public class JobTests : Game
{
	[Fact]
	public void LoadingALevelPlansWithItsSettingsOrSkipsToActive()
	{
		Assert.Equal(LevelMode.Planning, Level.singleton.currentMode);
		Assert.Equal(Level.singleton.ambientLight, RenderSettings.ambientLight);
		Assert.True(Find<Renderer>("Comet").enabled);
		Assert.False(Find<Renderer>("Plan").enabled);
		Assert.True(Find<Renderer>("Planning marker").enabled);
		Assert.True(Find<Renderer>("Sign text").enabled);
		Transform panel = Find<LevelTransitionExit>("Transition").transform;
		// The transition panel slides in from short of x 26 and settles at 12 within 40 frames.
		Assert.True(panel.localPosition.x < 26f);
		Run("frames 40");
		AssertNear(12f, panel.localPosition.x);
		
		// F1 loads the next level, index 1, which skips planning and opens in Active mode with the
		// planning marker hidden.
		Run("key F1", "frames 1");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(LevelMode.Active, Level.singleton.currentMode);
		Assert.False(Find<Renderer>("Planning marker").enabled);
	}
	
	[Fact]
	public void AClickPlansAMoveWithItsPathAndAdvancesTheOtherUnits()
	{
		MobEnemy mob = Find<MobEnemy>("Flying mob");
		// A left click at 300, 80 becomes the point (3.0, 0.8), a move from the fairy's start at
		// (1.5, 1.2) over about 1.55 units.
		Run("click 300 80");
		
		FairyInstruction move = PlayerFairy.program.Single();
		Assert.Equal(FairyInstructionType.Move, move.type);
		Assert.Equal("(3.0, 0.8)", move.parameter.ToString());
		Assert.Contains("Move", Texts());
		Assert.Equal("(3.0, 0.8)", ((Vector2)Level.singleton.planningMarker.transform.position).ToString());
		// One PathDiagramMarker draws the move with four sub-markers, and the first of them crawls
		// between frames.
		PathDiagramMarker path = Object.FindObjectsOfType<PathDiagramMarker>().Single();
		Assert.Equal(4, path.subPathMarkers.Count);
		float crawl = path.subPathMarkers[0].transform.position.x;
		Run("frames 1");
		Assert.NotEqual(crawl, path.subPathMarkers[0].transform.position.x);
		// 1.55 units at 1.5 units/s are 62 frames of the mob's 2.5 units/s
		AssertNear(62 * 2.5f / 60f, (mob.Position - new Vector2(14f, 3f)).magnitude);
	}
	
	[Fact]
	public void AMiddleClickPlansAWaitAndTheWaitButtonLengthensIt()
	{
		// The third number picks the mouse button; button 2, the middle one, plans a wait of 0.5.
		// The wait button at 25, 340 then raises that last wait to 1.
		Run("click 150 120 2");
		Assert.Equal(0.5f, (float)PlayerFairy.program.Single().parameter);
		Run("click 25 340");
		FairyInstruction wait = PlayerFairy.program.Single();
		Assert.Equal(FairyInstructionType.Wait, wait.type);
		Assert.Equal(1f, (float)wait.parameter);
		Assert.Contains("Wait (1)", Texts());
	}
	
	[Fact]
	public void KeysAndFormButtonsPlanAllowedTransforms()
	{
		Run("key Alpha6");
		FairyInstruction comet = PlayerFairy.program.Single();
		Assert.Equal(FairyForm.Comet, (FairyForm)comet.parameter);
		// The comet's end is one unit right of the fairy's start at (1.5, 1.2).
		Assert.Equal("(2.5, 1.2)", comet.cometEndPosition.ToString());
		Assert.Contains("{Comet}", Texts());
		Run("key Alpha6");
		Assert.Single(PlayerFairy.program);
		// A second Comet transform in a row is refused, and the program keeps its single
		// instruction.
		Assert.Equal("You're already in Comet form!", Error);
		
		Run("click 325 340");
		Assert.Equal(FairyForm.Shield, Level.singleton.GetLastForm());
		// With the level's canGlow turned off, Alpha3 plans nothing, so the count stays at the
		// comet and shield transforms.
		Level.singleton.canGlow = false;
		Run("key Alpha3");
		Assert.Equal(2, PlayerFairy.program.Count);
	}
	
	[Fact]
	public void UndoRemovesTheLastInstructionAndRerunsTheUnits()
	{
		MobEnemy mob = Find<MobEnemy>("Flying mob");
		Run("click 300 80");
		Vector2 afterMove = mob.Position;
		// The undo button at 75, 340 removes the wait, and the mob is rerun to where it stood
		// after the move alone.
		Run("click 150 120 2", "click 75 340");
		
		Assert.Equal(FairyInstructionType.Move, PlayerFairy.program.Single().type);
		Assert.DoesNotContain("Wait (0.5)", Texts());
		Assert.Equal(afterMove.ToString(), mob.Position.ToString());
		// A right click, button 1, undoes too, and this empties the program.
		Run("click 100 100 1");
		Assert.Empty(PlayerFairy.program);
	}
	
	[Fact]
	public void PreviewMovesTheOtherUnitsAndPlanningResetsThem()
	{
		MobEnemy mob = Find<MobEnemy>("Flying mob");
		Run("click 300 80");
		Vector2 planEnd = mob.Position;
		// Q enters preview. Ten frames later the mob is left of where the plan put it, while the
		// fairy still reads its start.
		Run("key Q", "frames 10");
		
		Assert.Equal(LevelMode.Preview, Level.singleton.currentMode);
		Assert.True(mob.Position.x < planEnd.x);
		Assert.Equal("(1.5, 1.2)", Fairy.Position.ToString());
		Assert.Equal(0.5f, Find<tk2dTextMesh>("Move marker").color.a);
		// The button at 525, 340 goes back to planning. That puts the mob at its start (14, 3) at
		// once, and one frame later it is rerun to the plan's end.
		Run("click 525 340");
		Assert.Equal(LevelMode.Planning, Level.singleton.currentMode);
		Assert.Equal("(14.0, 3.0)", mob.Position.ToString());
		Run("frames 1");
		Assert.Equal(planEnd.ToString(), mob.Position.ToString());
	}
	
	[Fact]
	public void StartResetsTheUnitsAndRunsTheProgram()
	{
		MobEnemy mob = Find<MobEnemy>("Flying mob");
		Run("click 300 80", "key Space");
		
		Assert.Equal(LevelMode.Active, Level.singleton.currentMode);
		// Space resets the units and runs one frame at once, leaving the mob 2.5/60, about 0.042,
		// from its start.
		AssertNear(2.5f / 60f, (mob.Position - new Vector2(14f, 3f)).magnitude);
		Assert.Equal(0.2f, Find<tk2dTextMesh>("Move marker").color.a);
		Run("frames 30");
		// 31 frames at 1.5 units a second make 0.775 units, about half of the 1.55-unit move.
		AssertNear(31 * 1.5f / 60f, (Fairy.Position - new Vector2(1.5f, 1.2f)).magnitude);
	}
	
	[Fact]
	public void ThePlayerWalksTheMechanic()
	{
		Run("key Space", "hold RightArrow", "frames 30");
		// From x 1, 31 frames at 1.75 units a second reach about 1.904.
		AssertNear(1f + 31 * 1.75f / 60f, Mechanic.PositionX);
		Assert.Equal("Walk", Mechanic.GetComponent<tk2dSpriteAnimator>().CurrentClip);
		Run("release RightArrow", "frames 1");
		Assert.Equal("Stand", Mechanic.GetComponent<tk2dSpriteAnimator>().CurrentClip);
	}
	
	[Fact]
	public void MobsChaseAndKillOnTouch()
	{
		MobEnemy mob = Find<MobEnemy>("Walking mob");
		Run("key Space");
		// Putting the mob right beside the mechanic's start makes the touch happen within 30
		// frames.
		mob.Position = new Vector2(2.5f, 0.2f);
		Run("frames 30");
		Assert.False(Mechanic.alive);
		Assert.True(mob.hitPlayer);
	}
	
	[Fact]
	public void TheTurretFiresOnItsTimerAndItsShotKills()
	{
		TurretEnemy turret = Find<TurretEnemy>("Turret");
		Run("key Space");
		turret.Position = new Vector2(3f, 0.4f);
		// With the frame Space runs, there is no shot after 59 frames and one by frame 61, about
		// one second in. Forty frames later the mechanic is dead and pushed left, away from the
		// turret on its right.
		Run("frames 58");
		Assert.Empty(Object.FindObjectsOfType<Projectile>());
		Run("frames 2");
		Assert.Equal(turret, Object.FindObjectsOfType<Projectile>().Single().owner);
		Run("frames 40");
		Assert.False(Mechanic.alive);
		Assert.True(Mechanic.velocity.x < 0f);
	}
	
	[Fact]
	public void PlayerShotsKnockEnemiesAway()
	{
		MobEnemy mob = Find<MobEnemy>("Walking mob");
		Run("key Space");
		mob.Position = new Vector2(2.2f, 0.2f);
		mob.walkSpeed = 0f;
		// Held for 70 frames, X lands enough shots to bring the stopped mob to 0 health. It dies
		// pushed right, away from the mechanic.
		Run("hold X", "frames 70");
		Assert.Equal(0, mob.health);
		Assert.False(mob.alive);
		Assert.True(mob.velocity.x > 0f);
	}
	
	[Fact]
	public void PoisonKillsAndTheLevelReloadsWithThePlan()
	{
		// The plan is move, wait and a Shield transform. Walking left for 40 frames kills the
		// mechanic, and 40 frames later the level is marked failed.
		Run("click 300 80", "click 150 120 2", "key Alpha5", "key Space", "hold LeftArrow", "frames 40");
		Assert.False(Mechanic.alive);
		Run("release LeftArrow", "frames 40");
		Assert.True(Level.singleton.completionIsFailure);
		Level failed = Level.singleton;
		Run("frames 40");
		
		// Another 40 frames replace the failed Level with a new one. It plans again with the same
		// three instructions and shows the Shield label.
		Assert.NotEqual(failed, Level.singleton);
		Assert.Equal(LevelMode.Planning, Level.singleton.currentMode);
		Assert.Equal(new[] { "Move", "Wait", "Transform" }, PlayerFairy.program.Select(instruction => instruction.type.ToString()));
		Assert.Contains("{Shield}", Texts());
	}
	
	[Fact]
	public void TheGoalLeadsToTheNextLevelAndTheLastBackToTheFirst()
	{
		Transform panel = Find<LevelTransitionExit>("Transition").transform;
		// Holding right for 100 frames reaches the goal. The panel has moved in by 40 frames
		// later, and level 1 is loaded 20 frames after that.
		Run("key Space", "hold RightArrow", "frames 100");
		Assert.True(Level.singleton.levelCompleted);
		Assert.False(Level.singleton.completionIsFailure);
		Run("frames 40");
		Assert.True(panel.localPosition.x < 12f);
		Run("frames 20");
		Assert.Equal(1, Application.loadedLevel);
		Run("frames 100");
		// Level 1 is the last, so it leads back to level 0 within 100 frames.
		Assert.Equal(0, Application.loadedLevel);
	}
	
	[Fact]
	public void RestartReloadsAtOnceWithAnEmptyPlan()
	{
		Level before = Level.singleton;
		System.IO.TextWriter console = System.Console.Out;
		System.IO.StringWriter output = new System.IO.StringWriter();
		System.Console.SetOut(output);
		// The restart button at 575, 340 replaces the level in the same frame, mid-run. Console
		// output is captured to check that no exception was printed.
		Run("click 300 80", "key Space", "frames 5", "click 575 340");
		System.Console.SetOut(console);
		Assert.DoesNotContain("Exception", output.ToString());
		Assert.NotEqual(before, Level.singleton);
		Run("frames 1");
		Assert.Empty(PlayerFairy.program);
		// One frame later the program is empty and the panel is back at its resting place (12,
		// 11.5).
		Assert.Equal("(12.0, 11.5)", ((Vector2)Find<LevelTransitionExit>("Transition").transform.localPosition).ToString());
	}
	
	[Fact]
	public void TheCameraFollowsThePlanAndPansAndLocks()
	{
		Transform camera = Camera.main.transform;
		Run("click 300 80", "click 630 250", "frames 60");
		// the plan ends at (6.3, 2.5): the focus keeps it on the dead zone's edge
		AssertNear(6.3f - 0.25f - 3.2f, camera.position.x);
		// The camera's position sits 3.2 left and 1.8 below its focus, as the locked case at (10,
		// 5) shows with 6.8 and 3.2.
		AssertNear(0.07f, camera.position.y);
		MFCamera.singleton.LockInPlace(10f, 5f);
		Run("frames 60");
		AssertNear(10f - 3.2f, camera.position.x);
		AssertNear(5f - 1.8f, camera.position.y);
		MFCamera.singleton.Unlock();
		Run("frames 60");
		// back from the right, the focus stops on the dead zone's other edge
		AssertNear(6.3f + 0.25f - 3.2f, camera.position.x);
		
		Run("hold D", "frames 9", "release D");
		// Nine frames of D after the key press pan the camera one unit right, from 3.35 to 4.35.
		AssertNear(4.35f, camera.position.x);
	}
	
	[Fact]
	public void ShakingMovesTheScreenForItsTime()
	{
		Shaker.singleton.Shake(0.5f, 0.1f);
		Run("frames 1");
		Vector3 offset = Shaker.singleton.transform.position;
		Assert.True(offset.magnitude > 0f && System.Math.Abs(offset.x) <= 0.5f && System.Math.Abs(offset.y) <= 0.5f);
		Assert.Equal(offset.x, Camera.main.transform.position.x);
		// Nine frames are 0.15 s, longer than the 0.1 s shake, so the shaker is back at zero.
		Run("frames 8");
		Assert.Equal(Vector3.zero.ToString(), Shaker.singleton.transform.position.ToString());
	}
	
	[Fact]
	public void ATrampolineBouncesTheMechanicOnce()
	{
		Run("key Space", "frames 5");
		// Five frames in, a bounce sets the vertical speed to 15. A second bounce one frame later
		// is ignored, and one 16 frames after the first works again.
		Mechanic.TakeTrampolineBounce();
		Assert.Equal(15f, Mechanic.velocity.y);
		Run("frames 1");
		Mechanic.velocity.y = -1f;
		Mechanic.TakeTrampolineBounce();
		Assert.Equal(-1f, Mechanic.velocity.y);
		Run("frames 15");
		Mechanic.TakeTrampolineBounce();
		Assert.Equal(15f, Mechanic.velocity.y);
	}
	
	[Fact]
	public void AnErrorMessageShowsForItsTime()
	{
		ErrorText.SetMessage("Nope", 0.5f);
		Assert.Equal("Nope", Error);
		// 0.5 s is 30 frames. The message still shows after 29 and is cleared by 31.
		Run("frames 29");
		Assert.Equal("Nope", Error);
		Run("frames 2");
		Assert.Equal(string.Empty, Error);
	}
}
