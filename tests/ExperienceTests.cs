/*
 * Drives a freshly built scene through text commands and checks the experience bar, the gun's
 * ammunition and reload cycle, and screenshots. It reads the UI objects, inventory counts and
 * printed output those commands leave behind.
 */
using System.IO;
using System.Text.RegularExpressions;
using Blocksters.Terrain.chunk;
using UnityEngine;
using Xunit;

public class ExperienceTests : SceneTest
{
	[Fact]
	public void ExperienceFillsTheBarAndRaisesALevel()
	{
		// 50 fills half of the first bar of 100, a scale of 200. The next 60 reach 110: one level,
		// with 10 carried into a bar of 105.
		Run("exp 50");
		Assert.Equal(200f, scene.experience.expBar.transform.localScale.x);
		Run("exp 60");
		Assert.Equal("Lvl 1", scene.experience.label.text);
		Assert.Equal(10, scene.experience.curExp);
		Assert.Equal(105, scene.experience.maxExp);
		Assert.NotNull(scene.experience.transform.Find("LevelUpEffect(Clone)"));
		Assert.True(scene.experience.levelUpSoundSource.audio.isPlaying);
	}

	[Fact]
	public void DyingLosesFivePercent()
	{
		Run("exp 100", "die");
		Assert.Equal(95, scene.experience.curExp);
	}

	[Fact]
	public void ExperienceComesBackAfterARestart()
	{
		// 250 spans the bars of 100 and 105 with 45 over, so the state read back after the quit
		// must match those numbers.
		Run("exp 250");
		Restart();
		Assert.Equal(2, scene.experience.curLvl);
		Assert.Equal(45, scene.experience.curExp);
		Assert.Equal(110, scene.experience.maxExp);
		Assert.Equal(7, scene.experience.skillPoints);
	}

	[Fact]
	public void LevelBandsRaiseOneLevelABar()
	{
		Experience exp = scene.experience;
		// The level is set just below a band edge. Passing the bar at level 9 gives a level-10 bar
		// of 105, and at level 11 the bar grows to 115.
		exp.curLvl = 9;
		Run("exp 101");
		Assert.Equal(10, exp.curLvl);
		Assert.Equal(105, exp.maxExp);
		Run("exp 105");
		Assert.Equal(11, exp.curLvl);
		Assert.Equal(115, exp.maxExp);
		exp.curLvl = 29;
		exp.maxExp = 100;
		Run("exp 100");
		Assert.Equal((30, 115, 11), (exp.curLvl, exp.maxExp, exp.skillPoints));
		// At level 200 the experience ends equal to its bar and the bar sits at its full 400
		// scale, while the points still rise to 31.
		exp.curLvl = 199;
		Run("exp 200");
		Assert.Equal((200, exp.maxExp, 31), (exp.curLvl, exp.curExp, exp.skillPoints));
		Assert.Equal(400f, exp.expBar.transform.localScale.x);

		// In creative mode, neither 500 experience nor a death moves the level set just before.
		TerrainLoader.Mode = WorldMode.Creative;
		exp.curLvl = 5;
		Run("exp 500", "die");
		Assert.Equal((5, 115), (exp.curLvl, exp.curExp));
	}
}

public class GunTests : SceneTest
{
	[Fact]
	public void AShotTakesABulletAndGunpowderAndReloads()
	{
		// The first shot straight after switching on leaves the bullets untouched. Only after a
		// one-second wait does a shot use one bullet and one gunpowder.
		Run("give Bullet 2", "give GunPowder 2", "gun on");
		Assert.Equal("Bullets: 2  Gunpowder: 2", scene.gun.label.text);
		Assert.True(scene.gun.shootButton.activeSelf);
		Run("shoot");
		Assert.Equal(2, scene.inventory.Count("Bullet", 0));
		Run("wait 1", "shoot");
		Assert.Equal("Bullets: 1  Gunpowder: 1", scene.gun.label.text);
		Assert.NotNull(GameObject.Find("Projectile(Clone)"));
		Assert.True(scene.reloading.activeSelf);
		Assert.Equal("Reload", scene.cooldown.text);
		Assert.True(scene.cooldown.gameObject.activeSelf);
		Run("wait 0.6");
		Assert.False(scene.reloading.activeSelf);
		Assert.False(scene.cooldown.gameObject.activeSelf);
		Run("gun off");
		Assert.False(scene.gun.shootButton.activeSelf);
	}

	[Fact]
	public void NoShotDuringCooldownOrWithoutGunpowder()
	{
		// The second shot falls inside the cooldown and the later one has no gunpowder, so only
		// one bullet goes and one projectile exists.
		Run("give Bullet 3", "give GunPowder 1", "gun on", "wait 1", "shoot", "shoot");
		Assert.Equal(2, scene.inventory.Count("Bullet", 0));
		Run("wait 1", "shoot");
		Assert.Equal(2, scene.inventory.Count("Bullet", 0));
		Assert.Single(Object.FindObjectsOfType(typeof(GameObject)), o => o.name == "Projectile(Clone)");
	}
}

public class ScreenshotTests : SceneTest
{
	[Fact]
	public void AScreenshotWritesAPng()
	{
		Match saved = Regex.Match(Run("shot"), @"Screenshot saved in (\S+/B_S_1024x640_[\d-]+_[\d-]+\.png)");
		Assert.True(saved.Success);
		byte[] png = File.ReadAllBytes(saved.Groups[1].Value);
		File.Delete(saved.Groups[1].Value);
		// The first 24 bytes must match a fixed header, and no temporary camera clone may remain.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 4, 0, 0, 0, 2, 128 }, png[..24]);
		Assert.Null(GameObject.Find("Main Camera(Clone)"));
	}

	[Fact]
	public void AWidthAbove1600WritesNothing()
	{
		string output = Run("shot 2000");
		Assert.DoesNotContain("Screenshot saved", output);
		Assert.False(scene.screenshots.takePictureSoundSourse.audio.isPlaying);
		Assert.Null(GameObject.Find("Main Camera(Clone)"));
	}
}
