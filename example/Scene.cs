// Builds the scene's objects in code, as Unity would from the saved scene, with their serialized fields.
using System.Globalization;
using UnityEngine;

class Scene
{
	readonly SceneLoader m_loader = new SceneLoader();
	readonly Transform m_turbine, m_dish;
	readonly Rotator m_rotator;

	public Scene()
	{
		m_turbine = m_loader.Add<WindTurbineRotate>("WindTurbine").transform;
		m_rotator = m_loader.Add<Rotator>("Rotator");
		SceneLoader.Set(m_rotator, "m_rotationPerSecond", new Vector3(0f, 90f, 0f));
		var dish = m_loader.Add<SatelliteDish>("SatelliteDish");
		foreach (var part in new[] { "completeDish", "brokenDish" })
			SceneLoader.Set(dish, part, m_loader.Add(part, dish.transform, typeof(MeshRenderer)));
		dish.pivot = m_loader.Add("pivot", dish.transform);
		m_dish = dish.transform;
	}

	public void Load() { m_loader.Load(); }

	public string Describe()
	{
		var dish = m_dish.GetComponent<SatelliteDish>();
		return string.Format(CultureInfo.InvariantCulture, "turbine roll {0:0}  rotator yaw {1:0}  dish {2}",
			m_turbine.eulerAngles.z, m_rotator.transform.eulerAngles.y,
			dish.brokenDish.GetComponent<Renderer>().enabled ? "broken" : "complete");
	}
}
