/*
 * Runs the example from the console: Main builds the scene, prints the usage and passes each input
 * line to Command. Command splits the line on spaces and dispatches on the first word to a scene
 * component or a sent message, then runs three frames so the effect shows before the next line is
 * read. Arguments that fail in one of the caught ways print the usage instead, and the frames
 * still run. Main stops when input ends, calling Engine.Quit itself, or when quit returns false
 * after it has already called Engine.Quit.
 */
using System;
using System.Linq;
using UnityEngine;
using Blocksters.Terrain.chunk;

/// <summary>
/// The host's part: runs frames and turns each typed line into the player's input or an event of
/// the game world.
/// </summary>
public partial class Scene
{
	/// <summary>
	/// Seconds per frame. wait divides by it, so wait 1 runs Math.Round(1 / 0.02) = 50 frames.
	/// </summary>
	public const float FrameTime = 0.02f;
	public const string Usage = "Commands: exp N | die | give ITEM N [DATA] | gun on|off | shoot | shot [WIDTH] | kill MOB"
		+ " | place BLOCK X Y Z [DATA] | npc QUEST | button 1|2 | menu N | scroll | quests | book CATEGORY"
		+ " | craft ROW/ROW (cells Name[:count[:data]] split by commas, - for empty) | move DX DY DZ"
		+ " | mode Story|Creative|Survival | reload | humidity H | wait SECONDS | look | quit";

