/*
 * Maps each recipe to itself in a dictionary keyed by ingredient layout, so search finds the
 * stored recipe equal to a grid, then checks its quests and counts.
 */
using System.Collections.Generic;

[System.Serializable]
public class RecipeMatcher {
    public Dictionary<Recipe, Recipe> recipes = new Dictionary<Recipe, Recipe>();
    
    public Recipe search (Recipe recipe) {
        Recipe r;
        if (this.recipes.TryGetValue(recipe, out r)) {
            if (!r.RequirementMet()) {
                return null;
            }
            if (r.HasEnough(recipe)) {
                return r;
            }
        }
        return null;
    }
    
    public void Add (Recipe recipe) {
        recipes.Add(recipe, recipe);
    }
}
