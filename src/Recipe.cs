/*
 * Holds a crafting recipe as a two-dimensional grid of ingredient items plus a result item. The
 * constructor that takes a grid trims it to the bounding box of its non-null cells, so the same
 * layout placed anywhere on a larger grid gives equal recipes; Equals and GetHashCode then let a
 * recipe act as a dictionary key. HasEnough and Consume compare a stored recipe with one built
 * from the player's grid cell by cell, and both index the other grid with this grid's dimensions,
 * so the two grids must have the same size. Clone builds new items for the grid and the result.
 */
using System;
using System.Linq;
using Blocksters.Terrain.chunk;

[System.Serializable]
public class Recipe : IRecipe
{
    /// <summary>
    /// Indexed [row, column]; a null cell is an empty slot.
    /// </summary>
    public InvGameItem[,] ingredients;

    public string name { get; set; }
    public InvGameItem result { get; set; }
    public Quest[] requiredQuests { get; set; }
	/// <summary>
	/// Creative mode unlocks every recipe; otherwise each listed quest must be completed, and a
	/// null or empty list counts as met.
	/// </summary>
	public bool RequirementMet ()
	{
        if (TerrainLoader.Mode == WorldMode.Creative)
        {
            return true;
        }

        if (requiredQuests == null) {
            return true;    
        }
		foreach (Quest q in requiredQuests) {
			if (!q.IsCompleted ()) {
				return false;
			}
        }
        return true;
    }
    public string category;
    public float mana;
    public string inheritData;

    /// <summary>
    /// Deduct materials from <paramref name="source"/> inventory
    /// </summary>
    /// <param name="source">recipe with ingredients in inventory</param>
    /// <param name="count">the max times to deduct</param>
    /// <returns>acutally deducted times</returns>
    public int Consume(Recipe source, int count) {
        // min starts at count and drops to the fewest whole crafts any ingredient allows; e.g.
        // count 10 with 7 in a source cell whose ingredient needs 2 gives 3.
        int min = count;
        for (int i = 0; i < ingredients.GetLength(0); i++) {
            for (int j = 0; j < ingredients.GetLength(1); j++) {
                InvGameItem sourceItem = source.ingredients[i, j];
                InvGameItem item = ingredients[i, j];
                if (item != null) {
                    min = UnityEngine.Mathf.Min(min, sourceItem.count / item.count);
                }
            }
        }
        // Removes min crafts' worth from each source cell, changing the source items in place;
        // every non-null cell here needs a non-null source cell, which HasEnough(source)
        // guarantees.
        for (int i = 0; i < ingredients.GetLength(0); i++) {
            for (int j = 0; j < ingredients.GetLength(1); j++) {
                InvGameItem sourceItem = source.ingredients[i, j];
                InvGameItem item = ingredients[i, j];
                if (item != null) {
                    sourceItem.count -= item.count * min;
                }
            }
        }
        return min;
    }

    // HACK to find inheritData ingredient, it's the target
    public InvGameItem findIngredient(string inheritData)
    {
        // Scans the grid row by row and returns the first item whose base item name matches, or
        // null.
        foreach (InvGameItem item in ingredients)
        {
            if (item != null && item.baseItem.name == inheritData)
            {
                return item;
            }
        }

        return null;
    }

    public Recipe()
    {
    }

    public Recipe(InvGameItem[,] ingredients)
    {
        // trim matrix
        int min_x = ingredients.GetLength(0);
        int min_y = ingredients.GetLength(1);
        int max_x = 0;
        int max_y = 0;
        for (int i = 0; i < ingredients.GetLength(0); i++) {
            for (int j = 0; j < ingredients.GetLength(1); j++) {
                if (ingredients[i, j] != null) {
                    min_x = min_x < i ? min_x : i;
                    min_y = min_y < j ? min_y : j;
                    max_x = max_x > i ? max_x : i;
                    max_y = max_y > j ? max_y : j;
                }
            }
        }
        int w = max_x - min_x + 1;
        int h = max_y - min_y + 1;
        // With no non-null cells, e.g. an empty 3x3 grid, w is 0 - 3 + 1 = -2, so it clamps to 0
        // and the copy loop below runs no times.
        w = w < 0 ? 0 : w;
        h = h < 0 ? 0 : h;
        this.ingredients = new InvGameItem[w, h];
        for (int i = min_x; i <= max_x; i++) {
            for (int j = min_y; j <= max_y; j++) {
                this.ingredients[i - min_x, j - min_y] = ingredients[i, j];
            }
        }
    }

