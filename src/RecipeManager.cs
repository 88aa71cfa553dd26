/*
 * Loads recipes from XML, indexes them and answers crafting lookups. On Start it parses each
 * built-in text asset and then each .xml file in the recipe folder under the persistent data path,
 * turning each into a Recipe whose required quests come from the quest manager. Each parsed recipe
 * goes into the matcher, the flat list and a per-category list, in that order. search first tries
 * dye colouring, which builds a recipe on the fly from the grid, and otherwise looks the grid up
 * in the matcher, copying the data byte of the inherit ingredient onto a cloned result when the
 * recipe names one.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using System.Xml.Serialization;
using System.IO;
using Blocksters.Terrain.renderer;

public class RecipeManager : MonoBehaviour
{
    public QuestManager questManager;
    public TextAsset[] recipes;
    /// <summary>
    /// Keyed by ingredient layout and item IDs, so two recipes with the same layout cannot both be
    /// added.
    /// </summary>
    RecipeMatcher matcher = new RecipeMatcher();
    public List<Recipe> recipeList = new List<Recipe>();
    public Dictionary<string, List<Recipe>> categorized = new Dictionary<string, List<Recipe>>();

    // items that can be tinted with dyes
    static readonly string[] dyeableItems = new string[] {
        "Snow", "Sand", "Paraffin", "Plank", "Clear Plank", "Birch Plank", "Palm Plank", "Bricks"
    };

	public ICollection<string> Categories() {
		return categorized.Keys;
	}

    /// <summary>
    /// A missing or empty name marks an empty cell and yields null; otherwise the item is found by
    /// name and given the XML count and data.
    /// </summary>
    private InvGameItem ToGameItem (RecipeXml.Item xmlItem)
    {
        if (xmlItem.name == string.Empty || xmlItem.name == null)
        {
            return null;
        }

        return new InvGameItem(InvDatabase.FindItemID(InvDatabase.FindByName(xmlItem.name))) { count = xmlItem.count, data = (byte)xmlItem.data };
    }

    private InvGameItem[,] ToGameItems (RecipeXml.Row[] rows) {
        // The grid is as wide as the longest row, and the loop below reads that many items from
        // every row.
        int columns = rows.Select(row => row.items.Length).Max();
        InvGameItem[, ] gameItems = new InvGameItem[rows.Length, columns];
        
        for (int i = 0; i < rows.Length; i++) {
            for (int j = 0; j < columns; j++) {
                gameItems [i, j] = ToGameItem(rows [i].items [j]);
            }
        }
        return gameItems;
    }

    /// <summary>
    /// Returns the name of the first item flagged inheritData, scanning rows in order, or null when
    /// none is flagged.
    /// </summary>
    private string findInherit(RecipeXml.Row[] rows) {
        foreach (RecipeXml.Row row in rows) {
            foreach (RecipeXml.Item item in row.items) {
                if (item.inheritData) {
                    return item.name;
                }
            }
        }
        return null;
    }

    private Recipe parse(string text)
    {
        return parse(new StringReader(text));
    }

	private Recipe parse (TextReader text)
	{
        XmlSerializer ser = new XmlSerializer(typeof(RecipeXml));
        
        RecipeXml recipeXml = (RecipeXml)ser.Deserialize(text);

        // Quest names the quest manager cannot resolve are dropped, so an unknown quest does not
        // lock the recipe.
        Quest[] required = new Quest[0];
        if (recipeXml.require != null)
        {
            required = recipeXml.require
                .Where(
                    delegate(string r)
                    {
                        return this.questManager[r] != null;
                    }
                )
                .Select(
                    delegate(string r)
                    {
                        return this.questManager[r];
                    }
                ).ToArray();
        }

        Recipe recipe = new Recipe
        {
            name = recipeXml.name,
            category = recipeXml.category,
            mana = recipeXml.mana,
            ingredients = ToGameItems(recipeXml.rows),
            result = ToGameItem(recipeXml.result),
            inheritData = findInherit(recipeXml.rows),
            requiredQuests = required
        };
        return recipe;
	}

    private void AddRecipe (Recipe recipe)
    {
        // Dictionary.Add throws when a recipe with the same layout already exists; this runs
        // first, so such a recipe is added nowhere and the caller logs it as failed.
        matcher.Add(recipe);
        recipeList.Add(recipe);

        List<Recipe> categoryList;
        // A missing category becomes Other, and that value is written back onto the recipe.
        if (recipe.category == null || string.Empty == recipe.category)
            recipe.category = "Other";

        if (categorized.TryGetValue(recipe.category, out categoryList))
        {
            categoryList.Add(recipe);
        }
        else
        {
            categoryList = new List<Recipe>();
            categoryList.Add(recipe);
            categorized.Add(recipe.category, categoryList);
        }
    }

    public void AddBuiltinRecipes ()
    {
        // A bad asset is logged and skipped, and the remaining assets still load.
        foreach (TextAsset asset in recipes)
        {
            try
            {
                this.AddRecipe(this.parse(asset.text));
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to built in recipe from " + asset.name);
                Debug.LogError(ex, this);
            }            
        }
    }

    public void AddUserRecipes (string folder)
    {
        Debug.Log("Loading recipes from folder " + folder);
        // A missing folder is not an error; no user recipes are loaded.
        if (!Directory.Exists(folder))
        {
            return;
        }

        foreach (string asset in Directory.GetFiles(folder, "*.xml"))
        {
            try
            {
                using (StreamReader recipeFileReader = new StreamReader(asset))
                {
                    Recipe recipe = this.parse(recipeFileReader);
                    AddRecipe(recipe);
                }
                
            }
            catch (Exception ex)
            {
                Debug.LogError("Unable to load user recipe from file " + asset);
                Debug.LogError(ex, this);
            }            
        }
    }

    public void Start()
    {
        // Built-ins go first, so a user recipe with the same layout as a built-in one fails to
        // add.
        AddBuiltinRecipes();
        AddUserRecipes(Path.Combine(UnityEngine.Application.persistentDataPath, "recipe"));
    }

    /// <summary>
    /// Treats the grid as a dye recipe when it holds Red, Yellow or Blue Dye cells plus exactly one
    /// other item listed in dyeableItems; any other grid returns null so search falls through to
    /// the matcher. Each dye cell adds one, whatever its stack count.
    /// </summary>
    private IRecipe matchDye(Recipe recipe) {
        byte r = 0;
        byte y = 0;
        byte b = 0;
        InvGameItem target = null;
        foreach (InvGameItem item in recipe.ingredients) {
            if (item == null || item.baseItem == null) {
                continue;
            }
            string itemName = item.baseItem.name;
            if (itemName == "Red Dye") {
                r++;
            } else if (itemName == "Yellow Dye") {
                y++;
            } else if (itemName == "Blue Dye") {
                b++;
            } else {
                if (target != null) {
                    return null; // more than one item to tint
                }
                if (Array.IndexOf(dyeableItems, itemName) < 0) {
                    return null; // item cannot be tinted
                }
                target = item;
            }
        }
        if (target == null) {
            return null; // nothing to tint
        }
        if (r + y + b == 0) {
            return null; // no dye
        }
        // add the dyes to the colour the item already has
        byte data = target.data;
        // Example: if the target already has red 1 and the grid holds two Red Dye cells, r becomes
        // 3 and is accepted; a third Red Dye cell would make 4 and be rejected.
        r += RYBUtil.getR(data);
        y += RYBUtil.getY(data);
        b += RYBUtil.getB(data);
        if (r > 3 || y > 3 || b > 3) {
            return null; // invalid result
        }
        byte colour = RYBUtil.getRYB(r, y, b);

        // The clone asks for one of each ingredient, so one dye per cell and one target item are
        // used per craft.
        Recipe matchedClone = recipe.Clone();
        foreach (InvGameItem item in matchedClone.ingredients) {
            if (item != null) {
                item.count = 1;
            }
        }
        // The result keeps the target's item and swaps in the combined colour as its data.
        matchedClone.result = new InvGameItem(target.baseItemID);
        matchedClone.result.data = colour;
        return matchedClone;
    }

    public IRecipe search(Recipe recipe) {
        IRecipe target = this.matchDye(recipe);
        if (target != null) {
            return target;
        }
        Recipe matched = this.matcher.search(recipe);
        // The stored recipe is cloned before its result data changes, so the matcher's copy keeps
        // its own result; the data comes from the ingredient in the player's grid.
        if (matched != null && matched.inheritData != null) {
            matched = matched.Clone();
            matched.result.data= recipe.findIngredient(matched.inheritData).data;
        }
        return matched;
    }
}
