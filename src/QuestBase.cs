/*
 * Base class for quest components. RegisterSelf hands the quest to RM.questOrder and, by default,
 * deactivates its GameObject until StartQuest reactivates it. Subclasses override AutoComplete and
 * GetDisplayString, which only log an error here, and can hook OnRegister. CompleteQuest fires an
 * attached Trigger, but only when the object has no Interactable.
 */
using UnityEngine;
public class QuestBase : MonoBehaviour
{
	public QuestType questType;
	public bool activateWithoutBoredom;
	public bool registerOnAwake_USESPARINGLY;
	public PlayerSpawn checkpoint;
	public bool updateHUD = true;
	public bool deactivateGameObjectOnStart = true;
	private void Awake()
	{
		if (this.registerOnAwake_USESPARINGLY)
		{
			this.RegisterSelf();
		}
	}
	public void RegisterSelf()
	{
		if (RM.questOrder == null)
		{
			// Without a quest order nothing is registered, the object stays active and OnRegister
			// is not called.
			return;
		}
		RM.questOrder.RegisterQuest(this);
		if (this.deactivateGameObjectOnStart)
		{
			base.gameObject.SetActive(false);
		}
		this.OnRegister();
	}
	public virtual void OnRegister()
	{
	}
	public virtual void AutoComplete()
	{
		Debug.LogError("Needs override!");
	}
	public virtual void StartQuest(bool fromAutoComplete = false)
	{
		base.gameObject.SetActive(true);
	}
	public virtual void CompleteQuest()
	{
		this.Trigger();
	}
	public virtual void OnAlternativeQuestComplete()
	{
	}
	public virtual string GetDisplayString()
	{
		Debug.LogError("Needs override!");
		return string.Empty;
	}
	public void Trigger()
	{
		Interactable interactable = base.GetComponent<Interactable>();
		if (interactable == null)
		{
			Trigger trigger = base.GetComponent<Trigger>();
			if (trigger != null && trigger.GetIsInteractable())
			{
				trigger.ManualTrigger(false);
			}
		}
	}
}