    /// <summary>
    /// Cells must be empty in both grids or filled in both, and each filled cell in other must hold
    /// at least the count this recipe asks for; item IDs are not compared here.
    /// </summary>
    public bool HasEnough(Recipe other)
    {
        for (int i = 0; i < ingredients.GetLength(0); i++)
        {
            for (int j = 0; j < ingredients.GetLength(1); j++)
            {
                InvGameItem otherItem = other.ingredients[i, j];
                InvGameItem item = ingredients[i, j];

                if (otherItem == null && item != null)
                {
                    return false;
                }

                if (otherItem != null && item == null)
                {
                    return false;
                }

                if (otherItem != null && item != null && otherItem.count < item.count)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Each new item gets baseItemID, data and count from the original; name, category, mana and
    /// requiredQuests are not copied and stay at their defaults.
    /// </summary>
    public Recipe Clone()
    {
        Recipe clone = new Recipe();

        clone.ingredients = new InvGameItem[this.ingredients.GetLength(0), this.ingredients.GetLength(1)];

        for (int i = 0; i < this.ingredients.GetLength(0); i++)
        {
            for (int j = 0; j < this.ingredients.GetLength(1); j++)
            {
                InvGameItem ingredient = this.ingredients[i, j];

                if (ingredient != null)
                {
                    InvGameItem ingredientCopy = new InvGameItem(ingredient.baseItemID);

                    ingredientCopy.data = ingredient.data;
                    ingredientCopy.count = ingredient.count;
                    clone.ingredients[i, j] = ingredientCopy;
                }
            }
        }

        if (this.result != null)
        {
            clone.result = new InvGameItem(this.result.baseItemID);
            clone.result.count = this.result.count;
            clone.result.data = this.result.data;
        }
        clone.inheritData = this.inheritData;
        return clone;
    }

    /// <summary>
    /// Counts and data are ignored: two recipes match when their grids have the same dimensions,
    /// the same empty cells and the same item ID in every filled cell.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        Recipe other = obj as Recipe;

        if (other == null)
        {
            return false;
        }

        if (other.ingredients.GetLength(0) != this.ingredients.GetLength(0))
        {
            return false;
        }

        if (other.ingredients.GetLength(1) != this.ingredients.GetLength(1))
        {
            return false;
        }

        for (int i = 0; i < other.ingredients.GetLength(0); i++)
        {
            for (int j = 0; j < other.ingredients.GetLength(1); j++)
            {
                InvGameItem otherItem = other.ingredients[i, j];
                InvGameItem myItem = this.ingredients[i, j];

                if (otherItem == null && myItem != null)
                {
                    return false;
                }

                if (otherItem != null && myItem == null)
                {
                    return false;
                }

                if (otherItem != null && myItem != null && otherItem.baseItemID != myItem.baseItemID)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Uses only item IDs and the null pattern, in line with Equals; every cell, empty or not,
    /// multiplies by 31, so position counts. Example: ID 2 then an empty cell gives (0 ^ 2) * 31 *
    /// 31 = 1922.
    /// </summary>
    public override int GetHashCode()
    {
        int hash = 0;
        foreach (InvGameItem item in ingredients)
        {
            if (item != null) {
                hash ^= item.baseItemID;
            }
            hash *= 0x1f;
        }
        return hash;
    }

    /// <summary>
    /// One line per row, empty cells shown as null and filled ones as name(count), then the result.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        sb.AppendLine("[Recipe]");
        for (int i = 0; i < ingredients.GetLength(0); i++)
        {
            for (int j = 0; j < ingredients.GetLength(1); j++)
            {
                InvGameItem item = this.ingredients[i, j];

                if (item == null)
                {
                    sb.Append("null ");
                    continue;
                }

                sb.AppendFormat("{0}({1}) ", item.name, item.count);
            }
            sb.AppendLine(string.Empty);
        }
        sb.AppendLine("result = " + result);

        return sb.ToString();
    }
}
