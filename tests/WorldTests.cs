/*
 * Checks the character controller's collisions against blocks written straight into the world,
 * then the world reload, then the weather's reaction to humidity, height, cover, water and mode.
 * Timed waits let the weather update between steps.
 */
using System.Collections.Generic;
using Blocksters.Terrain.chunk;
using UnityEngine;
using Xunit;

public class WorldTests : SceneTest
{
	/// <summary>
	/// Fetched from the terrain anew on each use.
	/// </summary>
	IWorld World { get { return scene.terrain.getWorld(); } }

	void Place(string block, int x, int y, int z)
	{
		// Writes a block of the named type with data 0 directly into the world.
		World[x, y, z] = new Block(scene.blocks[block], 0);
	}

	[Fact]
	public void TheCharacterLandsStopsAtWallsAndUnderCeilings()
	{
		Place("Stone", 0, 0, 0);
		Place("Stone", 1, 1, 0);
		Place("Stone", 0, 4, 0);
		// Each move is cut short at the first block. The centre rests 0.9 above the floor's top at
		// 1, stops 0.4 short of the wall face at x 1, and halts 0.9 below the ceiling at 4.
		Assert.Equal(CollisionFlags.Below, scene.controller.Move(new Vector3(0, -5, 0)));
		Assert.Equal(1.9f, scene.controller.transform.position.y, 4);
		Assert.Equal(CollisionFlags.Sides, scene.controller.Move(new Vector3(1, 0, 0)));
		Assert.Equal(0.6f, scene.controller.transform.position.x, 4);
		Assert.Equal(CollisionFlags.Above, scene.controller.Move(new Vector3(0, 2, 0)));
		Assert.Equal(3.1f, scene.controller.transform.position.y, 4);
	}

	[Fact]
	public void ACharacterInsideABlockIsPushedOutAndTouchesInteractiveBlocks()
	{
		List<string> touched = new List<string>();
		scene.controller.OnTouching += block => touched.Add(block.type.name);
		scene.controller.transform.position = new Vector3(0.5f, 3.5f, 0.5f);
		Place("Stone", 0, 2, 0);
		// Starting with its lower part inside the stone, a downward move of 1 ends 0.01 above the
		// start instead of sinking. With the stone gone, it lands on the chest at 2.9 and the
		// touching event reports the chest.
		scene.controller.Move(new Vector3(0, -1, 0));
		Assert.Equal(3.51f, scene.controller.transform.position.y, 4);
		World[0, 2, 0] = new Block(BlockType.Air, 0);
		Place("Chest", 0, 1, 0);
		scene.controller.Move(new Vector3(0, -5, 0));
		Assert.Equal(2.9f, scene.controller.transform.position.y, 4);
		Assert.Contains("Chest", touched);
	}

	[Fact]
	public void AReloadedWorldIsEmptyAndStillCountsPlacedBlocks()
	{
		// The reload turns the placed stone back into air and leaves nothing to land on, yet the
		// builder's count carries on from 1 to 2.
		Run("npc Builder", "button 1", "place Stone 0 0 0", "reload");
		Assert.Equal(BlockType.Air, World[0, 0, 0].type);
		Assert.Equal(CollisionFlags.None, scene.controller.Move(new Vector3(0, -5, 0)));
		Run("place Stone 5 0 0");
		Assert.Equal(2, ((PlaceStep)scene.builder.step).requiredBlock[0].completed);
	}
}

public class WeatherTests : SceneTest
{
	GameObject Rain { get { return scene.weather.weatherEffects[0]; } }
	GameObject Snow { get { return scene.weather.weatherEffects[1]; } }
	AudioSource Sound { get { return scene.weather.weatherSoundSource.audio; } }

	/// <summary>
	/// Runs after the base constructor, so the scene is built in story mode and only later updates
	/// see survival.
	/// </summary>
	public WeatherTests()
	{
		TerrainLoader.Mode = WorldMode.Survival;
	}

	[Fact]
	public void HumidityBringsRainThunderAndCloudsUntilSoundIsOff()
	{
		// Humidity 0.9 brings rain, its sound, thunder and a cloud minimum of 0.1. At 0.82 thunder
		// stops, and turning sound off silences the rain without ending it.
		Run("humidity 0.9", "wait 2");
		Assert.Equal(0.9f, scene.weather.humidity);
		Assert.True(Rain.activeSelf);
		Assert.False(Snow.activeSelf);
		Assert.True(Sound.isPlaying);
		Assert.True(scene.thunder.enabled);
		Assert.Equal(0.1f, scene.weather.skyMaterial.GetFloat("_CloudMin"), 4);
		Run("humidity 0.82", "wait 2");
		Assert.False(scene.thunder.enabled);
		scene.settings.enableSound = false;
		Run("wait 2");
		Assert.False(Sound.isPlaying);
		Assert.True(Rain.activeSelf);
	}

	[Fact]
	public void SnowFallsAtSnowHeight()
	{
		// At height 10 the same humidity gives snow and its sound instead of rain.
		scene.controller.transform.position = new Vector3(0.5f, 10, 0.5f);
		Run("humidity 0.9", "wait 2");
		Assert.True(Snow.activeSelf);
		Assert.False(Rain.activeSelf);
		Assert.Equal("Snow", Sound.clip.name);
	}

	[Fact]
	public void CoverWaterAndDepthStopTheWeather()
	{
		// A stone above at height 8 stops the rain and its sound until the reload clears it. A
		// submerged head and a depth of -21 each stop the rain again, and the depth also stops
		// thunder.
		Run("humidity 0.9", "wait 2", "place Stone 0 8 0", "wait 2");
		Assert.False(Rain.activeSelf);
		Assert.False(Sound.isPlaying);
		Run("reload", "wait 2");
		Assert.True(Rain.activeSelf);
		scene.motor.swimming.headUnderwater = true;
		Run("wait 2");
		Assert.False(Rain.activeSelf);
		scene.motor.swimming.headUnderwater = false;
		scene.controller.transform.position = new Vector3(0.5f, -21, 0.5f);
		Run("wait 2");
		Assert.False(Rain.activeSelf);
		Assert.False(scene.thunder.enabled);
	}

	[Fact]
	public void OutsideSurvivalHumidityFollowsTheTime()
	{
		TerrainLoader.Mode = WorldMode.Story;
		// Outside survival, a humidity of 5 does not stay and is back within 0 to 1 after the
		// wait.
		Run("humidity 5", "wait 2");
		Assert.InRange(scene.weather.humidity, 0f, 1f);
	}
}
