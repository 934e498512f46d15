using Rotorz.PixelCameraKit;
using UnityEngine;
using Xunit;

public class CameraTests : GameTest
{
	static void AssertNear(Vector3 expected, Vector3 actual)
	{
		Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", was " + actual);
	}

	[Fact]
	public void FollowsAQuarterOfTheWayToTheReticuleTenBackAndAddedShakeDecays()
	{
		CameraController cam = null;
		Host.BuildScene(() =>
		{
			cam = Kit.With(Kit.Camera(), "followPlayer", true);
			Kit.Player(Vector3.zero);
		});
		// The right stick pushes the reticule 2 units a frame, up to 4 units out, at z -1.
		Host.SetAxis("RightStickX", 1f);
		Host.Step(2);
		AssertNear(new Vector3(1f, 0f, -10.25f), cam.transform.position);

		CameraController.AddScreenShake(Vector3.right);
		Host.Step();
		AssertNear(new Vector3(2f, 0f, -10.25f), cam.transform.position);
		// Shake falls to a tenth a second: 50 more frames leave 0.1 of it.
		Host.Step(50);
		AssertNear(new Vector3(1.1f, 0f, -10.25f), cam.transform.position);
	}

	[Fact]
	public void WithoutPixelCameraOrFollowingItHoldsAtTheOriginAndShakesForTheExplosionsLength()
	{
		Transform cam = null;
		Host.BuildScene(() =>
		{
			// The player sizes its reticule range by a PixelCamera; this one is not the main camera.
			new GameObject("Pixel View").AddComponent<PixelCamera>();
			GameObject go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			go.AddComponent<CameraController>();
			cam = go.transform;
			Kit.Player(new Vector3(3f, 2f, 0f));
		});
		Host.Step();
		Vector3 rest = new Vector3(0f, 0f, -10f);
		AssertNear(rest, cam.position);

		// 0.5 units for 0.5 s by default.
		new GameObject("Explosion").AddComponent<ScreenShakeOnAwake>();
		float decay = Mathf.Pow(0.1f, Time.deltaTime);
		Host.StepSeconds(0.4f);
		Vector3 before = cam.position - rest;
		Host.Step();
		Assert.True(Vector3.Distance(before * decay, cam.position - rest) > 1e-3f, "still shaking at 0.42 s");

		Host.StepSeconds(0.2f);
		before = cam.position - rest;
		Host.Step();
		AssertNear(before * decay, cam.position - rest);
		Assert.True(before.magnitude > 0.01f);
	}
}
