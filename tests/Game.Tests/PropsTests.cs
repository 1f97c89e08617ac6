/*
 * Checks that scenery props turn at their per-second rates over half a second of frames and that a
 * satellite dish shows one of its two models.
 */
using UnityEngine;
using Xunit;

// Scenery props turn at their rates and pick their random looks once, at Start.
public class PropsTests : GameTest
{
	[Fact]
	public void PropsTurnAtTheirRatePerSecond()
	{
		var rotator = Scene.Add<Rotator>("Rotator");
		rotator.RotationPerSecond = new Vector3(0f, 90f, 0f);
		var turbine = Scene.Add<WindTurbineRotate>("Turbine");
		var around = Scene.Add<RotateAround>("Around");
		Scene.Load();
		Run(0.02f);
		float yaw = rotator.transform.eulerAngles.y, roll = turbine.transform.eulerAngles.z, aroundYaw = around.transform.eulerAngles.y;

		Run(0.5f);

		// 90 degrees a second for 0.5 s adds 45. The turbine's roll is compared after wrapping at
		// 360 with Mathf.Repeat.
		Assert.Equal(yaw + 45f, rotator.transform.eulerAngles.y, 1);
		Assert.Equal(Mathf.Repeat(roll + 0.5f * turbine.speed, 360f), turbine.transform.eulerAngles.z, 1);
		Assert.Equal(aroundYaw + 0.5f * around.speed, around.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void SatelliteDishShowsExactlyOneModel()
	{
		var dish = Scene.Add<SatelliteDish>("Dish");
		dish.completeDish = Scene.Add("Complete", dish.transform, typeof(MeshRenderer));
		dish.brokenDish = Scene.Add("Broken", dish.transform, typeof(MeshRenderer));
		Scene.Load();

		Run(0.02f);

		// Exactly one renderer is enabled, whichever look was picked.
		Assert.NotEqual(dish.completeDish.GetComponent<Renderer>().enabled, dish.brokenDish.GetComponent<Renderer>().enabled);
	}
}
