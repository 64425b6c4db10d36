/*
 * Plays pickup and power-up visual effects on a player car in response to the car's events.
 * Initialize stores the car and subscribes one handler per event. It then gathers the effect
 * objects, which must come after because the shield effects are parented under the car's view
 * model. Coin, fuel and nitro pickups each use a pool of up to six child objects: a pickup
 * switches on the first idle one, and a coroutine switches it off after a delay. The other effects
 * are single objects, found among the children or loaded, kept inactive, and restarted by toggling
 * them off and on; OnDestroy removes the same subscriptions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerCarCoinTrail : MonoBehaviour
{
	#region Members
	/// <summary>
	/// Set by Initialize and null until then, which OnDestroy checks before unsubscribing.
	/// </summary>
	PlayerCar 			m_car;
	/// <summary>
	/// Pools of up to six trail objects each, in child order 01 to 06. Children not found are left
	/// out, so a pool can be shorter or even empty.
	/// </summary>
	List<GameObject> 	m_coinParticles;
	List<GameObject> 	m_fuelParticles;
	List<GameObject> 	m_nitroParticles;
	GameObject			m_giftParticles;
	GameObject			m_superNitroFinishParticles;
	GameObject			m_superNitroParticles;
	GameObject			m_modifyMaxSpeedParticles;
	GameObject			m_invincibleFinishParticles;
	GameObject			m_invincibleParticles;
	GameObject			m_scoreCoinLowParticles;
	GameObject			m_scoreCoinMiddleParticles;
	GameObject			m_scoreCoinHighParticles;
	GameObject			m_boxParticles;
	/// <summary>
	/// Delay in seconds before a pooled trail is switched off and becomes reusable.
	/// </summary>
	float				m_secondsBeforeDeactivation;
	#endregion

	#region Main
	/// <summary>
	/// Must be called before any effect can play, since handlers are attached only here. Each call
	/// adds every handler again, so calling it twice would run each handler twice per event.
	/// </summary>
	public void Initialize(PlayerCar p_car)
	{
		m_car = p_car;
		m_car.OnCoinCollect += HandleCoinCollect;
		m_car.OnFuelCollect += HandleFuelCollect;
		m_car.OnNitroCollect += HandleNitroCollect;
		m_car.OnGiftCollect += HandleGiftCollect;
		m_car.OnSuperNitroFinish += HandleSuperNitroFinish;
		m_car.OnSuperNitro += HandleSuperNitro;
		m_car.OnModifyMaxSpeed += HandleModifyMaxSpeed;
		m_car.OnFinishModifyMaxSpeed += HandleModifyMaxSpeedFinish;
		m_car.OnInvincible += HandleInvincible;
		m_car.OnFinishInvincible += HandleInvincibleFinish;
		m_car.OnScoreCoinCollect += HandleScoreCoinCollect;
		m_car.OnBoxCollect += HandleBoxCollect;

		// One second, so a pooled trail is free again one second after it starts.
		m_secondsBeforeDeactivation = 1.0f;
		InitializeCoinParticles();
	}

	void InitializeCoinParticles()
	{
		m_coinParticles = new List<GameObject>();
		m_fuelParticles = new List<GameObject>();
		m_nitroParticles = new List<GameObject>();

		// One burst at time 0 emitting exactly 24 particles, since the minimum and maximum are
		// both 24. The same array is assigned to every coin and fuel trail.
		ParticleSystem.Burst burst = new ParticleSystem.Burst(0.0f, 24, 24);
		ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[]{burst};
		ParticleSystem particles = null;

		// i runs from 1 to 6, so the format yields the suffixes 01 through 06.
		for(int i = 1; i <= 6; ++i)
		{
			//Coin
			string coinPath = string.Format("model/pick_up_particles/race_points/coin_trail_0{0}", i);

			Transform coinTransform = transform.Find(coinPath);
			if(coinTransform==null)
			{
				HDebug.LogError(string.Format("PlayerCarCoinTrail::InitializeCoinParticles Couldn't find particle:{0}", coinPath));
			}
			else
			{
				m_coinParticles.Add(coinTransform.gameObject);
				particles = coinTransform.GetComponentInChildren<ParticleSystem>();
				if(particles!=null)
				{
					// Only the first ParticleSystem found among the trail's children gets the
					// burst; any others keep their authored emission.
					particles.emission.SetBursts(bursts);
				}
			}

			//Fuel
			string fuelPath = string.Format("model/pick_up_particles/fuel/coin_trail_0{0}", i);
			Transform fuelTransform = transform.Find(fuelPath);
			if(fuelTransform==null)
			{
				HDebug.LogError(string.Format("PlayerCarCoinTrail::InitializeCoinParticles Couldn't find particle:{0}", fuelPath));
			}
			else
			{
				m_fuelParticles.Add(fuelTransform.gameObject);
				particles = fuelTransform.GetComponentInChildren<ParticleSystem>();
				if(particles!=null)
				{
					particles.emission.SetBursts(bursts);
				}
			}

			//Nitro
			string nitroPath = string.Format("model/pick_up_particles/nitro/coin_trail_0{0}", i);
			Transform nitroTransform = transform.Find(nitroPath);
			if(nitroTransform==null)
			{
				HDebug.LogError(string.Format("PlayerCarCoinTrail::InitializeCoinParticles Couldn't find particle:{0}", nitroPath));
			}
			else
			{
				// Nitro trails are pooled like the others, but their emission is left as authored.
				m_nitroParticles.Add(nitroTransform.gameObject);
			}
		}

		//Gift
		string giftPath = string.Format("model/pick_up_particles/baoxiang_trail_01(Clone)");
		// Looks for an existing child whose name ends in (Clone). LoadEffect is called under this
		// transform only when no such child is found.
		Transform giftTransform = transform.Find(giftPath);
		if(giftTransform==null)
		{
			m_giftParticles = HUIManager.Instance.LoadEffect("baoxiang_trail_01", transform);
		}
		else
		{
			m_giftParticles = giftTransform.gameObject;
		}
		{
			// The null check covers LoadEffect returning nothing. Each single effect starts
			// inactive, so it shows only when its handler fires.
			if(m_giftParticles!=null)
			{
				m_giftParticles.SetActive(false);
			}
		}

		//Super Nitro (End)
		string superNitroFinishPath = string.Format("chaojijiasu_boom_EF(Clone)");
		Transform superNitroFinishTransform = transform.Find(superNitroFinishPath);
		if(superNitroFinishTransform==null)
		{
			m_superNitroFinishParticles = HUIManager.Instance.LoadEffect("chaojijiasu_boom_EF", transform);
		}
		else
		{
			m_superNitroFinishParticles = superNitroFinishTransform.gameObject;
		}
		if(m_superNitroFinishParticles!=null)
		{
			m_superNitroFinishParticles.SetActive(false);
		}

		//Super Nitro
		string superNitroPath = string.Format("che_chaojijiasu_EF(Clone)");
		Transform superNitroTransform = transform.Find(superNitroPath);
		if(superNitroTransform==null)
		{
			m_superNitroParticles = HUIManager.Instance.LoadEffect("che_chaojijiasu_EF", transform);
		}
		else
		{
			m_superNitroParticles = superNitroTransform.gameObject;
		}
		if(m_superNitroParticles!=null)
		{
			m_superNitroParticles.SetActive(false);
		}

		//Modify max speed
		string modifyMaxSpeedPath = string.Format("che_jiasu_EF(Clone)");
		Transform modifyMaxSpeedTransform = transform.Find(modifyMaxSpeedPath);
		if(modifyMaxSpeedTransform==null)
		{
			m_modifyMaxSpeedParticles = HUIManager.Instance.LoadEffect("che_jiasu_EF", transform);
		}
		else
		{
			m_modifyMaxSpeedParticles = modifyMaxSpeedTransform.gameObject;
		}
		if(m_modifyMaxSpeedParticles!=null)
		{
			m_modifyMaxSpeedParticles.SetActive(false);
		}

		//Invincible (End)
		string invincibleFinishPath = string.Format("model/hudunxiaosan_EF(Clone)");
		// Unlike the other effects, both shield effects are searched under model/ and loaded under
		// the car view's ModelTransform, so m_car must already be set.
		Transform invincibleFinishTransform = transform.Find(invincibleFinishPath);
		if(invincibleFinishTransform==null)
		{
			m_invincibleFinishParticles = HUIManager.Instance.LoadEffect("hudunxiaosan_EF", m_car.PlayerView.ModelTransform);
		}
		else
		{
			m_invincibleFinishParticles = invincibleFinishTransform.gameObject;
		}
		if(m_invincibleFinishParticles!=null)
		{
			m_invincibleFinishParticles.SetActive(false);
		}

		//Invincible (Start)
		string invinciblePath = string.Format("model/hudun_EF(Clone)");
		Transform invincibleTransform = transform.Find(invinciblePath);
		if(invincibleTransform==null)
		{
			m_invincibleParticles = HUIManager.Instance.LoadEffect("hudun_EF", m_car.PlayerView.ModelTransform);
		}
		else
		{
			m_invincibleParticles = invincibleTransform.gameObject;
		}
		if(m_invincibleParticles!=null)
		{
			m_invincibleParticles.SetActive(false);
		}

		//Low score coin
		string scoreCoinLowPath = string.Format("chijifenbi_tong_EF(Clone)");
		Transform scoreCoinLowTransform = transform.Find(scoreCoinLowPath);
		if(scoreCoinLowTransform==null)
		{
			m_scoreCoinLowParticles = HUIManager.Instance.LoadEffect("chijifenbi_tong_EF", transform);
		}
		else
		{
			m_scoreCoinLowParticles = scoreCoinLowTransform.gameObject;
		}
		if(m_scoreCoinLowParticles!=null)
		{
			m_scoreCoinLowParticles.SetActive(false);
		}

		//Middle score coin
		string scoreCoinMiddlePath = string.Format("chijifenbi_ying_EF(Clone)");
		Transform scoreCoinMiddleTransform = transform.Find(scoreCoinMiddlePath);
		if(scoreCoinMiddleTransform==null)
		{
			m_scoreCoinMiddleParticles = HUIManager.Instance.LoadEffect("chijifenbi_ying_EF", transform);
		}
		else
		{
			m_scoreCoinMiddleParticles = scoreCoinMiddleTransform.gameObject;
		}
		if(m_scoreCoinMiddleParticles!=null)
		{
			m_scoreCoinMiddleParticles.SetActive(false);
		}

		//High score coin
		string scoreCoinHighPath = string.Format("chijifenbi_jing_EF(Clone)");
		Transform scoreCoinHighTransform = transform.Find(scoreCoinHighPath);
		if(scoreCoinHighTransform==null)
		{
			m_scoreCoinHighParticles = HUIManager.Instance.LoadEffect("chijifenbi_jing_EF", transform);
		}
		else
		{
			m_scoreCoinHighParticles = scoreCoinHighTransform.gameObject;
		}
		if(m_scoreCoinHighParticles!=null)
		{
			m_scoreCoinHighParticles.SetActive(false);
		}

		//Box
		string boxPath = string.Format("chixiangzi_EF(Clone)");
		Transform boxTransform = transform.Find(boxPath);
		if(boxTransform==null)
		{
			m_boxParticles = HUIManager.Instance.LoadEffect("chixiangzi_EF", transform);
		}
		else
		{
			m_boxParticles = boxTransform.gameObject;
		}
		if(m_boxParticles!=null)
		{
			m_boxParticles.SetActive(false);
		}
	}
	#endregion

	#region Handlers
	void HandleCoinCollect()
	{
		ActivateParticleList(m_coinParticles);
	}

	void HandleFuelCollect()
	{
		ActivateParticleList(m_fuelParticles);
	}

	void HandleNitroCollect()
	{
		ActivateParticleList(m_nitroParticles);
	}

	void HandleGiftCollect()
	{
		// Switching off and then on puts the object through a fresh enable even if it is already
		// showing, so a repeated pickup restarts the effect instead of being ignored.
		if(m_giftParticles!=null)
		{
			m_giftParticles.SetActive(false);
			m_giftParticles.SetActive(true);
		}
	}

	void HandleSuperNitroFinish()
	{
		if(m_superNitroFinishParticles!=null)
		{
			m_superNitroFinishParticles.SetActive(false);
			m_superNitroFinishParticles.SetActive(true);
		}

		// The end burst plays and the ongoing super nitro effect is switched off in the same call.
		if(m_superNitroParticles!=null)
		{
			m_superNitroParticles.SetActive(false);
		}
	}

	void HandleSuperNitro()
	{
		if(m_superNitroParticles!=null)
		{
			m_superNitroParticles.SetActive(false);
			m_superNitroParticles.SetActive(true);
		}
	}

	void HandleModifyMaxSpeedFinish()
	{
		// This boost has no end effect; its effect is only hidden.
		if(m_modifyMaxSpeedParticles!=null)
		{
			m_modifyMaxSpeedParticles.SetActive(false);
		}
	}

	void HandleModifyMaxSpeed()
	{
		if(m_modifyMaxSpeedParticles!=null)
		{
			m_modifyMaxSpeedParticles.SetActive(false);
			m_modifyMaxSpeedParticles.SetActive(true);
		}
	}

	/// <summary>
	/// Same pattern as the super nitro end: play the closing effect, then hide the running shield.
	/// </summary>
	void HandleInvincibleFinish()
	{
		if(m_invincibleFinishParticles!=null)
		{
			m_invincibleFinishParticles.SetActive(false);
			m_invincibleFinishParticles.SetActive(true);
		}

		if(m_invincibleParticles!=null)
		{
			m_invincibleParticles.SetActive(false);
		}
	}

	void HandleInvincible()
	{
		if(m_invincibleParticles!=null)
		{
			m_invincibleParticles.SetActive(false);
			m_invincibleParticles.SetActive(true);
		}
	}

	/// <summary>
	/// Picks one of three effects by tier; any other value shows nothing.
	/// </summary>
	void HandleScoreCoinCollect(RaceScore.Type type)
	{
		switch(type)
		{
		case RaceScore.Type.Low:
		{
			if(m_scoreCoinLowParticles!=null)
			{
				m_scoreCoinLowParticles.SetActive(false);
				m_scoreCoinLowParticles.SetActive(true);
			}
		}
			break;
		case RaceScore.Type.Middle:
		{
			if(m_scoreCoinMiddleParticles!=null)
			{
				m_scoreCoinMiddleParticles.SetActive(false);
				m_scoreCoinMiddleParticles.SetActive(true);
			}
		}
			break;
		case RaceScore.Type.High:
		{
			if(m_scoreCoinHighParticles!=null)
			{
				m_scoreCoinHighParticles.SetActive(false);
				m_scoreCoinHighParticles.SetActive(true);
			}
		}
			break;
		default:
			break;
		}
	}

	void HandleBoxCollect()
	{
		if(m_boxParticles!=null)
		{
			m_boxParticles.SetActive(false);
			m_boxParticles.SetActive(true);
		}
	}
	#endregion

	#region Helpers
	/// <summary>
	/// Takes the first inactive entry, activates it, schedules its deactivation and stops
	/// searching. For example, three coins within half a second light entries 0, 1 and 2. A seventh
	/// pickup while all six are still within their second shows nothing, and an empty list does
	/// nothing.
	/// </summary>
	void ActivateParticleList(List<GameObject> p_list)
	{
		for(int i = 0, max = p_list.Count; i < max; ++i)
		{
			if(!p_list[i].activeSelf)
			{
				p_list[i].SetActive(true);
				StartCoroutine(CountdownToDeactivation(p_list[i]));
				break;
			}
		}
	}

	/// <summary>
	/// Runs on this component, and the code up to the yield executes inside StartCoroutine, so the
	/// delay uses the value current at activation.
	/// </summary>
	IEnumerator CountdownToDeactivation(GameObject p_go)
	{
		yield return new WaitForSeconds(m_secondsBeforeDeactivation);
		p_go.SetActive(false);
	}
	#endregion

	#region Setup
	void OnDestroy()
	{
		// Skips unsubscribing when Initialize never ran; otherwise removes exactly the twelve
		// handlers added there.
		if(m_car!=null)
		{
			m_car.OnCoinCollect -= HandleCoinCollect;
			m_car.OnFuelCollect -= HandleFuelCollect;
			m_car.OnNitroCollect -= HandleNitroCollect;
			m_car.OnGiftCollect -= HandleGiftCollect;
			m_car.OnSuperNitroFinish -= HandleSuperNitroFinish;
			m_car.OnSuperNitro -= HandleSuperNitro;
			m_car.OnModifyMaxSpeed -= HandleModifyMaxSpeed;
			m_car.OnFinishModifyMaxSpeed -= HandleModifyMaxSpeedFinish;
			m_car.OnInvincible -= HandleInvincible;
			m_car.OnFinishInvincible -= HandleInvincibleFinish;
			m_car.OnScoreCoinCollect -= HandleScoreCoinCollect;
			m_car.OnBoxCollect -= HandleBoxCollect;
		}
	}
	#endregion
}
