/*
 * Replaces the quest's starting step with a platform-specific one when the app runs on any listed
 * platform. It does this in Awake, before Quest.Start loads saved progress, so a saved step still
 * wins.
 */
using UnityEngine;

[RequireComponent(typeof(Quest))]
public class PlatformQuestStep : MonoBehaviour 
{
	public RuntimePlatform[] platform;
	public Step step;
	
	void Awake()
	{
		Quest quest = GetComponent<Quest>();
		foreach (RuntimePlatform p in platform)
		{
			if (Application.platform == p)
			{
				quest.step = step;
			}
		}
	}
}
