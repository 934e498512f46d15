using InControl;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	[Fact]
	public void LeftStickSetsVelocityAndSpeedPowerUpMultipliesIt()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
		});
		Host.SetAxis("Horizontal", 1f);
		Host.Step();
		Assert.Equal(new Vector3(5f, 0f, 0f), player.rigidbody.velocity);
		Assert.True(player.GetComponent<Animator>().GetBool(AnimatorPropertyKeys.Moving));

		Player.rapidSpeedEnabled = true;
		Player.adjustableSpeedRate = 2f;
		Player.lengthOfRapidSpeedInSeconds = 10f;
		Host.Step();
		Assert.Equal(new Vector3(10f, 0f, 0f), player.rigidbody.velocity);
	}

	[Fact]
	public void ReticuleFollowsTheMouseAndThePlayerFacesIt()
	{
		Player player = null;
		Host.BuildScene(() =>
		{
			Kit.Camera();
			player = Kit.Player(Vector3.zero);
		});
		// Screen 1024x768 and camera size 5 at the origin: 0.8 of the width is x = 4.
		Host.SetMousePosition(new Vector3(1024f * 0.8f, 384f, 0f));
		Host.Step(2);
		Assert.True(Vector3.Distance(player.ReticuleTransform.position, new Vector3(4f, 0f, -1f)) < 1e-4f);
		Assert.True(Vector3.Distance(player.transform.up, Vector3.right) < 1e-4f);
		LineRenderer line = player.GetComponentsInChildren<LineRenderer>()[0];
		Assert.True(Vector3.Distance(line.GetPosition(1), new Vector3(8f, 0f, 0f)) < 1e-3f);

		// Far off, the reticule stops at the smaller viewport side times 1.4: 10 × 1.4 = 14.
		Host.SetMousePosition(new Vector3(1024f * 10f, 384f, 0f));
		Host.Step();
		Assert.True(Vector3.Distance(player.ReticuleTransform.position, new Vector3(14f, 0f, -1f)) < 1e-3f);
	}
}
