/*
 * Drives rain, snow, thunder and cloud cover from a humidity value that a coroutine started in
 * OnEnable checks every updateFrequency seconds. Outside survival mode, humidity is smoothed noise
 * that drifts to a new random target every 120 seconds; in survival it keeps whatever value was
 * set. Weather shows only while the player is out of caves, not submerged and above y -20. It
 * picks snow at or above snowHeight and rain below it. Disabling stops the coroutine and every
 * effect.
 */
using UnityEngine;
using System.Collections;
using Blocksters.Terrain.chunk;
using Blocksters.MathLib;

public class WeatherController : MonoBehaviour 
{	
	
	/// <summary>
	/// One humidity segment per 120 seconds of game time.
	/// </summary>
	private const float timeFreq = 1f/120f;
	public float humidity;
	public Material skyMaterial;
	public GameObject[] weatherEffects;
	public GameObject weatherSoundSource;
	public AudioClip[] weatherSounds;
	public float updateFrequency = 2f; 
	public float weatherThreshold = .8f; //<------ THRESHOLD FOR WEATHERCONTROL
	public float thunderThreshold = .85f; //<------ Threshold, When Thunder activates
	public Transform player;
	public int snowHeight = 0;
	public int caveHeight = 10;
	public int maxDepth = -20;
	public CharacterMotor motor;
	public GameSettings settings;
	private DayTimeManager manager;
	private Thunder thunder;
	
	/// <summary>
	/// The negative start makes GetHumidity draw its targets on the first call.
	/// </summary>
	private float prevTime = -100000f;
	public float prevValue;
	public float nextValue;
	public TerrainLoader terrainLoader;
	
	void Start()
	{
		if (settings == null)
		{
			settings = GameObject.Find("InventoryScript").GetComponent<GameSettings>();
		}
		
		if (player == null)
		{
			player = GameObject.FindGameObjectWithTag("Player").transform;
		}
		
		manager = gameObject.GetComponent<DayTimeManager>();
		thunder = gameObject.GetComponent<Thunder>();
	}
	
	
	IEnumerator WeatherUpdate()
	{
		while (true)
		{
			// Waiting before the first pass lets Start resolve settings, player and the day time
			// manager, since OnEnable runs before Start.
			yield return new WaitForSeconds(updateFrequency);
			
			if (TerrainLoader.Mode != Blocksters.Terrain.chunk.WorldMode.Survival)
			{
				humidity = GetHumidity();
			}
			
			
			if (skyMaterial != null)
			{
				// Clouds thicken with humidity: humidity 0.8 gives a cloud minimum of 0.2.
				skyMaterial.SetFloat("_CloudMin", 1.0f-humidity);	
			}
			
			
			// With the default thresholds, humidity 0.82 brings rain or snow without thunder, and
			// 0.9 adds thunder.
			if (humidity >= weatherThreshold && !InCave() && !IsSubmerged() && !IsUnderwaterlevel())
			{
				if (player.transform.position.y < snowHeight)
				{
					StopSnow();
					StartRain();
				}
				 
				
				if (player.transform.position.y >= snowHeight)
				{
					StopRain();
					StartSnow();
				}
				
				
				
				// Thunder
				if (thunder != null)
				{
					if (humidity >= thunderThreshold)
					{
						thunder.enabled = true;	
					}
					else
					{
						thunder.enabled = false;
					}
				}
			}
			else
			{
				StopWeather();	
			}
			
			if (!settings.enableSound)
			{
				// Checked on every pass, so turning sound off in settings silences weather within
				// one interval.
				weatherSoundSource.audio.Stop();
			}
		}
	}
	
	private bool IsUnderwaterlevel()
	{
		if (player.transform.position.y < -20f)
		{
			return true;	
		}
		return false;
	}
	
	// see if head is underwater
	private bool IsSubmerged()
	{
		if (motor != null)
		{
			return motor.swimming.headUnderwater;
		}
		return false;
	}
	
