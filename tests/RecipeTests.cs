/*
 * Crafts through a command whose grid uses slashes between rows and commas between cells, a dash
 * for an empty cell, and name:count:data per item. It checks the printed recipe and leftovers,
 * categories, quest-gated recipes, recipe files read from the save folder on restart, and the
 * book's labels.
 */
using System.IO;
using System.Linq;
using Blocksters.Terrain.chunk;
using Xunit;

public class RecipeTests : SceneTest
{
	/// <summary>
	/// Orders the book's labels left to right and pairs each label's name with its text.
	/// </summary>
	string[] Book()
	{
		return scene.book.GetComponentsInChildren<UILabel>().OrderBy(l => l.transform.localPosition.x).Select(l => l.name + " " + l.text).ToArray();
	}

	[Fact]
	public void BuiltInRecipesAreLoadedIntoCategories()
	{
		Assert.Equal(new[] { "Building", "Other", "Tools" }, scene.recipeManager.Categories().OrderBy(c => c));
		Assert.Equal(new[] { "Bricks", "Planks", "Slab" }, scene.recipeManager.categorized["Building"].Select(r => r.name));
		Assert.Equal("Gunpowder", scene.recipeManager.categorized["Other"].Single().name);
	}

	[Fact]
	public void CraftFindsAShiftedGridAndConsumesIt()
	{
		// The torch shape sits one column right and one row down yet still matches. One item per
		// cell is used, leaving 2 of 3 coal and 1 of 2 sticks.
		string output = Run("craft -,-/-,Coal:3/-,Stick:2");
		Assert.Contains("Recipe Torch: Torch x4 (0)", output);
		Assert.Contains("left on the grid: Coal x2 (0), Stick x1 (0)", output);
		Assert.Contains("No recipe", Run("craft Coal,Sand:1"));
	}

	[Fact]
	public void QuestGatedRecipesWaitForTheirQuestOutsideCreativeMode()
	{
		// Bricks need a quest in story mode. Creative mode unlocks them, and so does clearing the
		// gatherer's step in story mode.
		Assert.Contains("No recipe", Run("craft Clay,Clay/Clay,Clay"));
		TerrainLoader.Mode = WorldMode.Creative;
		Assert.Contains("Recipe Bricks", Run("craft Clay,Clay/Clay,Clay"));
		TerrainLoader.Mode = WorldMode.Story;
		scene.gatherer.step = null;
		Assert.Contains("Recipe Bricks", Run("craft Clay,Clay/Clay,Clay"));
	}

	[Fact]
	public void ResultsInheritDataAndDyesAddUp()
	{
		// The slab keeps the plank's data 5. Red dye turns data 1 into 2 and yellow turns 2 into
		// 6, while two dyes, a dye with another block, a dye alone or a plank alone find no
		// recipe.
		Assert.Contains("Slab x2 (5)", Run("craft Plank:1:5,Plank"));
		Assert.Contains("Plank x1 (2)", Run("craft Red Dye,Plank:1:1"));
		Assert.Contains("Plank x1 (6)", Run("craft Yellow Dye,Plank:1:2"));
		Assert.Contains("No recipe", Run("craft Red Dye,Red Dye,Plank:1:2"));
		Assert.Contains("No recipe", Run("craft Red Dye,Sand,Plank"));
		Assert.Contains("No recipe", Run("craft Red Dye"));
		Assert.Contains("No recipe", Run("craft -,Plank:1:2"));
	}

	[Fact]
	public void UserRecipesAreReadAndRepeatedGridsSkipped()
	{
		Directory.CreateDirectory(Path.Combine(folder, "recipe"));
		File.WriteAllText(Path.Combine(folder, "recipe", "Stick.xml"),
			"<recipe name=\"Sticks\" category=\"\"><row><item name=\"Plank\"/></row><row><item name=\"Plank\"/></row><require>Nobody</require><result name=\"Stick\" count=\"4\"/></recipe>");
		File.WriteAllText(Path.Combine(folder, "recipe", "Wood.xml"),
			"<recipe name=\"More planks\"><row><item name=\"Wood\"/></row><result name=\"Plank\" count=\"8\"/></recipe>");
		string output = Capture(Restart);
		// Wood.xml is reported unloadable, and Wood still yields the built-in 4 planks. The empty
		// category lands in Other and the unknown required quest is dropped.
		Assert.Contains("Unable to load user recipe from file " + Path.Combine(folder, "recipe", "Wood.xml"), output);
		Recipe sticks = scene.recipeManager.categorized["Other"].Single(r => r.name == "Sticks");
		Assert.Empty(sticks.requiredQuests);
		Assert.Contains("Recipe Sticks: Stick x4 (0)", Run("craft Plank/Plank"));
		Assert.Contains("Plank x4 (0)", Run("craft Wood"));
	}

	[Fact]
	public void TheBookShowsACategoryUnlockedFirst()
	{
		// Bricks, still locked in story mode, gets a different label name from the unlocked
		// recipes, and the Building category starts selected.
		Assert.Equal(new[] { "a_recipe Planks", "a_recipe Slab", "z_recipe Bricks" }, Book());
		Assert.Equal("Building", UICamera.selectedObject.GetComponent<UILabel>().text);
		Run("book Tools");
		Assert.Equal(new[] { "a_recipe Torch" }, Book());
	}
}
