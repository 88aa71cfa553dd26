/*
 * Tracks a character's level, experience and skill points, loading them from the current
 * character's saved prefs on start and saving them back after every change. Every change goes
 * through AddjustCurrentExperience, which clamps experience, turns overflow into level-ups,
 * updates the level label and bar, and then saves. LvlUp spawns the effect and raises the level,
 * and LostExp sends a 5% penalty through the same path.
 */
using UnityEngine;
using Blocksters.Terrain.chunk;

public class Experience : MonoBehaviour {
	public int curLvl;
	public int curExp;
	public GameObject expBar;		//stores experience bar texture
	public UILabel label;
	private float experienceBarLength;
	public int maxExp = 100;
	public int skillPoints = 5;
	
	public GameObject levelUpSoundSource;
	public AudioClip levelUpSound;
	
	public GameObject levelUpEffect;
	public float effectOffset;
	private GameSettings settings;
	GameObject effect;
	

	// Use this for initialization
	void Start () {
		settings = GameObject.Find("InventoryScript").GetComponent<GameSettings>();
		
		curLvl		= CharPrefs.Current().GetInt("Current Level", 0);
		curExp		= CharPrefs.Current().GetInt("Current Experience", 0);
		maxExp 		= CharPrefs.Current().GetInt("Max Experience", 100);
		skillPoints = CharPrefs.Current().GetInt("Skill Points", 5);
		
		// An adjustment of zero only refreshes the label and bar from the loaded values.
		AddjustCurrentExperience(0);
	}
	
	public void AddjustCurrentExperience(int adj)
	{
		//Can't gain/lose exp in Creative mode
		if (TerrainLoader.Mode == WorldMode.Creative)
			return;
		
 	 	curExp += adj;
		
		if(curExp < 0){
			curExp = 0;
		}
		
		// Each pass takes one threshold off curExp, and the threshold then grows by 5%, 10% or 15%
		// depending on the level band. For example, at level 0 with maxExp 100 and curExp 250, the
		// first pass leaves 150 at level 1 with max 105, and the second leaves 45 at level 2 with
		// max 110. Because the test is strict, exactly maxExp does not level up.
		while(curExp > maxExp && curLvl < 200)
		{
			curExp = curExp - maxExp;
			if (curLvl < 10)
			{
				if (settings.enableSound){
					levelUpSoundSource.audio.clip = levelUpSound;
					levelUpSoundSource.audio.Play();
				}
				LvlUp();
				// Multiplying as a long keeps the product from overflowing int before the divide.
				maxExp = (int)(maxExp * 105L / 100);
				skillPoints += 1;
			}
			else if (curLvl < 29 && curLvl >= 10)
			{
				if (settings.enableSound){
					levelUpSoundSource.audio.clip = levelUpSound;
					levelUpSoundSource.audio.Play();
				}
				LvlUp();
				maxExp = (int)(maxExp * 110L / 100);
				skillPoints += 2;
			}
			else if (curLvl < 199 && curLvl >= 29)
			{
				if (settings.enableSound){
					levelUpSoundSource.audio.clip = levelUpSound;
					levelUpSoundSource.audio.Play();
				}
				LvlUp();
				maxExp = (int)(maxExp * 115L / 100);
				skillPoints += 3;
			}
			else if(curLvl == 199 && curLvl < 200)
			{
				if (settings.enableSound){
					levelUpSoundSource.audio.clip = levelUpSound;
					levelUpSoundSource.audio.Play();
				}
				LvlUp();
				skillPoints += 20;
				// From level 199 this reaches 200, which ends the loop with the bar shown full.
				curExp = maxExp;
			}
		}
		
		if(curLvl > 200){
			curLvl = 200;
		}
		if(curLvl == 200){
			curExp = maxExp;
		}
		
		label.text = "Lvl " + curLvl;
		
		//Update the experiance bar start refering the scale
		experienceBarLength = 400 * ((float)curExp / maxExp);
		Vector3 nexp = expBar.transform.localScale;		//copy the experiance bars current scale
		nexp.x = experienceBarLength;					
		expBar.transform.localScale = nexp;			//reapply the new scale for the bar
		
		CharPrefs.Current().SetInt("Current Level", curLvl);
		CharPrefs.Current().SetInt("Current Experience", curExp);
		CharPrefs.Current().SetInt("Max Experience", maxExp);
		CharPrefs.Current().SetInt("Skill Points", skillPoints);
	}
	
	public void LvlUp(){	
		effect = (GameObject)Instantiate(levelUpEffect, new Vector3(transform.position.x, transform.position.y+effectOffset, transform.position.z), transform.rotation);
		effect.transform.parent = transform;
		curLvl++;
	}
	
	public void LostExp(){
		// The cast truncates, so 19 experience gives a loss of 0.
		int expAdj = (int)(curExp * 0.05f);
		
		AddjustCurrentExperience(-expAdj);
	}
	
}