	public bool InCave()
	{
		if (terrainLoader == null)
		{
			return false;
		}
		
		IWorld world = terrainLoader.getWorld();
		
		if (world == null)
		{
			return false;
		}
		
		int px = Mathf.FloorToInt(player.position.x);
		int py = Mathf.FloorToInt(player.position.y);
		int pz = Mathf.FloorToInt(player.position.z);
		
		// Scans the blocks one to caveHeight - 1 above the player's cell, nine blocks with the
		// default of 10. Any solid or liquid block counts as a roof.
		for (int i = 1; i < caveHeight; i++)
		{
			BlockType type = world[px, py + i, pz].type;
			if (type.solid || type.liquid)
			{
				return true;
			}
		}
		
		// Being below maxDepth counts as a cave even under open sky.
		if (manager.PlayerAltitude() < maxDepth)
		{
			return true;
		}
			
		return false;
	}
	
	private void StartRain()
	{
		// Index 0 holds rain and index 1 snow in both arrays, so each array needs at least two
		// entries.
		if (weatherEffects[0] != null && !InCave())
		{
			weatherEffects[0].SetActiveRecursively(true);
		}
			
		if (weatherSounds[0] != null && !InCave())
		{
			weatherSoundSource.audio.clip = weatherSounds[0];
		}
		
		// Playback starts only when the source is idle and sound is enabled.
		if (settings.enableSound && !weatherSoundSource.audio.isPlaying && !InCave())
		{
			weatherSoundSource.audio.Play();
		}
    }
	
	private void StartSnow()
	{
		if (weatherEffects[1] != null && !InCave())
		{
			weatherEffects[1].SetActiveRecursively(true);	
		}
			
		if (weatherSounds[1] != null && !InCave())
		{
			weatherSoundSource.audio.clip = weatherSounds[1];
		}
		
		if (settings.enableSound && !weatherSoundSource.audio.isPlaying && !InCave())
		{
			weatherSoundSource.audio.Play();
		}
    }
	
	private void StopWeather() // stops Weathereffects
	{
		foreach (GameObject go in weatherEffects)
		{
			if (go != null)
			{
				go.SetActiveRecursively(false);
			}
		}
			
		if (weatherSoundSource != null)
		{
			weatherSoundSource.audio.Stop();
		}
		
		if (thunder != null)
		{
			thunder.enabled = false;	
		}
    }

	
	private void StopSnow() // stops Snow
	{
	    if (weatherEffects[1] != null)
		{
			weatherEffects[1].SetActiveRecursively(false);
		}
    }
	
	
	private void StopRain() // stops Rain
	{
		if (weatherEffects[0] != null)
		{
			weatherEffects[0].SetActiveRecursively(false);
		}
    }
	
					
	private float GetHumidity()
	{
		float curTime = Time.time;
		
		// At Time.time 150 the segment is 1 and delta is 0.25, so the result is a quarter of the
		// way along a smoothstep from prevValue to nextValue.
		int curSegment = (int)(curTime * timeFreq);
		int prevSegment = (int)(prevTime * timeFreq);
		
		// On the first call, the start value's segment (-833) differs from the current one, so the
		// shift below also runs and fills prevValue.
		if (prevTime < 0)
		{
			nextValue = UnityEngine.Random.value;
		}
		
		// Only one shift happens per call, even if several segments passed since the previous
		// call.
		if (curSegment != prevSegment)
		{
			prevValue = nextValue;
			nextValue = UnityEngine.Random.value;
		}
		
		prevTime = curTime;
		
		float delta = curTime*timeFreq-curSegment;
		return Mathf.SmoothStep(prevValue, nextValue, delta);
	}
	
	void OnEnable()
	{
		StartCoroutine(WeatherUpdate());
	}
	
	void OnDisable()
	{
		// Stopping the coroutine before clearing effects keeps a pending pass from turning them
		// back on.
		StopAllCoroutines();
		StopWeather();
	}
}