	public static void Main()
	{
		Scene scene = Build();
		Console.WriteLine(Usage);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!scene.Command(line))
			{
				return;
			}
		}
		Engine.Quit();
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(FrameTime);
		}
	}

	/// <summary>
	/// The words before the first number, joined: item names may hold spaces.
	/// </summary>
	static string Name(string[] words, out int next)
	{
		// Starts after the command word and stops at the first word that parses as an int. For
		// give Red Dye 5 2, next ends at 3, so the name is Red Dye, 5 is the count and 2 the data.
		// With no number at all, next equals the word count, and the caller's w[next] throws
		// IndexOutOfRangeException.
		next = 1;
		while (next < words.Length && !int.TryParse(words[next], out _)) next++;
		if (next == 1) throw new ArgumentException("a name is missing");
		return string.Join(" ", words, 1, next - 1);
	}

	static string Path(Transform t)
	{
		// Builds the path by recursion, root first: a Label under Button1 under NPCPanel under UI
		// prints UI/NPCPanel/Button1/Label.
		return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
	}

	/// <summary>
	/// Runs one command, then frames until its result shows. False after quit.
	/// </summary>
	public bool Command(string line)
	{
		string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		int next;
		try
		{
			switch (w[0])
			{
				case "exp": experience.AddjustCurrentExperience(int.Parse(w[1])); break;
				case "die": experience.LostExp(); break;
				case "give":
					string item = Name(w, out next);
					// Collect takes data before count. The data is the optional word after the
					// count and defaults to 0.
					bool taken = inventory.Collect(item, w.Length > next + 1 ? int.Parse(w[next + 1]) : 0, int.Parse(w[next]));
					Console.WriteLine("{0}: {1}{2}", item, inventory.Count(item, -1), taken ? "" : " (refused)");
					break;
				case "gun": gunObject.SetActive(w[1] == "on" ? true : w[1] == "off" ? false : throw new ArgumentException(w[1])); break;
				case "shoot": gun.SendMessage("Shoot"); break;
				case "shot":
					if (w.Length > 1) screenshots.resWidth = int.Parse(w[1]);
					screenshots.SendMessage("MakeScreenshot");
					break;
				case "kill": questManager.GetKilled(w[1]); break;
				case "place":
					// The block name is the single word w[1], looked up in blocks. An unknown name
					// throws KeyNotFoundException, which the catch below turns into a bad command.
					terrain.world[int.Parse(w[2]), int.Parse(w[3]), int.Parse(w[4])] =
						new Block(blocks[w[1]], w.Length > 5 ? byte.Parse(w[5]) : (byte)0);
					break;
				case "npc": questManager.OnNPCQuest(questManager[w[1]] ?? throw new ArgumentException("no quest " + w[1])); break;
				case "button":
					GameObject button = w[1] == "1" ? questManager.ActionButton1 : w[1] == "2" ? questManager.ActionButton2 : null;
					// Refuses a word other than 1 or 2, or a button that is not active in the
					// hierarchy, before sending OnQuestAction1 or OnQuestAction2.
					if (button == null || !button.activeInHierarchy) throw new ArgumentException("no button " + w[1]);
					questManager.SendMessage("OnQuestAction" + w[1]);
					break;
				// N counts from 1, so menu 1 clicks the first child of the quest menu.
				case "menu": questMenu.transform.GetChild(int.Parse(w[1]) - 1).gameObject.SendMessage("OnClick"); break;
				case "scroll":
					resetScroll.SendMessage("OnClick");
					Console.WriteLine("Scroll at " + scrollPanel.transform.localPosition);
					break;
				case "quests": questManager.SendMessage("OnQuestButton"); break;
				case "book":
					string category = string.Join(" ", w, 1, w.Length - 1);
					bookList.GetComponentsInChildren<UILabel>().First(l => l.text == category).SendMessage("OnClick");
					break;
				// Passes the rest of the raw line, because cells are split by commas and slashes,
				// not spaces. Only blanks can stand before the command word, so the first craft
				// found in the line is that word.
				case "craft": Craft(line.Substring(line.IndexOf("craft") + 5).Trim()); break;
				case "move":
					CollisionFlags flags = controller.Move(new Vector3(float.Parse(w[1]), float.Parse(w[2]), float.Parse(w[3])));
					Console.WriteLine("Player at {0}, {1}", controller.transform.position.ToString("F2"), flags);
					break;
				case "mode": TerrainLoader.Mode = Enum.Parse<WorldMode>(w[1]); break;
				case "reload": terrain.ReloadWorld(); break;
				case "humidity": weather.humidity = float.Parse(w[1]); break;
				// Returns early, so wait runs only its own frames and not the three at the end.
				case "wait": Frames((int)Math.Round(float.Parse(w[1]) / FrameTime)); return true;
				case "look":
					foreach (GameObject go in UnityEngine.Object.FindObjectsOfType(typeof(GameObject)))
					{
						UILabel label = go.GetComponent<UILabel>();
						Console.WriteLine(label == null ? Path(go.transform) : Path(go.transform) + ": " + label.text);
					}
					break;
				case "quit": Engine.Quit(); return false;
				default: throw new ArgumentException(w[0]);
			}
		}
		catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException
			|| ex is ArgumentOutOfRangeException || ex is InvalidOperationException || ex is System.Collections.Generic.KeyNotFoundException)
		{
			// Only the exception types in the filter reach this point; any other type escapes
			// Command and Main.
			Console.WriteLine("Bad command ({0}). {1}", ex.Message, Usage);
		}
		// Runs after every command except quit and wait, including a command that failed.
		Frames(3);
		return true;
	}

	/// <summary>
	/// Prints what the recipe search gives for the grid, then crafts it once from the grid.
	/// </summary>
	void Craft(string rows)
	{
		// Rows are split on slashes and cells on commas. The grid is as wide as the longest row,
		// so shorter rows and - cells stay null. For Plank,-/Stick the grid is 2 by 2, with Plank
		// at [0,0], Stick at [1,0] and the other two cells empty.
		string[][] cells = rows.Split('/').Select(row => row.Split(',')).ToArray();
		InvGameItem[,] grid = new InvGameItem[cells.Length, cells.Max(row => row.Length)];
		for (int i = 0; i < cells.Length; i++)
		{
			for (int j = 0; j < cells[i].Length; j++)
			{
				string[] parts = cells[i][j].Trim().Split(':');
				if (parts[0] == "-") continue;
				// A cell reads Name[:count[:data]], with count defaulting to 1 and data to 0. An
				// unknown name makes FindItemID return -1, so the item gets id -1 rather than
				// raising an error.
				grid[i, j] = new InvGameItem(InvDatabase.FindItemID(InvDatabase.FindByName(parts[0]))) {
					count = parts.Length > 1 ? int.Parse(parts[1]) : 1,
					data = parts.Length > 2 ? byte.Parse(parts[2]) : (byte)0
				};
			}
		}
		Recipe source = new Recipe(grid);
		IRecipe recipe = recipeManager.search(source);
		if (recipe == null)
		{
			Console.WriteLine("No recipe");
			return;
		}
		Console.WriteLine("Recipe {0}: {1}", recipe.name, recipe.result);
		// Prints Consume's return value as the number of crafts, then the non-null ingredients of
		// source as they are after Consume.
		Console.WriteLine("Crafted {0} times, left on the grid: {1}", recipe.Consume(source, 1),
			string.Join(", ", source.ingredients.Cast<InvGameItem>().Where(item => item != null)));
	}
}
